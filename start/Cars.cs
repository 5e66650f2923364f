/*
 * Builds every car prefab through one Car helper. Each gets a Vehicle with base stats and a gear
 * table, a gravity-free 1000 kg Rigidbody, a box collider, a tagged Body and four tagged wheels,
 * all on layer 8. Player cars add speed particles, and the Tank car gets extra parts. Info puts
 * the eight player cars into a VehicleInfo, while Traffic and HeavyTraffic return the light and
 * heavy traffic arrays.
 */
using UnityEngine;

/// <summary>
/// The car prefabs: the eight cars a player can drive, one for each skill, and the traffic. The
/// data (km/h, km/h per second, seconds of fuel) stays inside the ranges the selection screen's
/// bars map onto 0..1. Meshes and materials are blank placeholders.
/// </summary>
static class Cars
{
    /// <summary>
    /// Names, unlockCost and the models in Info line up by index; car 0 costs nothing and is also
    /// the car VehicleInfo unlocks when nothing is saved.
    /// </summary>
    public static readonly string[] Names = { "Roadster", "Comet", "Voyager", "Mini", "Charger", "Armor", "Hopper", "Phantom" };
    static readonly int[] unlockCost = { 0, 5000, 8000, 10000, 15000, 20000, 25000, 30000 };

    /// <summary>The VehicleInfo of a scene, holding the eight cars.</summary>
    public static VehicleInfo Info()
    {
        var info = Build.Script<VehicleInfo>("VehicleInfo");
        info.vehicleModels = new GameObject[]
        {
            Car(Names[0], SkillName.SuperDrive, 120, 140, 0.35f, 140, 45, Gears(30, 20, 12), true),
            Car(Names[1], SkillName.Sprint, 130, 160, 0.35f, 130, 42, Gears(32, 20, 12), true),
            Car(Names[2], SkillName.Gasoline, 115, 135, 0.3f, 120, 55, Gears(28, 18, 11), true),
            Car(Names[3], SkillName.Min, 110, 130, 0.5f, 150, 40, Gears(30, 22, 14), true),
            Car(Names[4], SkillName.Onslaught, 125, 150, 0.3f, 160, 48, Gears(34, 22, 13), true),
            Car(Names[5], SkillName.Tank, 105, 125, 0.25f, 200, 60, Gears(26, 18, 10), true),
            Car(Names[6], SkillName.Jump, 120, 145, 0.4f, 140, 45, Gears(30, 20, 12), true),
            Car(Names[7], SkillName.Ghost, 135, 170, 0.45f, 170, 50, Gears(36, 24, 14), true),
        };
        // These are copies, so edits made through VehicleInfo leave the static arrays alone.
        info.vehicleNames = (string[])Names.Clone();
        info.unlockCost = (int[])unlockCost.Clone();
        // Each car's index into Achievement's nine-entry table; all of them are in range.
        info.unlockAchievement = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
        return info;
    }

    public static GameObject[] Traffic()
    {
        return new GameObject[]
        {
            Car("Sedan", SkillName.No, 80, 90, 0.3f, 100, 50, Gears(20, 14, 10), false),
            Car("Taxi", SkillName.No, 85, 95, 0.3f, 110, 50, Gears(22, 14, 10), false),
            Car("Van", SkillName.No, 70, 80, 0.25f, 90, 50, Gears(18, 12, 8), false, 2f, 2f, 4.8f),
        };
    }

    public static GameObject[] HeavyTraffic()
    {
        return new GameObject[]
        {
            Car("Truck", SkillName.No, 60, 70, 0.2f, 80, 50, Gears(14, 10, 6), false, 2.5f, 3.2f, 9f),
            Car("Bus", SkillName.No, 55, 65, 0.2f, 80, 50, Gears(12, 9, 6), false, 2.5f, 3.2f, 11f),
        };
    }

    /// <summary>Gear table: the acceleration held up to 30%, 60% and 100% of top speed.</summary>
    static Vector2[] Gears(float first, float second, float third)
    {
        // x is the share of top speed and y the acceleration, so Gears(30, 20, 12) gives 30 up to
        // 30%, 20 up to 60% and 12 up to top speed.
        return new[] { new Vector2(0.3f, first), new Vector2(0.6f, second), new Vector2(1f, third) };
    }

    static GameObject Car(string name, SkillName skill, float maxSpeed, float turboSpeed, float turn, float brake,
                          float gasoline, Vector2[] gears, bool player, float width = 1.8f, float height = 1.5f, float length = 4.2f)
    {
        var go = Build.Node(name);
        // Layer 8 is the layer TrafficGenerator's CheckBox tests, so every car, player or traffic,
        // counts as occupying its spot.
        go.layer = 8;
        var v = go.AddComponent<Vehicle>();
        v.baseMaxSpeed = maxSpeed;
        v.baseTurboSpeed = turboSpeed;
        v.baseTurnSpeedScale = turn;
        v.baseBrakeAccel = brake;
        v.baseGasoline = gasoline;
        v.baseShiftAccel = gears;
        v.skill = skill;
        var rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        rb.mass = 1000;
        var box = go.AddComponent<BoxCollider>();
        // Raising the centre by half the height puts the bottom of the box at y 0, so a car 1.5
        // high gets a centre of 0.75.
        box.center = new Vector3(0, height / 2, 0);
        box.size = new Vector3(width, height, length);
        Build.Node("Body", go.transform, new Vector3(0, height / 2, 0), typeof(MeshFilter), typeof(MeshRenderer)).tag = "Body";
        // Wheels sit 0.1 in from the sides and 0.8 in from the ends: the default 1.8 × 4.2 car
        // gives x ±0.8 and z ±1.3, and the 9 long truck gives z ±3.7.
        float wx = width / 2 - 0.1f, wz = length / 2 - 0.8f;
        // The front wheels (+z) are tagged SteerWheel and the rear ones Wheel.
        Build.Node("WheelFL", go.transform, new Vector3(-wx, 0.35f, wz), typeof(MeshRenderer)).tag = "SteerWheel";
        Build.Node("WheelFR", go.transform, new Vector3(wx, 0.35f, wz), typeof(MeshRenderer)).tag = "SteerWheel";
        Build.Node("WheelRL", go.transform, new Vector3(-wx, 0.35f, -wz), typeof(MeshRenderer)).tag = "Wheel";
        Build.Node("WheelRR", go.transform, new Vector3(wx, 0.35f, -wz), typeof(MeshRenderer)).tag = "Wheel";
        if (player)
        {
            Build.Particles("SpeedParticleL", go.transform).tag = "SpeedParticle";
            Build.Particles("SpeedParticleR", go.transform).tag = "SpeedParticle";
        }
        if (skill == SkillName.Tank)
            TankParts(go);
        return Build.Prefab(go);
    }

    /// <summary>The tank car's parts: its tank and troop forms, its guns' fire, and the tank form's larger box, off.</summary>
    static void TankParts(GameObject car)
    {
        Build.Node("Tank", car.transform).SetActive(false);
        Build.Node("Troop", car.transform);
        Build.Particles("FireEffect", car.transform);
        Build.Particles("FireSmokeEffect", car.transform);
        // A second box, 2.4 × 2 × 5.5 and disabled, next to the car box that stays on.
        var tankBox = car.AddComponent<BoxCollider>();
        tankBox.center = new Vector3(0, 1f, 0);
        tankBox.size = new Vector3(2.4f, 2f, 5.5f);
        tankBox.enabled = false;
    }
}
