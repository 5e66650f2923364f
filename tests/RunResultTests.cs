using UnityEngine;
using Xunit;

/// <summary>What a run leaves and keeps: its ranking entry, its sound, its distance points past the 20000 m cut.</summary>
public class RunResultTests : RunTest
{
    [Fact]
    public void AFinishedRunAppearsOnTheRankingScreen()
    {
        StartRun();
        NoTraffic();
        Run("wait 5");
        PlaceCar(3, 30, 0);
        Run("wait 4");
        Assert.True(Gpc.isGameEnded);
        string score = Gpc.score.ToString();
        string km = (Gpc.GetDistance() / 1000.0).ToString("f2") + "km";
        Run("click Quit", "click Ranking");
        Assert.Equal(score, Shown("Score1"));
        Assert.Equal(km, Shown("Distance1"));
        Assert.Equal("--", Shown("Score2"));
    }

    [Fact]
    public void WithNothingSavedARunHasSound()
    {
        StartRun();
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void DistancePointsGoOnPast20000()
    {
        StartRun();
        NoTraffic();
        DriveStretchesTo(20000);
        // The points of the 19890 m driven so far, which come at most one a frame.
        Gpc.distanceTravelledScored = 19880;
        MovePlayer(19990);
        Run("wait 3");
        Assert.Equal(1, Gpc.distanceTravelledCut);
        ulong score = Gpc.score;
        Run("wait 2");
        Assert.InRange(Gpc.score - score, 5UL, 8UL);
    }
}
