/*
 * Plays runs of GamePlay from typed commands given to Run and checks the controller, the player
 * Vehicle and the text on screen. Most tests call StartRun and NoTraffic, then place only the cars
 * they need with PlaceCar. LaneCars reads the children of Vehicles. Bonus takes the score less one
 * point per 10 scored metres.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of a run, played from typed commands.</summary>
public class RunTests : RunTest
{
    [Fact]
    public void DrivingRaisesDistanceAndScoreAndDrainsFuel()
    {
        StartRun();
        NoTraffic();
        Run("wait 8");
        Assert.Equal("GamePlay", Engine.SceneName);
        Assert.Equal("120 km/h", Shown("Speed"));
        Assert.Equal("0.2 km", Shown("Distance"));
        // With no checkpoint or bonus yet, the score is exactly one point per 10 scored metres,
        // e.g. 150 m gives 15.
        Assert.True(Gpc.score >= 15 && Gpc.score == (ulong)Gpc.distanceTravelledScored / 10, "score " + Gpc.score);
        // 45 less 7.9 to 8.1 after 8 s is about one unit a second; 37 of 45 is 0.82, the text
        // after the five-character prefix of the Fuel label.
        Assert.InRange(Gpc.playerCtrl.curGasoline, 45 - 8.1f, 45 - 7.9f);
        Assert.Equal("0.82", Shown("Fuel").Substring(5));
    }

    [Fact]
    public void RightAndLeftChangeOneLane()
    {
        StartRun();
        NoTraffic();
        Run("wait 3", "click Right", "wait 1");
        // The player starts in lane 3: one Right gives 4, and two Lefts from there give 2.
        Assert.Equal(4, Player.roadLine);
        Assert.Equal(RoadLines.xPosition[4], Player.transform.position.x, 2);
        Run("click Left", "wait 1", "click Left", "wait 1");
        Assert.Equal(2, Player.roadLine);
    }

    [Fact]
    public void TapBrakesLightlyAndHoldBrakesFully()
    {
        StartRun();
        NoTraffic();
        // A click presses and releases, which gives BrakeLight; holding with down gives full Brake
        // until up.
        Run("wait 8", "click Brake");
        Assert.Equal(Vehicle.AccelMode.BrakeLight, Player.accelMode);
        Run("wait 0.5");
        Assert.InRange(Player.curSpeedInKm, 110, 119);
        Run("down Brake", "wait 1");
        Assert.Equal(Vehicle.AccelMode.Brake, Player.accelMode);
        Assert.True(Player.curSpeedInKm < 10, "speed " + Player.curSpeedInKm);
        Run("up Brake", "wait 0.5");
        Assert.Equal(Vehicle.AccelMode.Accel, Player.accelMode);
    }

    [Fact]
    public void CheckpointRefillsFuelAddsToScoreAndShowsItsMessage()
    {
        StartRun();
        NoTraffic();
        float fuel = 0;
        // fuel keeps the value from before each step, so after the loop it holds what was left
        // just before the checkpoint moved nextCheckPoint to 2000 or beyond.
        while (Gpc.nextCheckPoint < 2000f)
        {
            fuel = Gpc.playerCtrl.curGasoline;
            Engine.Step();
        }
        Assert.Equal(Player.maxGasoline, Gpc.playerCtrl.curGasoline, 1);
        // The checkpoint adds the leftover fuel cut to an int, e.g. 30.7 adds 30.
        Assert.Equal((ulong)Gpc.distanceTravelledScored / 10 + (ulong)(int)fuel, Gpc.score);
        Run("wait 0.5");
        Assert.Contains("CheckPointMsg(Clone): CheckPoint!", Program.Show());
    }

    [Fact]
    public void RoadIsRecycledAheadAndTheWorldMovesBackAt20000()
    {
        StartRun();
        NoTraffic();
        var first = Gpc.lastSeg.road;
        MovePlayer(1036);
        Assert.Same(first, Gpc.nextSeg.road);
        // 2070.2 is two stretches of 1035.1, the stretch-and-cross length that DriveStretchesTo
        // steps by.
        Assert.Equal(2070.2f, first.transform.position.z, 1);
        Assert.True(first.gameObject.activeSelf);

        DriveStretchesTo(20000);
        float roadAhead = Gpc.nextSeg.road.transform.position.z;
        float z = Player.transform.position.z;
        double distance = Gpc.GetDistance();
        // Passing 20000 moves the world back by 20000: the cut count becomes 1, the player lands
        // near z 1 to 3, and the road ahead moves by the same amount.
        MovePlayer(20001);
        Assert.Equal(1, Gpc.distanceTravelledCut);
        Assert.InRange(Player.transform.position.z, 1, 3);
        Assert.Equal(roadAhead - 20000f, Gpc.nextSeg.road.transform.position.z, 1);
        // GetDistance keeps counting across the cut: the distance driven is the new z plus 20000
        // less the old z.
        double driven = Player.transform.position.z + 20000 - z;
        Assert.InRange(Gpc.GetDistance() - distance, driven - 1, driven + 1);
    }

    [Fact]
    public void TrafficFillsAllLanesWithOncomingCarsOnTheLeftForTheWholeRun()
    {
        StartRun();
        Run("wait 2");
        var first = LaneCars();
        Assert.True(first.Count >= 5, "cars " + first.Count);
        foreach (var car in first.Select(c => c.GetComponent<Vehicle>()))
            Assert.Equal(car.roadLine < 3 ? -1f : 1f, car.driveDir.z);
        Assert.Contains(" oncoming at +", Program.Show());
        // Frame by frame, well past the cars placed at the start, through the traffic.
        Player.GetComponent<BoxCollider>().enabled = false;
        float end = Player.transform.position.z + 400;
        while (Player.transform.position.z < end && !Gpc.isGameEnded)
            Engine.Step();
        Assert.False(Gpc.isGameEnded);
        // Cars ahead that were not in the first list show that traffic is still generated on the
        // way.
        int ahead = LaneCars().Except(first).Count(c => c.transform.position.z > Player.transform.position.z);
        Assert.True(ahead >= 5, "cars made on the way, ahead " + ahead);
    }

    /// <summary>The traffic cars driving along the lanes, not across a cross.</summary>
    static List<TrafficVehicleCtrl> LaneCars()
    {
        var vehicles = GameObject.Find("Vehicles").transform;
        // Cars whose direction has little z in it drive across, so the 0.1 cut leaves them out.
        return Enumerable.Range(0, vehicles.childCount).Select(i => vehicles.GetChild(i).GetComponent<TrafficVehicleCtrl>())
            .Where(c => c != null && Mathf.Abs(c.GetComponent<Vehicle>().driveDir.z) > 0.1f).ToList();
    }

    [Fact]
    public void RedLightStopsATrafficCarAtItsLine()
    {
        StartRun();
        NoTraffic();
        var cross = Gpc.curSeg.cross;
        MovePlayer(950);
        Run("down Brake");
        // The road's light is red from 10 s to 16 s of each 16 s cycle.
        while (Time.time % 16f < 8f || Time.time % 16f > 8.1f)
            Engine.Step();
        // The loop stopped 2 s before the red, and this car starts in lane 4 at speed 12, 75 m
        // before the cross.
        var car = PlaceCar(4, 0, 12);
        car.transform.position = new Vector3(car.transform.position.x, 0, cross.transform.position.z - 75);
        // After 6 s the cycle is at 14 s, inside the red, and the car stands 18 to 19 m before the
        // cross; 6 s more reaches 4 s of the next cycle, which is green.
        Run("wait 6");
        Assert.False(cross.IsGreenLight(Vector3.forward));
        Assert.True(car.curSpeed < 0.1f, "speed " + car.curSpeed);
        float front = car.GetComponent<BoxCollider>().bounds.max.z;
        Assert.InRange(front, cross.transform.position.z - 19f, cross.transform.position.z - 18f);
        Run("wait 6");
        Assert.True(car.curSpeed > 1f);
    }

    [Fact]
    public void TrafficFollowsASlowerCarAndIsRecycledBehindThePlayer()
    {
        StartRun();
        NoTraffic();
        // The follower starts 15 m behind a heavy car doing 5 and must slow to near its speed
        // instead of hitting it.
        var slow = PlaceCar(5, 40, 5, true);
        var follower = PlaceCar(5, 25, 14);
        Run("wait 3");
        Assert.False(follower.collided);
        Assert.InRange(follower.curSpeed, 0, slow.curSpeed + 1f);
        Run("wait 6");
        Assert.Equal("Bin", follower.transform.parent.name);
        Assert.False(follower.gameObject.activeSelf);
    }

    [Fact]
    public void CloseOvertakeGivesPerfectAndWiderGivesGood()
    {
        StartRun();
        NoTraffic();
        Run("wait 3");
        float front = Player.GetComponent<BoxCollider>().bounds.max.z - Player.transform.position.z;
        // Both cars keep the player's speed so the gap holds; the 2 m term pays Perfect +10 and
        // the 3.2 m term pays Good +5, for a Bonus of 10 and then 15.
        PlaceCar(3, front + 2f + 2.1f, Player.curSpeed);
        Run("click Right", "wait 1");
        Assert.Equal(10, Bonus());
        Assert.Contains("PerfectMsg(Clone): Perfect +10", Program.Show());
        PlaceCar(4, front + 3.2f + 2.1f, Player.curSpeed);
        Run("click Right", "wait 1");
        Assert.Equal(15, Bonus());
        Assert.Contains("GoodMsg(Clone): Good +5", Program.Show());
        Assert.False(Player.collided);
    }

    [Fact]
    public void CuttingInJustAheadOfACarPaysPerfectOnce()
    {
        StartRun();
        NoTraffic();
        Run("wait 3");
        // At this speed the turn moves about 0.04 a frame, so one frame lands between 0.75 and 0.8.
        PlaceCarJustBehind(4);
        Run("click Right", "wait 1");
        Assert.Equal(10, Bonus());
        // The car stays close for many frames after the cut, yet Perfect is paid only once.
        Assert.Single(Program.Show().Split('\n'), l => l.StartsWith("PerfectMsg(Clone)"));
    }

    /// <summary>The score less the distance points, before the first checkpoint.</summary>
    static long Bonus()
    {
        // Integer division: 47 points with 230 m scored leaves 47 − 23 = 24.
        return (long)Gpc.score - Gpc.distanceTravelledScored / 10;
    }

    [Fact]
    public void CarsCrossAtTheCrossAhead()
    {
        StartRun();
        NoTraffic();
        Run("down Brake");
        MovePlayer(900);
        Run("wait 1");
        Assert.Contains(" crossing", Program.Show());
    }

    [Fact]
    public void TurboShowsSprintAtTopSpeedThenTimeLeftThenCooldown()
    {
        StartRun();
        NoTraffic();
        Run("wait 2");
        Assert.Equal("Not Ready", Shown("Turbo"));
        Run("wait 8");
        Assert.Equal("Sprint", Shown("Turbo"));
        Run("click TurboButton", "wait 2");
        Assert.Equal(Vehicle.AccelMode.Turbo, Player.accelMode);
        // 1.0 left after 2 s means about 3 s of turbo, after which the label turns to a cooldown
        // percentage.
        Assert.Equal("1.0", Shown("Turbo"));
        Assert.Equal("140 km/h", Shown("Speed"));
        Run("wait 2");
        Assert.Equal("33%", Shown("Turbo"));
    }

    [Fact]
    public void TurboEnteredAboveTopSpeedRampsOnFromThere()
    {
        StartRun();
        NoTraffic();
        Run("wait 10");
        // Turbo entered at this speed keeps it within 0.5 rather than dropping it to maxSpeed.
        float half = (Player.maxSpeed + Player.turboSpeed) / 2;
        Player.SetCurSpeed(half);
        Run("click TurboButton");
        Assert.Equal(Vehicle.AccelMode.Turbo, Player.accelMode);
        Assert.InRange(Player.curSpeed, half - 0.5f, half + 0.5f);
    }

    [Fact]
    public void CrashIntoACarStoppedAheadEndsTheRunAndTheEndMenuShows2sLater()
    {
        StartRun();
        NoTraffic();
        Run("wait 3");
        var car = PlaceCar(3, 30, 0);
        Run("wait 1.5");
        Assert.True(Player.collided && car.collided);
        Assert.True(Gpc.isGameEnded);
        // The Score text is gone as soon as the run ends, but the end menu with Again waits 2 s.
        Assert.Null(Shown("Score"));
        Assert.DoesNotContain("[Again]", Program.Show());
        Run("wait 2");
        Assert.Contains("[Again]", Program.Show());
    }

    [Fact]
    public void AnEmptyTankEndsTheRun()
    {
        StartRun();
        NoTraffic();
        Run("down Brake");
        // With the brake held and 0.5 fuel, the tank empties within the 1 s wait.
        Gpc.playerCtrl.curGasoline = 0.5f;
        Run("wait 1");
        Assert.True(Gpc.isGameEnded);
        Run("wait 2");
        Assert.Contains("[Again]", Program.Show());
    }

    [Fact]
    public void PauseFreezesResumeGoesOnAndQuitLeavesForTheMenu()
    {
        StartRun();
        NoTraffic();
        Run("wait 2", "click Pause");
        float z = Player.transform.position.z;
        Run("wait 2");
        Assert.Equal(z, Player.transform.position.z);
        Assert.Contains("[Resume]", Program.Show());
        Run("click Resume", "wait 1");
        Assert.True(Player.transform.position.z > z + 10);
        // Escape pauses again by setting timeScale to 0, and Quit leaves it at 1 in the menu.
        Run("key Escape");
        Assert.Equal(0f, Time.timeScale);
        Run("click Quit");
        Assert.Equal("MainMenuNew", Engine.SceneName);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AgainStartsANewRun()
    {
        StartRun();
        NoTraffic();
        Run("wait 3");
        PlaceCar(3, 20, 0);
        Run("wait 4", "click Again");
        Assert.Equal("GamePlay", Engine.SceneName);
        Assert.False(Gpc.isGameEnded);
        Assert.Equal("0", Shown("Score"));
    }

    [Fact]
    public void TutorialFreezesTheFirstRunUntilClickedAndTickedSkipsItNextTime()
    {
        // There is no StartRun here, so the Tutorial pref is left as a first run has it and the
        // hint freezes time.
        Run("click Play", "click Start", "wait 1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("on", Shown("TutorialOff"));
        Run("click Tutorial", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Shown("TutorialHint"));
        Run("click Pause", "click Quit", "click Play", "click Start");
        Assert.Null(Shown("TutorialHint"));
        Assert.Equal(1f, Time.timeScale);
    }
}
