/*
 * Checks the skill of each car in a run: car i holds the class named Skill_ plus SkillName (i +
 * 1), as Pick asserts. Drive charges the skill to 99.9 so that the next 0.1 s fills it to Ready.
 * Each test then clicks SkillButton and checks the player, Time.timeScale, the effect objects and
 * the placed traffic.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each car's skill, charged and cast from the skill button in a run.</summary>
public class SkillTests : RunTest
{
    /// <summary>
    /// Read from the player controller on each use, so it names the current run's skill.
    /// </summary>
    static Skill Skill { get { return Gpc.playerCtrl.skill; } }

    static void Pick(int car)
    {
        StartRun(car);
        Assert.Equal("Skill_" + (SkillName)(car + 1), Skill.GetType().Name);
        NoTraffic();
    }

    /// <summary>Picks the car, drives 2 s and tops the skill up to just below full.</summary>
    static void Drive(int car)
    {
        Pick(car);
        Run("wait 2");
        Skill.curSkillPoint = 99.9f;
        Run("wait 0.1");
        Assert.Equal(SkillState.Ready, Skill.state);
    }

    [Fact]
    public void ButtonShowsPercentThenClickThenTimeLeft()
    {
        Pick(1);
        Run("wait 3");
        // After 3 s the charge shows as a whole percent from 1 to 99, with no leading zero.
        Assert.Matches(@"^[1-9]\d?%$", Shown("Skill"));
        Skill.curSkillPoint = 99.9f;
        Run("wait 0.1");
        Assert.Equal("Click!", Shown("Skill"));
        Run("click SkillButton", "wait 0.4");
        // 3.6 left after 0.4 s means this skill casts for 4 s.
        Assert.Equal("3.6", Shown("Skill"));
    }

    [Fact]
    public void SuperDriveSlowsTimeThenEasesItBack()
    {
        Drive(0);
        float brake = Player.brakeAccel;
        Run("click SkillButton");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(Player.brakeAccel > brake);
        // At 6.1 s in, time is easing back between half and full speed; a second later it is back
        // to 1 and brakeAccel is back to its old value.
        Run("wait 6.1");
        Assert.InRange(Time.timeScale, 0.51f, 0.99f);
        Run("wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(brake, Player.brakeAccel, 3);
    }

    [Fact]
    public void SprintRaisesTopSpeedWithFlamesFor4Seconds()
    {
        Drive(1);
        float max = Player.maxSpeed;
        Run("click SkillButton");
        var flame = Player.transform.Find("SprintFlame(Clone)").GetComponent<SprintEffect>();
        Assert.True(Player.maxSpeed > max);
        Assert.Equal(SprintEffect.State.Doing, flame.m_State);
        Run("wait 3.5");
        // At 3.5 s in, the raised limit has let speed pass the old maxSpeed; by 4.1 s the limit
        // and the flames are back.
        Assert.True(Player.curSpeed > max, "speed " + Player.curSpeed);
        Run("wait 0.6");
        Assert.Equal(max, Player.maxSpeed, 3);
        Assert.NotEqual(SprintEffect.State.Doing, flame.m_State);
    }

    [Fact]
    public void GasolineAddsFuelUpToTheTankAndSpeed()
    {
        Drive(2);
        float speed = Player.curSpeed;
        Run("click SkillButton");
        Assert.InRange(Gpc.playerCtrl.curGasoline, Player.maxGasoline - 0.05f, Player.maxGasoline);
        Assert.True(Player.curSpeed > speed + 10, "speed " + Player.curSpeed);
    }

    [Fact]
    public void MinShrinksTheCarWithBracketsThenGrowsBack()
    {
        Drive(3);
        var scale = Player.transform.localScale;
        float turn = Player.turnSpeedScale;
        Run("click SkillButton");
        Assert.True(Player.transform.Find("MinEffect(Clone)").GetComponent<MinEffect>().shown);
        Run("wait 1");
        // Within 1 s the car is at 0.7 of its width and turns faster; 10 s later both are
        // restored.
        Assert.Equal(scale.x * 0.7f, Player.transform.localScale.x, 2);
        Assert.True(Player.turnSpeedScale > turn);
        Run("wait 10");
        Assert.Equal(scale, Player.transform.localScale);
        Assert.Equal(turn, Player.turnSpeedScale, 3);
    }

    [Fact]
    public void OnslaughtChargesThroughACarAndKeepsTheShieldASecondLonger()
    {
        Drive(4);
        var car = PlaceCar(3, 12, 10);
        Run("click SkillButton", "wait 0.4");
        // The charge sets speed to 55.56 within 0.4 s and knocks the car 12 m ahead more than 0.3
        // off lane 3's x.
        Assert.Equal(55.56f, Player.curSpeed, 1);
        Assert.True(car.beenKnockAway);
        Assert.True(Mathf.Abs(car.transform.position.x - RoadLines.xPosition[3]) > 0.3f);
        Run("wait 1");
        // The shield is still on at 1.4 s and off by 1.6 s, with no crash.
        Assert.True(Player.invincible);
        Run("wait 0.2");
        Assert.False(Player.invincible);
        Assert.False(Player.collided);
        Assert.False(Gpc.isGameEnded);
    }

    [Fact]
    public void TankShootsTheCarAheadWhileInvincibleAndCutsInForTheBonus()
    {
        Drive(5);
        var car = PlaceCar(3, 25, 10);
        Run("click SkillButton");
        Assert.True(Player.invincible);
        Run("wait 1");
        // The car 25 m ahead is knocked away within 1 s while the player stays unhurt.
        Assert.True(car.beenKnockAway && car.collided);
        Assert.False(Player.collided);
        // The tank form's box is the enabled one: cutting in just ahead of a car pays Perfect.
        PlaceCarJustBehind(4);
        Run("click Right", "wait 1");
        Assert.Contains("PerfectMsg(Clone): Perfect +10", Program.Show());
    }

    [Fact]
    public void JumpLeapsLandsAndClearsTheCarAhead()
    {
        Drive(6);
        var car = PlaceCar(3, 10, Player.curSpeed);
        Run("click SkillButton");
        float top = 0;
        // On each frame of the cast the car must not yet be knocked away, and the peak height is
        // kept to check that the leap went above 1.5.
        while (Skill.state == SkillState.Casting)
        {
            Assert.False(car.beenKnockAway);
            top = Mathf.Max(top, Player.transform.position.y);
            Engine.Step();
        }
        Assert.True(top > 1.5f, "top " + top);
        Assert.Equal(0f, Player.transform.position.y);
        Assert.True(car.beenKnockAway);
        Assert.False(Player.collided);
    }

    [Fact]
    public void GhostPassesThroughTrafficWithTrailCopies()
    {
        Drive(7);
        var car = PlaceCar(3, 10, 5);
        Run("click SkillButton", "wait 0.5");
        // Ghost turns off the player's collider and leaves more than 3 trail copies; 4 s in, both
        // are back to normal.
        Assert.False(Player.GetComponent<Collider>().enabled);
        Assert.True(Shadows() > 3);
        Run("wait 1.5");
        Assert.True(Player.transform.position.z > car.transform.position.z + 5);
        Assert.False(Player.collided || car.collided);
        Run("wait 2");
        Assert.True(Player.GetComponent<Collider>().enabled);
        Assert.Equal(0, Shadows());
        Assert.False(Gpc.isGameEnded);
    }

    static int Shadows()
    {
        // Trail copies carry the player's name plus (Clone).
        return Engine.SceneObjects.Count(g => g.name == Player.name + "(Clone)");
    }
}
