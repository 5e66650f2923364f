using System.Reflection;
using UnityEngine;

/// <summary>
/// A run of GamePlay started from the menu as a player starts it, with the tutorial already seen.
/// NoTraffic clears the road so that a test places the cars it needs.
/// </summary>
public abstract class RunTest : GameTest
{
    protected static GamePlayController Gpc { get { return GamePlayController.instance; } }
    protected static Vehicle Player { get { return Gpc.playerVehicle; } }

    protected static void StartRun(int car = 0)
    {
        PlayerPrefs.SetInt("Tutorial", 0);
        VehicleInfo.instance.Unlock(car);
        Run("click Play");
        for (int i = 0; i < car; i++)
            Run("click Next");
        Run("click Start");
    }

    /// <summary>Sends the traffic generator past the end of the world and parks every car.</summary>
    protected static void NoTraffic()
    {
        var gen = (TrafficGenerator)typeof(GamePlayController)
            .GetField("trafficGen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gpc);
        gen.curGenPos = 1e9f;
        var vehicles = GameObject.Find("Vehicles").transform;
        for (int i = vehicles.childCount - 1; i >= 0; i--)
        {
            var ctrl = vehicles.GetChild(i).GetComponent<TrafficVehicleCtrl>();
            if (ctrl != null)
            {
                Gpc.DeleteTrafficVehicle(ctrl.gameObject, ctrl.isHeavy);
                Object.Destroy(ctrl);
            }
        }
        Engine.Step();
    }

    /// <summary>Puts the player at z for a frame.</summary>
    protected static void MovePlayer(float z)
    {
        Player.transform.position = new Vector3(Player.transform.position.x, 0, z);
        Engine.Step();
    }

    /// <summary>Moves the player a stretch and its cross at a time, a frame each, while short of z, so the road is recycled as on the way.</summary>
    protected static void DriveStretchesTo(float z)
    {
        for (float p = Player.transform.position.z + 1035.1f; p < z; p += 1035.1f)
            MovePlayer(p);
    }

    /// <summary>A traffic car on the lane, the given metres ahead of the player, already at its speed.</summary>
    protected static Vehicle PlaceCar(int lane, float ahead, float speed, bool heavy = false)
    {
        var v = Gpc.GenTrafficVehicle(heavy);
        v.gameObject.AddComponent<TrafficVehicleCtrl>().Init(heavy, lane, Player.transform.position.z + ahead, speed);
        v.SetInitSpeed(speed);
        return v;
    }

    /// <summary>A traffic car on the lane at the player's speed, its front 1 m behind the player's active box.</summary>
    protected static Vehicle PlaceCarJustBehind(int lane)
    {
        var car = PlaceCar(lane, 0, Player.curSpeed);
        float gap = Player.GetActiveBox().bounds.min.z - car.GetComponent<BoxCollider>().bounds.max.z;
        car.transform.position += new Vector3(0, 0, gap - 1f);
        return car;
    }
}
