/*
 * Drives the main menu, car selection, ranking and option screens through typed commands and
 * checks both what `show` prints and the values stored in PlayerPrefs, VehicleInfo and the engine.
 * Each test begins from GameTest's fresh boot with its own prefs file, so balances, unlocks and
 * records set here stay within one test. A second Program.Boot inside a test acts as a new start
 * that reads the same file back.
 */
using UnityEngine;
using Xunit;

/// <summary>The main menu, the car selection (browse, buy, upgrade, start), the ranking screen and the Option screen.</summary>
public class MenuTests : GameTest
{
    static int Coins => PlayerPrefs.GetInt("Coin");

    /// <summary>
    /// The first five characters of the shown value are skipped, and the rest is parsed with the
    /// invariant culture, so a decimal point is expected whatever the machine's locale.
    /// </summary>
    static float Fill(string name) => float.Parse(Shown(name).Substring(5), System.Globalization.CultureInfo.InvariantCulture);

    static string CarName(int i) => VehicleInfo.instance.vehicleNames[i];

    /// <summary>
    /// Prev from car 0 wraps to the last index, and Next from there wraps back to 0; the skill line
    /// follows the car.
    /// </summary>
    [Fact]
    public void SelectionWrapsBothWays()
    {
        Run("click Play", "click Prev");
        int last = VehicleInfo.instance.vehicleNames.Length - 1;
        Assert.Equal(CarName(last), Shown("VehicleName"));
        Assert.Equal("Skill: " + SkillNameDesc.text[(int)SkillName.Ghost], Shown("Skill"));
        Run("click Next");
        Assert.Equal(CarName(0), Shown("VehicleName"));
        Assert.Equal("Skill: " + SkillNameDesc.text[(int)SkillName.SuperDrive], Shown("Skill"));
    }

    /// <summary>
    /// A balance of 20000 minus the 5000 price leaves 15000, both stored and on screen. The Price
    /// line disappears and Start appears once the car is unlocked.
    /// </summary>
    [Fact]
    public void BuyingALockedCarTakesItsPriceAndUnlocksIt()
    {
        PlayerPrefs.SetInt("Coin", 20000); // a player's balance (a first start gives 999999999)
        Run("click Play", "click Next");
        Assert.Equal("5000coins", Shown("Price"));
        Assert.DoesNotContain("[Start]", Program.Show());
        Run("click Buy", "wait 1");
        Assert.Null(Shown("Price"));
        Assert.Contains("[Start]", Program.Show());
        Assert.Equal(15000, Coins);
        Assert.Equal("15000", Shown("Coins"));
        Assert.True(VehicleInfo.instance.IsUnlocked(1));
    }

    /// <summary>
    /// 4999 is one coin short of the 5000 price, so Buy is greyed out, and a click only prints the
    /// refusal and changes nothing.
    /// </summary>
    [Fact]
    public void BuyIsRefusedWhenCoinsAreShort()
    {
        PlayerPrefs.SetInt("Coin", 4999);
        Run("click Play", "click Next");
        Assert.Contains("[Buy] (off)", Program.Show());
        Assert.Equal("Buy is not interactable\n", Run("click Buy"));
        Assert.Equal("5000coins", Shown("Price"));
        Assert.Equal(4999, Coins);
        Assert.False(VehicleInfo.instance.IsUnlocked(1));
    }

    /// <summary>
    /// Each upgrade costs the base price times the level reached: five upgrades from Lv.1 cost
    /// 1+2+3+4+5 = 15 prices, after which GetLevel reads 5, the label reads MAX and the button is
    /// off.
    /// </summary>
    [Fact]
    public void UpgradeCostsBaseTimesNextLevelUpToMax()
    {
        int before = Coins, price = VehicleInfo.LevelUpCost[(int)VehicleInfo.eAttrId.speed];
        Run("click Play");
        Assert.Equal("Lv.1", Shown("SpeedLevel"));
        Assert.Equal(price + " coins", Shown("SpeedCost"));
        float bar = Fill("SpeedUpgradeBar");
        Run("click UpgradeSpeed", "wait 1");
        Assert.Equal(before - price, Coins);
        Assert.Equal("Lv.2", Shown("SpeedLevel"));
        Assert.Equal(2 * price + " coins", Shown("SpeedCost"));
        Assert.True(Fill("SpeedUpgradeBar") > bar);
        Run("click UpgradeSpeed", "click UpgradeSpeed", "click UpgradeSpeed", "click UpgradeSpeed", "wait 1");
        Assert.Equal(before - 15 * price, Coins);
        Assert.Equal("Lv.Max", Shown("SpeedLevel"));
        Assert.Equal("MAX", Shown("UpgradeSpeedLabel"));
        Assert.Contains("[UpgradeSpeed] (off)", Program.Show());
        Assert.Equal("UpgradeSpeed is not interactable\n", Run("click UpgradeSpeed"));
        Assert.Equal(5, VehicleInfo.instance.GetLevel(0, (int)VehicleInfo.eAttrId.speed));
    }

