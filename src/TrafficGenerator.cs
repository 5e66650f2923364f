using UnityEngine;

/// <summary>
/// Keeps traffic on the six lanes ahead of the player, and sends a car or two across each cross
/// the player approaches. Cars come from GamePlayController's pools and each gets a fresh
/// TrafficVehicleCtrl, which hands the car back once it leaves the player's range.
/// </summary>
public class TrafficGenerator
{
    // TrafficVehicleCtrl hands back any car more than 200 ahead of the player, and each car is placed
    // up to maxGap past the last one, so lanes are filled up to 200 - maxGap ahead.
    private const float genAhead = 200f - maxGap;
    // The first car of a run is placed this far ahead of the player.
    private const float startAhead = 60f;
    private const float minGap = 12f;
    private const float maxGap = 30f;
    private const float minSpeed = 8f;
    private const float maxSpeed = 14f;
    // One car in this many is heavy.
    private const int heavyOdds = 8;
    // A cross gets its crossing cars once it is this close ahead of the player.
    private const float crossAhead = 150f;
    private const float crossStartX = 60f;
    private const int trafficLayerMask = 1 << 8;

    private GamePlayController controller;

    public float curGenPos;

    // The last cross that got crossing cars; crosses are reused ahead, so the next one is always another.
    private CrossModel lastCross;

    public TrafficGenerator(GamePlayController controller)
    {
        this.controller = controller;
    }

    public void OnStart()
    {
        curGenPos = controller.playerVehicle.transform.position.z + startAhead;
        OnUpdate();
    }

    public void OnUpdate()
    {
        float playerZ = controller.playerVehicle.transform.position.z;
        if (curGenPos < playerZ + startAhead)
        {
            curGenPos = playerZ + startAhead;
        }
        while (curGenPos < playerZ + genAhead)
        {
            curGenPos += Random.Range(minGap, maxGap);
            GenLaneVehicle(Random.Range(0, RoadLines.Count), curGenPos);
        }

        GenCrossTraffic(controller.curSeg.cross, playerZ);
        GenCrossTraffic(controller.nextSeg.cross, playerZ);
    }

    void GenLaneVehicle(int lane, float z)
    {
        Vector3 center = new Vector3(RoadLines.xPosition[lane], 0.5f, z);
        if (Physics.CheckBox(center, new Vector3(1.4f, 0.5f, 8f), Quaternion.identity, trafficLayerMask))
        {
            return;
        }
        bool isHeavy = Random.Range(0, heavyOdds) == 0;
        Vehicle vehicle = controller.GenTrafficVehicle(isHeavy);
        TrafficVehicleCtrl ctrl = vehicle.gameObject.AddComponent<TrafficVehicleCtrl>();
        ctrl.Init(isHeavy, lane, z, Random.Range(minSpeed, maxSpeed));
    }

    void GenCrossTraffic(CrossModel cross, float playerZ)
    {
        if (cross == null || cross == lastCross)
        {
            return;
        }
        float crossZ = cross.transform.position.z;
        if (crossZ < playerZ || crossZ > playerZ + crossAhead)
        {
            return;
        }
        lastCross = cross;

        int count = Random.Range(1, 3);
        int firstLane = -1;
        for (int i = 0; i < count; i++)
        {
            int lane = Random.Range(0, RoadLines.Count);
            if (lane == firstLane)
            {
                continue;
            }
            firstLane = lane;
            // Lanes 3..5 drive toward +x, so they start on the -x side; lanes 0..2 the other way.
            float posX = RoadLines.state[lane] == RoadLines.State.Backward ? crossStartX : -crossStartX;
            Vector3 center = new Vector3(posX, 0.5f, crossZ - RoadLines.xPosition[lane]);
            if (Physics.CheckBox(center, new Vector3(8f, 0.5f, 1.4f), Quaternion.identity, trafficLayerMask))
            {
                continue;
            }
            Vehicle vehicle = controller.GenTrafficVehicle(false);
            TrafficVehicleCtrl ctrl = vehicle.gameObject.AddComponent<TrafficVehicleCtrl>();
            ctrl.Init_DirX(false, lane, posX, Random.Range(minSpeed, maxSpeed), cross);
        }
    }
}
