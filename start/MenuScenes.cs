using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The menu scenes (MainMenuNew, Ranking, Option) as their scene files hold them. Objects are made
/// in the order they get Awake: VehicleInfo and SoundController before the UI that uses them.
/// </summary>
static class MenuScenes
{
    static readonly string[] Attrs = { "Speed", "Accel", "Turning", "Brake", "Gasoline", "Skill" };

    public static void MainMenu()
    {
        Build.MainCamera(new Vector3(0f, 3f, -8f), 1000f).gameObject.AddComponent<MenuCamera>();
        var sound = Build.Sound();
        Cars.Info();
        var showPlace = Build.Node("ShowPlace").transform;
        var canvas = Build.Node("Canvas", null, typeof(RectTransform)).transform;

        // On the canvas, not in a panel: PlayerSelection animates it on buys and upgrades too.
        var coins = Build.Text("Coins", canvas, "0");

        // The main panel carries MainMenuUI, so its Update (Escape quits) runs only while it shows.
        var main = Build.Panel("MainMenu", canvas);
        var ui = main.AddComponent<MainMenuUI>();
        ui.mainMenu = main;
        ui.bgm = sound.BgSoundsObj;
        ui.coinText = coins;
        Build.Button("Play", main.transform, ui.OnClickPlay);
        Build.Button("Ranking", main.transform, ui.OnClickRanking);
        Build.Button("Option", main.transform, ui.OnClickOption);
        Build.Button("Money", main.transform, ui.OnClickMoney);
        Build.Button("LikeUs", main.transform, ui.OnLikeUs);
        Build.Button("Quit", main.transform, ui.OnClickQuit);

        // Active at load: MainMenuUI.Start loads the models into it, then hides it.
        // Inactive in the scene: active, its OnEnable would show car 0 before the models load and
        // make it the selection, losing the saved choice.
        var selection = Build.Panel("PlayerSelection", canvas, false);
        var ps = selection.AddComponent<PlayerSelection>();
        ui.playerSelection = selection;
        var p = selection.transform;
        ps.showPlace = showPlace;
        UnityAction[] upgrades =
        {
            ps.OnClickSpeedUpdate, ps.OnClickAceelUpdate, ps.OnClickTurningUpdate,
            ps.OnClickBrakeUpdate, ps.OnClickGasolineUpdate, ps.OnClickSkillUpdate,
        };
        ps.attrUpdateButton = new Button[Attrs.Length];
        ps.attrRate = new Image[Attrs.Length];
        ps.attrLevelRate = new Image[Attrs.Length];
        ps.levelText = new Text[Attrs.Length];
        ps.costText = new Text[Attrs.Length];
        for (int i = 0; i < Attrs.Length; i++)
        {
            string a = Attrs[i];
            ps.attrUpdateButton[i] = Build.Button("Upgrade" + a, p, upgrades[i]);
            Build.Text("Upgrade" + a + "Label", ps.attrUpdateButton[i].transform, "UPGRADE");
            ps.attrRate[i] = Build.Image(a + "Bar", p);
            ps.attrLevelRate[i] = Build.Image(a + "UpgradeBar", p);
            ps.levelText[i] = Build.Text(a + "Level", p);
            ps.costText[i] = Build.Text(a + "Cost", p);
        }
        ps.vehicleNameText = Build.Text("VehicleName", p);
        ps.SkillText = Build.Text("Skill", p);

        ps.lockPanel = Build.Panel("LockPanel", p);
        ps.unlockBuyCostText = Build.Text("Price", ps.lockPanel.transform);
        ps.unlockAchieveText = Build.Text("Achievement", ps.lockPanel.transform);
        ps.buyButton = Build.Button("Buy", ps.lockPanel.transform, ps.OnClickBuy);

        ps.playPanel = Build.Panel("PlayPanel", p);
        Build.Button("Start", ps.playPanel.transform, ps.OnClickStart);

        // On the panel itself, so a locked car (PlayPanel hidden) can still be passed by.
        Build.Button("Next", p, ps.OnClickNext);
        Build.Button("Prev", p, ps.OnClickPrev);
        Build.Button("Menu", p, ps.OnClickMenu);

        ps.buttonMaxLevelColor = new Color(1f, 0.8f, 0.2f);
        ps.buttonDisableColor = new Color(0.5f, 0.5f, 0.5f, 0.6f);
        ps.buttonNormalColor = Color.white;
    }

    public static void Ranking()
    {
        Build.MainCamera(new Vector3(0f, 3f, -8f), 1000f);
        Build.Sound();
        var canvas = Build.Node("Canvas", null, typeof(RectTransform));
        var menu = canvas.AddComponent<RankingMenu>();
        menu.scoreText = new Text[global::Ranking.recordCount];
        menu.disText = new Text[global::Ranking.recordCount];
        for (int i = 0; i < global::Ranking.recordCount; i++)
        {
            menu.scoreText[i] = Build.Text("Score" + (i + 1), canvas.transform);
            menu.disText[i] = Build.Text("Distance" + (i + 1), canvas.transform);
        }
        Build.Button("Quit", canvas.transform, menu.OnClickQuit);
    }

    public static void Option()
    {
        Build.MainCamera(new Vector3(0f, 3f, -8f), 1000f);
        Build.Sound();
        var canvas = Build.Node("Canvas", null, typeof(RectTransform));
        var menu = canvas.AddComponent<OptionMenu>();
        menu.muteToggle = Build.Node("Mute", canvas.transform, typeof(RectTransform)).AddComponent<Toggle>();
        Build.Button("Quit", canvas.transform, menu.OnClickQuit);
    }
}
