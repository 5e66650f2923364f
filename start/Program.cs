using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does what Unity does with the built game. It registers the scenes, loads
/// MainMenuNew, runs frames and turns typed commands into the input Unity would deliver.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The saved preferences file comes from PLAYERPREFS_FILE when it is set, so separate runs
        // can keep separate saves; otherwise PlayerPrefs.json is used.
        PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
        Boot();
        string line;
        // The loop ends when stdin closes (ReadLine gives null) or when Application.Quit has set
        // QuitRequested.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Console.Write(Execute(line));
    }

    /// <summary>Registers the scenes and loads the first one, as the built game starts.</summary>
    public static void Boot()
    {
        Engine.RegisterScene("MainMenuNew", MenuScenes.MainMenu);
        Engine.RegisterScene("GamePlay", GamePlayScene.Build);
        Engine.RegisterScene("Ranking", MenuScenes.Ranking);
        Engine.RegisterScene("Option", MenuScenes.Option);
        Engine.LoadScene("MainMenuNew");
        // One frame lets the first scene's Start methods run before the first command reads or
        // clicks anything.
        Engine.Step();
    }

    /// <summary>Runs one typed command and returns what it prints; a scene it loads gets its first frame.</summary>
    public static string Execute(string line)
    {
        string scene = Engine.SceneName;
        string output = Command(line);
        // A scene load requested during a frame happens at the end of that frame, so the new scene
        // has had Awake but no Start yet; this extra frame runs its Start before output is read.
        // No frame is run after a quit.
        if (Engine.SceneName != scene && !Engine.QuitRequested)
            Engine.Step();
        return output;
    }

    static string Command(string line)
    {
        // Everything from '#' on is a comment, so "click Play # open" runs as "click Play".
        int hash = line.IndexOf('#');
        if (hash >= 0)
            line = line.Substring(0, hash);
        line = line.Trim();
        if (line.Length == 0)
            return "";
        int space = line.IndexOf(' ');
        string cmd = space < 0 ? line : line.Substring(0, space);
        // The argument is the whole rest of the line, trimmed, so object names that contain spaces
        // still reach Find.
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (cmd)
        {
            case "show":
                return Show();
            case "wait":
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return "wait takes seconds\n";
                // Seconds become whole frames: "wait 0.5" runs 30 frames of 1/60 s.
                Engine.Run(seconds);
                return "";
            case "key":
                if (!Enum.TryParse(arg, true, out KeyCode key))
                    return "no key " + arg + "\n";
                // The key is held for one frame and released in the next, so scripts see both the
                // press and the release.
                Input.PressKey(key);
                Engine.Step();
                Input.ReleaseKey(key);
                Engine.Step();
                return "";
            case "quit":
                Application.Quit();
                return "";
        }
        if (cmd == "toggle")
        {
            // The last space splits the name from the state, so a name may contain spaces; any
            // word other than "on" turns the toggle off.
            int last = arg.LastIndexOf(' ');
            if (last < 0)
                return "toggle NAME on|off\n";
            var target = GameObject.Find(arg.Substring(0, last));
            var toggle = target == null ? null : target.GetComponent<Toggle>();
            if (toggle == null)
                return "no active toggle " + arg.Substring(0, last) + "\n";
            toggle.isOn = arg.Substring(last + 1) == "on";
            Engine.Step();
            return "";
        }
        if (cmd != "click" && cmd != "down" && cmd != "up")
            return "unknown command " + cmd + "\n";
        var go = GameObject.Find(arg);
        if (go == null)
            return "no active object " + arg + "\n";
        var button = go.GetComponent<Button>();
        // A Button has its onClick invoked directly, and one that is not interactable is refused.
        // Any other object gets pointer down, a frame, then pointer up; both paths end with the
        // frame at the bottom.
        if (cmd == "click" && button != null)
        {
            if (!button.interactable)
                return arg + " is not interactable\n";
            button.onClick.Invoke();
        }
        else if (cmd == "click")
        {
            Engine.PointerDown(go);
            Engine.Step();
            Engine.PointerUp(go);
        }
        else if (cmd == "down")
            Engine.PointerDown(go);
        else
            Engine.PointerUp(go);
        Engine.Step();
        return "";
    }

    static string Plain(string text)
    {
        // Rich-text tags and line breaks are removed so that each entry stays on one line:
        // "<b>1</b>\nKM" prints as "1 KM"; a null text prints as empty.
        return Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " ");
    }

    /// <summary>The scene's name, then what is on screen.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        sb.Append("scene ").Append(Engine.SceneName).Append('\n');
        // Objects appear in creation order. A Text or Image is printed only when enabled, while a
        // TextMesh is printed either way.
        foreach (var go in Engine.SceneObjects.Where(g => g.activeInHierarchy))
        {
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled)
                sb.Append(go.name).Append(": ").Append(Plain(text.text)).Append('\n');
            var mesh = go.GetComponent<TextMesh>();
            if (mesh != null)
                sb.Append(go.name).Append(": ").Append(Plain(mesh.text)).Append('\n');
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled)
                sb.Append(go.name).Append(": fill ").Append(image.fillAmount.ToString("f2", CultureInfo.InvariantCulture)).Append('\n');
            var button = go.GetComponent<Button>();
            if (button != null)
                sb.Append('[').Append(go.name).Append(']').Append(button.interactable ? "" : " (off)").Append('\n');
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null)
                sb.Append(go.name).Append(": ").Append(toggle.isOn ? "on" : "off").Append('\n');
        }
        var vehicles = GameObject.Find("Vehicles");
        var gpc = GamePlayController.instance;
        // Cars are listed only during a race, when a Vehicles object, a GamePlayController
        // instance and its player vehicle all exist.
        if (vehicles != null && gpc != null && gpc.playerVehicle != null)
        {
            float playerZ = gpc.playerVehicle.transform.position.z;
            // The player sorts first because of float.MinValue; the others follow by z, from
            // behind to ahead.
            var cars = Enumerable.Range(0, vehicles.transform.childCount)
                .Select(i => vehicles.transform.GetChild(i).GetComponent<Vehicle>())
                .OrderBy(v => v == gpc.playerVehicle ? float.MinValue : v == null ? 0f : v.transform.position.z);
            foreach (var v in cars)
            {
                // A car is skipped when it is null or inactive, or when its visible field is set
                // and reports that it is not visible.
                if (v == null || !v.gameObject.activeInHierarchy || (v.visible != null && !v.visible.visible))
                    continue;
                var p = v.transform.position;
                sb.Append("car ").Append(v.name)
                  .Append(" lane ").Append(v.roadLine)
                  .Append(" x ").Append(p.x.ToString("f1", CultureInfo.InvariantCulture))
                  .Append(v.driveDir.z < -0.1f ? " oncoming" : Mathf.Abs(v.driveDir.x) > 0.1f ? " crossing" : "")
                  .Append(v == gpc.playerVehicle ? "" : " at " + (p.z - playerZ).ToString("+0.0;-0.0;+0.0", CultureInfo.InvariantCulture) + " m")
                  .Append(v.collided ? " crashed" : "")
                  .Append('\n');
            }
        }
        return sb.ToString();
    }
}
