/*
 * Puts the gameplay scene together in one pass. Build makes the camera with its PlayerFollow, the
 * empty root nodes, the sound controller, the car list, the effect managers, the HUD and the
 * tutorial. It then creates GamePlayController last and fills its fields with the follow camera,
 * the traffic arrays and every world prefab. The helpers below each build one kind of prefab or UI
 * piece and return it for wiring. Hud also points GameUI at the message points and prefabs that
 * MsgManager reads.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The GamePlay scene as its scene file holds it: the camera, the world nodes, the game's managers
/// and their prefabs, the HUD with its buttons and panels, and the tutorial overlay. Meshes,
/// materials and sounds are blank placeholders.
/// </summary>
static class GamePlayScene
{
    public static void Build()
    {
        // The camera starts 4 up at z 92 with a far clip of 300; PlayerFollow leaves it there
        // until it has a target.
        var cam = global::Build.MainCamera(new Vector3(0, 4, 92), 300f);
        var follow = cam.gameObject.AddComponent<PlayerFollow>();
        global::Build.Node("Vehicles");
        global::Build.Node("Bin");
        global::Build.Node("Scene");
        // Sound fills every AudioSource field through reflection, so no SoundController call meets
        // an unassigned source.
        global::Build.Sound();
        // Only the VehicleInfo object left in the scene is used; the return value is dropped.
        Cars.Info();
        Effects();
        var ui = Hud();
        Tutorial();

        // The controller is made after everything it is given, so each field below can point at an
        // object that already exists.
        var gpc = global::Build.Script<GamePlayController>("GamePlayController");
        gpc.playerFollow = follow;
        gpc.trafficVehicleTypes = Cars.Traffic();
        gpc.trafficVehicleHeavyTypes = Cars.HeavyTraffic();
        gpc.sideTrees = new[] { global::Build.Prop("Tree1"), global::Build.Prop("Tree2") };
        gpc.buildings = new[]
        {
            BuildingPrefab("Building1", new Vector3(12, 18, 14)),
            BuildingPrefab("Building2", new Vector3(10, 30, 12)),
            BuildingPrefab("Building3", new Vector3(14, 12, 18)),
            BuildingPrefab("Building4", new Vector3(8, 24, 10)),
        };
        gpc.buildingsCorner = new[]
        {
            BuildingPrefab("CornerBuilding1", new Vector3(16, 20, 16), true),
            BuildingPrefab("CornerBuilding2", new Vector3(14, 26, 14), true),
        };
        var antenna = global::Build.Node("Antenna");
        // The node is rotated before it becomes a prefab, so each copy carries the 45 degree turn;
        // unlike Prop, it has no mesh.
        antenna.transform.eulerAngles = new Vector3(0, 45, 0);
        gpc.roofProps = new[] { global::Build.Prefab(antenna), global::Build.Prop("WaterTank") };
        gpc.roadLamp = global::Build.Prop("Lamp");
        gpc.trash = global::Build.Prop("Trash");
        gpc.fireHydrant = global::Build.Prop("Hydrant");
        gpc.groundType = global::Build.Prop("Ground");
        gpc.trafficLightType = global::Build.Prop("TrafficLight");
        var coin = global::Build.Node("Coin");
        // The coin prefab carries coinControl with its shared static flag.
        coin.AddComponent<coinControl>();
        gpc.coinType = global::Build.Prefab(coin);
        // Unlike the props, the road gets a BoxCollider and a RoadModel.
        gpc.roadType = global::Build.Prefab(global::Build.Node("Road", null,
            typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(RoadModel)));
        gpc.crossType = CrossPrefab();
    }

    static GameObject BuildingPrefab(string name, Vector3 size, bool corner = false)
    {
        // Putting the collider centre at half height places the bottom of the box on the ground,
        // so a size y of 18 gives a centre y of 9.
        var go = global::Build.Node(name, null, typeof(MeshFilter), typeof(MeshRenderer));
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, size.y / 2, 0);
        box.size = size;
        // Corner buildings get a RoofPoint on their top face, at a y equal to the height.
        if (corner)
            global::Build.Node("RoofPoint", go.transform, new Vector3(0, size.y, 0));
        return global::Build.Prefab(go);
    }

    /// <summary>
    /// A cross, 35.1 long, centred on its position. Its four stop lines are triggers on layer 13,
    /// one before the cross for each way in: the road's forward and oncoming lanes, and the side
    /// street's two ways.
    /// </summary>
    static GameObject CrossPrefab()
    {
        var cross = global::Build.Node("Cross", null, typeof(MeshFilter), typeof(MeshRenderer));
        cross.AddComponent<CrossModel>();
        // Each line is 9.2 across and 0.5 deep; the forward one spans x 0.2 to 9.4 at z -18, just
        // past the cross edge at -17.55.
        StopLine(cross, "CrossCheckForward", new Vector3(4.8f, 0.5f, -18f), new Vector3(9.2f, 1f, 0.5f));
        StopLine(cross, "CrossCheckBackward", new Vector3(-4.8f, 0.5f, 18f), new Vector3(9.2f, 1f, 0.5f));
        StopLine(cross, "CrossCheckRight", new Vector3(-18f, 0.5f, -4.8f), new Vector3(0.5f, 1f, 9.2f));
        StopLine(cross, "CrossCheckLeft", new Vector3(18f, 0.5f, 4.8f), new Vector3(0.5f, 1f, 9.2f));
        return global::Build.Prefab(cross);
    }

    /// <summary>
    /// A stop line is a trigger box on the cross, placed in the cross's local space.
    /// </summary>
    static void StopLine(GameObject cross, string name, Vector3 position, Vector3 size)
    {
        var go = global::Build.Node(name, cross.transform, position);
        // Layer 13 keeps the stop lines out of TrafficGenerator's layer-8 CheckBox, so they never
        // block spawning.
        go.layer = 13;
        var box = go.AddComponent<BoxCollider>();
        // A trigger reports overlaps without pushing cars.
        box.isTrigger = true;
        box.size = size;
    }

    static void Effects()
    {
        var em = global::Build.Script<EffectManager>("EffectManager");
        em.hitPong = global::Build.Prefab(global::Build.Particles("HitPong"));
        em.explode = global::Build.Prefab(global::Build.Particles("Explode"));
        // TieSeal needs MotionTrail because CreateTieSeal looks it up and attaches it to a wheel.
        em.tieSeal = global::Build.Prefab(global::Build.Node("TieSeal", null, typeof(TrailRenderer), typeof(MotionTrail)));

        var se = global::Build.Script<SkillEffect>("SkillEffect");
        se.superDriveHighSpeed = global::Build.Prefab(global::Build.Particles("SuperDriveHighSpeed"));
        se.superDriveStart = global::Build.Prefab(global::Build.Particles("SuperDriveStart"));
        var sprint = global::Build.Node("SprintFlame").AddComponent<SprintEffect>();
        // The settings are written on the scene object before Prefab, so the prefab carries them.
        sprint.color = new Color(1f, 0.5f, 0.1f, 0.3f);
        sprint.subFlameProto = global::Build.Prop("SubFlame");
        sprint.SprintProto = global::Build.Prop("SprintProto");
        se.sprint = global::Build.Prefab(sprint.gameObject);
        se.gasoline = global::Build.Prefab(global::Build.Particles("GasolineEffect"));
        var min = global::Build.Node("MinEffect", null, typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<MinEffect>();
        min.width = 2.4f;
        min.height = 5f;
        min.color = new Color(0.3f, 0.8f, 1f);
        se.min = global::Build.Prefab(min.gameObject);
        se.minPS = global::Build.Prefab(global::Build.Particles("MinPS"));
        se.shield = global::Build.Prop("Shield");
        se.flash = global::Build.Prop("Flash");
        se.onslaught = global::Build.Prefab(global::Build.Particles("OnslaughtEffect"));
        se.jump = global::Build.Prefab(global::Build.Particles("JumpEffect"));
        se.jumpTrail = global::Build.Prefab(global::Build.Node("JumpTrail", null, typeof(TrailRenderer)));
        se.ghost = global::Build.Prefab(global::Build.Particles("GhostEffect"));
        se.tank = global::Build.Prefab(global::Build.Particles("TankEffect"));
    }

    static Text MsgPrefab(string name, string text)
    {
        // Returns the Text on the object handed to Prefab; Prefab's own return value is dropped.
        var t = global::Build.Text(name, null, text);
        global::Build.Prefab(t.gameObject);
        return t;
    }

    static GameUI Hud()
    {
        var canvas = global::Build.Node("Canvas", null, typeof(RectTransform));
        // GameUI sits on the Canvas and gets every HUD reference assigned below.
        var ui = canvas.AddComponent<GameUI>();
        var hud = global::Build.Panel("HUD", canvas.transform);
        ui.gameMain = hud;
        ui.gasoilneBar = global::Build.Image("Fuel", hud.transform);
        ui.gasoilneBarColorNormal = new Color(0.2f, 0.9f, 0.2f);
        ui.gasoilneBarColorLow = new Color(1f, 0.1f, 0.1f);
        ui.gasoilneBarColorGrow = new Color(1f, 0.9f, 0.2f);
        // Fill 0, so the bar starts empty.
        ui.checkPointBar = global::Build.Image("CheckPointBar", hud.transform, 0f);
        ui.scoreText = global::Build.Text("Score", hud.transform, "0");
        ui.speedText = global::Build.Text("Speed", hud.transform);
        ui.DisText = global::Build.Text("Distance", hud.transform);
        ui.msgText = global::Build.Text("Message", hud.transform);
        ui.speedOuterFire = global::Build.Particles("SpeedFire", hud.transform);
        // The handler is bound here, so a click calls OnClickPause on this GameUI.
        global::Build.Button("Pause", hud.transform, ui.OnClickPause);

        // The message points are children of MsgLine, and MsgManager parents each text to it as
        // well. The first line runs at y 200 from x -600 through 0 to 600, and the second at y
        // 100.
        var line = global::Build.Node("MsgLine", hud.transform, typeof(RectTransform));
        ui.msgLine = line.transform;
        ui.textStartPoint = Point("MsgStart", line, new Vector3(-600, 200, 0));
        ui.textShowPoint = Point("MsgShow", line, new Vector3(0, 200, 0));
        ui.textEndPoint = Point("MsgEnd", line, new Vector3(600, 200, 0));
        ui.textStartPoint2 = Point("MsgStart2", line, new Vector3(-600, 100, 0));
        ui.textShowPoint2 = Point("MsgShow2", line, new Vector3(0, 100, 0));
        ui.textEndPoint2 = Point("MsgEnd2", line, new Vector3(600, 100, 0));
        // These are the prefabs MsgManager copies: CheckPoint on the upper line, Perfect and Good
        // on the lower one.
        ui.checkPoingTextType = MsgPrefab("CheckPointMsg", "CheckPoint!").gameObject;
        ui.perfectTextType = MsgPrefab("PerfectMsg", "Perfect +10").gameObject;
        ui.goodTextType = MsgPrefab("GoodMsg", "Good +5").gameObject;

        // One UITouch for each id: Left, Right and Brake.
        Touch("Left", UITouchID.Left, hud);
        Touch("Right", UITouchID.Right, hud);
        Touch("Brake", UITouchID.Brake, hud);

        var skill = global::Build.Node("SkillButton", hud.transform, typeof(RectTransform)).AddComponent<SkillButton>();
        // The out arguments write straight into the button's fields, so one helper fills both
        // buttons.
        ButtonParts("Skill", skill.transform, out skill.processImage, out skill.ready, out skill.active, out skill.processText);
        ui.skillButton = skill;
        var turbo = global::Build.Node("TurboButton", hud.transform, typeof(RectTransform)).AddComponent<TurboButton>();
        ButtonParts("Turbo", turbo.transform, out turbo.processImage, out turbo.ready, out turbo.active, out turbo.processText);
        ui.turboButton = turbo;

        // Both menus start inactive under the Canvas.
        ui.pauseMenu = global::Build.Panel("PauseMenu", canvas.transform, false);
        global::Build.Text("Paused", ui.pauseMenu.transform, "Paused");
        global::Build.Button("Resume", ui.pauseMenu.transform, ui.OnClickResume);
        global::Build.Button("Quit", ui.pauseMenu.transform, ui.OnClickQuit);

        ui.endMenu = global::Build.Panel("EndMenu", canvas.transform, false);
        global::Build.Text("GameOver", ui.endMenu.transform, "Game Over");
        global::Build.Button("Again", ui.endMenu.transform, ui.OnClickAgain);
        // Quit on either menu calls the same OnClickQuit.
        global::Build.Button("Quit", ui.endMenu.transform, ui.OnClickQuit);
        return ui;
    }

    /// <summary>The charge image, the ready and active marks and the text of the skill or turbo button.</summary>
    static void ButtonParts(string prefix, Transform button, out Image image, out GameObject ready, out GameObject active, out Text text)
    {
        // Charge starts at fill 0, an empty image.
        image = global::Build.Image(prefix + "Charge", button, 0f);
        ready = global::Build.Node(prefix + "Ready", button, typeof(RectTransform));
        active = global::Build.Node(prefix + "Active", button, typeof(RectTransform));
        text = global::Build.Text(prefix, button);
    }

    static RectTransform Point(string name, GameObject parent, Vector3 position)
    {
        // The node was made with a RectTransform, so its transform is one and the cast holds.
        return (RectTransform)global::Build.Node(name, parent.transform, position, typeof(RectTransform)).transform;
    }

    static void Touch(string name, UITouchID id, GameObject parent)
    {
        global::Build.Node(name, parent.transform, typeof(RectTransform)).AddComponent<UITouch>().id = id;
    }

    /// <summary>The overlay over the first run; its toggle starts unticked in the scene.</summary>
    static void Tutorial()
    {
        // With a null parent, the overlay sits at the root, outside the Canvas.
        var overlay = global::Build.Panel("Tutorial", null);
        global::Build.Text("TutorialHint", overlay.transform, "Left and Right change lane, Brake slows down. Tap to start.");
        var toggle = global::Build.Node("TutorialOff", overlay.transform, typeof(RectTransform)).AddComponent<Toggle>();
        toggle.isOn = false;
        // TutorialUI is added after the toggle exists, so off can be assigned right away.
        var tutorial = overlay.AddComponent<TutorialUI>();
        tutorial.off = toggle;
    }
}