    /// <summary>
    /// No balance is set, so the first start's coins pay for car 1. Only the end of the spawned
    /// vehicle's name is compared.
    /// </summary>
    [Fact]
    public void StartCarriesTheChosenCarIntoGamePlay()
    {
        Run("click Play", "click Next", "click Buy", "click Start");
        Assert.Equal("GamePlay", Engine.SceneName);
        Assert.EndsWith(CarName(1), GamePlayController.instance.playerVehicle.name);
    }

    /// <summary>
    /// Booting again keeps the prefs file, so the selection opens on the car bought before.
    /// </summary>
    [Fact]
    public void SelectionOpensOnTheSavedCar()
    {
        Run("click Play", "click Next", "click Buy");
        Program.Boot();
        Run("click Play");
        Assert.Equal(CarName(1), Shown("VehicleName"));
    }

    /// <summary>
    /// ForgetRanking makes the ranking screen read the saved records instead of memory. 2345.6 is
    /// shown as 2.35km, formatted with the current culture like the expected value, and each place
    /// with no record shows "--".
    /// </summary>
    [Fact]
    public void RankingShowsSavedRecordsAndDashesForEmptyPlaces()
    {
        Ranking.Load();
        Ranking.NewRecord(1500, 2345.6, 0);
        Ranking.NewRecord(900, 1000, 1);
        Ranking.Save();
        ForgetRanking();
        Run("click Ranking");
        Assert.Equal("Ranking", Engine.SceneName);
        Assert.Equal("1500", Shown("Score1"));
        Assert.Equal((2.3456).ToString("f2") + "km", Shown("Distance1"));
        Assert.Equal("900", Shown("Score2"));
        Assert.Equal("--", Shown("Score3"));
        Assert.Equal("--", Shown("Distance6"));
        Run("click Quit");
        Assert.Equal("MainMenuNew", Engine.SceneName);
    }

    /// <summary>
    /// Mute is stored as 1 and keeps AudioListener paused across the load into GamePlay, until the
    /// toggle is turned off from the option screen reached through Pause and Quit.
    /// </summary>
    [Fact]
    public void MuteOnTheOptionScreenIsStoredAndPausesSoundUntilTurnedOff()
    {
        Run("click Option", "toggle Mute on", "click Quit");
        Assert.Equal("MainMenuNew", Engine.SceneName);
        Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
        Assert.True(AudioListener.pause);
        PlayerPrefs.SetInt("Tutorial", 0);
        Run("click Play", "click Start");
        Assert.Equal("GamePlay", Engine.SceneName);
        Assert.True(AudioListener.pause);
        Run("click Pause", "click Quit", "click Option");
        Assert.Equal("on", Shown("Mute"));
        Run("toggle Mute off");
        Assert.Equal(0, PlayerPrefs.GetInt("Mute"));
        Assert.False(AudioListener.pause);
    }

    /// <summary>
    /// The constructor has already booted, so the game boots again to read the 20000 set
    /// afterwards; Money then adds 5000.
    /// </summary>
    [Fact]
    public void MoneyAdds5000CoinsToTheBalanceKeptFromTheLastStart()
    {
        PlayerPrefs.SetInt("Coin", 20000);
        Program.Boot();
        Assert.Equal("20000", Shown("Coins"));
        Run("click Money");
        Assert.Equal(25000, Coins);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        Run("click Quit");
        Assert.True(Engine.QuitRequested);
    }

    /// <summary>
    /// The first Escape only goes back from the selection to the main menu, and the second one ends
    /// the game.
    /// </summary>
    [Fact]
    public void EscapeLeavesSelectionThenEndsTheGame()
    {
        Run("click Play", "key Escape");
        Assert.False(Engine.QuitRequested);
        Assert.Contains("[Play]", Program.Show());
        Assert.Null(Shown("VehicleName"));
        Run("key Escape");
        Assert.True(Engine.QuitRequested);
    }
}
