using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the start does, with PlayerPrefs in a file of its own, and plays
/// it with the start's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected GameTest()
    {
        PlayerPrefs.FilePath = prefsFile;
        Engine.QuitRequested = false;
        Engine.Errors.Clear();
        Time.timeScale = 1f;
        Physics.gravity = new Vector3(0f, -9.81f, 0f);
        UnityEngine.Random.InitState(7);
        ForgetRanking();
        Program.Boot();
    }

    /// <summary>Drops Ranking's in-memory table, so the next Load reads PlayerPrefs (as a new run does).</summary>
    protected static void ForgetRanking()
    {
        typeof(Ranking).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Runs the typed commands and returns what they print.</summary>
    protected static string Run(params string[] commands)
    {
        return string.Concat(commands.Select(Program.Execute));
    }

    /// <summary>The value `show` prints for the named element.</summary>
    protected static string Shown(string name)
    {
        var line = Program.Show().Split('\n').FirstOrDefault(l => l.StartsWith(name + ": "));
        return line == null ? null : line.Substring(name.Length + 2);
    }

    public void Dispose()
    {
        Assert.Empty(Engine.Errors);
        File.Delete(prefsFile);
    }
}
