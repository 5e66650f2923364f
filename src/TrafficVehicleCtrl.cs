/*
 * Drives one AI traffic car. One of the two Init methods places it in a lane, either along the
 * main z road or across an intersection along x. Update then runs these steps in order each frame:
 * skip while turning, hold at a red light, apply a one-time speed boost when the player comes
 * near, recycle through GamePlayController when far from the player, and track time spent slowed.
 * Every aiTime seconds it also box-casts ahead, either recording a red crossing to stop at or
 * finding a vehicle to follow, stop for or overtake. Other instances read waitLightCross so they
 * never overtake a car queued at a light.
 */
using UnityEngine;

public class TrafficVehicleCtrl : MonoBehaviour {
    /// <summary>
    /// Seconds between forward scans in Update; also reused as the scan box's half-thickness along
    /// the drive direction.
    /// </summary>
    private const float aiTime = 0.05f;

    private Vehicle myVehicle;
    private Vehicle playerVehicle;
    /// <summary>
    /// Crazy overtakes as soon as something blocks it, Normal only after being slowed for
    /// lowSpeedWaitTime, Never not at all.
    /// </summary>
    enum TakeOverMode { Crazy, Normal, Never }
    private TakeOverMode aiTakeOverMode;
    private float speed;
    private float speedFactor = 1.0f;
    [HideInInspector]
    public bool isHeavy;

    /// <summary>
    /// Intersection whose red light holds this vehicle; while non-null, Update returns early until
    /// that light turns green.
    /// </summary>
    private CrossModel waitLightCross;
    private float lowSpeedTimer;
    private float lowSpeedWaitTime;
    private float aiTimer;

    /// <summary>
    /// Guards the speedFactor multiply so it happens only once.
    /// </summary>
    private bool inGameStage;

    public void Init(bool isHeavy, int r, float pos, float s) {
        this.isHeavy = isHeavy;
        this.playerVehicle = GamePlayController.instance.playerVehicle;
        this.myVehicle = GetComponent<Vehicle>();
        myVehicle.roadLine = r;
        myVehicle.ApplyNoLevel();
        myVehicle.InitAttrInGame();

        gameObject.tag = "TrafficVehicle";

        if (!isHeavy) {
            // The int overload excludes 100, so the roll is 0..99. A larger speedFactor comes with
            // a shorter wait before overtaking.
            int randomNumber = Random.Range(0, 100);
            // A roll of 0 gives Crazy, 1–2 the fastest Normal band, 3–4 the middle band and 5–99
            // the common band; Crazy leaves lowSpeedWaitTime at 0 because that mode never reads
            // it.
            if (randomNumber < 1) {
                aiTakeOverMode = TakeOverMode.Crazy;
                speedFactor = Random.Range(1.8f, 2.2f);
            }
            else if (randomNumber < 3) {
                aiTakeOverMode = TakeOverMode.Normal;
                lowSpeedWaitTime = Random.Range(0.8f, 2.0f);
                speedFactor = Random.Range(1.3f, 1.8f);
            }
            else if (randomNumber < 5) {
                aiTakeOverMode = TakeOverMode.Normal;
                speedFactor = Random.Range(1.3f, 1.5f);
                lowSpeedWaitTime = Random.Range(2.0f, 4.0f);
            }
            else {
                aiTakeOverMode = TakeOverMode.Normal;
                lowSpeedWaitTime = Random.Range(6.0f, 7.0f);
                speedFactor = Random.Range(0.7f, 1.3f);
            }
        }
        else {
            // Heavy vehicles never overtake, and their speed varies by only ±5%.
            aiTakeOverMode = TakeOverMode.Never;
            speedFactor = Random.Range(0.95f, 1.05f);
        }

        // The clamp uses the vehicle's configured minimum, and only afterwards is that minimum
        // reset to 0.
        speed = Mathf.Clamp(s, myVehicle.minSpeed, myVehicle.maxSpeed);
        myVehicle.SetDstSpeed(speed);
        myVehicle.SetInitSpeed(speed);
        myVehicle.minSpeed = 0.0f;

        this.transform.position = new Vector3(RoadLines.xPosition[r], 0.0f, pos);
        // If the lane state is neither Forward nor Backward, driveDir and rotation are left
        // unchanged.
        if (RoadLines.state[r] == RoadLines.State.Forward) {
            myVehicle.driveDir = Vector3.forward;
            this.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        }
        else if (RoadLines.state[r] == RoadLines.State.Backward) {
            myVehicle.driveDir = Vector3.back;
            this.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        }
        inGameStage = false;
    }

    /// <summary>
    /// The lane's RoadLines x offset is negated and used as a z offset from the crossing, and posX
    /// sets the start along the cross street. These vehicles never overtake, and speedFactor keeps
    /// its field value of 1.0.
    /// </summary>
    public void Init_DirX(bool isHeavy, int r, float posX, float s, CrossModel cross) {
        this.isHeavy = isHeavy;
        this.playerVehicle = GamePlayController.instance.playerVehicle;
        this.myVehicle = GetComponent<Vehicle>();
        myVehicle.roadLine = r;
        myVehicle.ApplyNoLevel();
        myVehicle.InitAttrInGame();

        gameObject.tag = "TrafficVehicle";

        speed = Mathf.Clamp(s, myVehicle.minSpeed, myVehicle.maxSpeed);
        myVehicle.SetDstSpeed(speed);
        myVehicle.SetInitSpeed(speed);
        myVehicle.minSpeed = 0.0f;

        this.transform.position = new Vector3(posX, 0.0f, -RoadLines.xPosition[r] + cross.transform.position.z);
        if (RoadLines.state[r] == RoadLines.State.Forward) {
            myVehicle.driveDir = Vector3.right;
            this.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        }
        else if (RoadLines.state[r] == RoadLines.State.Backward) {
            myVehicle.driveDir = Vector3.left;
            this.transform.eulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
        }
        aiTakeOverMode = TakeOverMode.Never;
        inGameStage = false;
    }


    void Start() {
    }

    void Update() {
        // 轉彎中的車輛不處理
        if (myVehicle.inTurning) {
            return;
        }

        // 紅燈停車
        if (waitLightCross != null) {
            // Only the light facing driveDir counts. Green restores the base speed; red skips
            // every later step this frame, the despawn check included.
            if (waitLightCross.IsGreenLight(myVehicle.driveDir)) {
                waitLightCross = null;
                myVehicle.SetDstSpeed(speed);
            }
            else {
                return;
            }
        }

        // 玩家接近則依速度係數開進遊戲路況
        if (!inGameStage && playerVehicle != null) {
            // True once the vehicle is less than 90 units ahead of the player along z; for
            // example, speed 15 with factor 2 becomes a target of 30.
            if (transform.position.z < playerVehicle.transform.position.z + 90.0f) {
                inGameStage = true;
                speed *= speedFactor;
                myVehicle.SetDstSpeed(speed);
            }
        }

        // 超出範圍則回收
        if (playerVehicle) {
            // Despawns more than 200 ahead or 60 behind the player along z. Only this component is
            // destroyed, and the game object goes to DeleteTrafficVehicle along with isHeavy.
            if (transform.position.z > playerVehicle.transform.position.z + 200.0f) {
                GamePlayController.instance.DeleteTrafficVehicle(this.gameObject, isHeavy);
                Destroy(this);
                return;
            }
            else if (transform.position.z < playerVehicle.transform.position.z - 60.0f) {
                GamePlayController.instance.DeleteTrafficVehicle(this.gameObject, isHeavy);
                Destroy(this);
                return;
            }
        }

        // 低速計時
        if (myVehicle.curSpeed < speed * 0.8f) {
            lowSpeedTimer += Time.deltaTime;
        }
        else {
            lowSpeedTimer = 0.0f;
        }

        // AI 處理前車換道
        if (aiTimer < aiTime) {
            aiTimer += Time.deltaTime;
            return;
        }
        aiTimer = 0.0f;

        // 看前方有沒有車
        Vehicle frontVehicle = null;

        // Only layers 8 and 13 are cast against; a hit whose collider name contains CrossCheck is
        // treated as a crossing, anything else as a vehicle.
        int mask = (1 << 8) | (1 << 13);
        // Braking distance is v²/(2a). For example, curSpeed 20 and brakeAccel 10 give brakeTime
        // 2, stepDistance 20.1, a near distance of 23.1 and a cast length of max(30.1, 46.2) =
        // 46.2.
        float brakeTime = myVehicle.curSpeed / myVehicle.brakeAccel;
        float stepDistance = myVehicle.curSpeed * brakeTime * 0.5f + 0.1f;
        float frontVehicleCheckDistance = stepDistance + 3.0f;
        float frontVehicleCheckDistance2 = Mathf.Max(stepDistance + 10.0f, frontVehicleCheckDistance * 2.0f);

        BoxCollider myCollider = GetComponent<BoxCollider>();
        if (Mathf.Abs(myVehicle.driveDir.z) > 0.1f) {
            // The box starts 0.1 past the front of this vehicle's collider bounds, so the cast
            // cannot begin inside its own collider.
            Vector3 checkBoxCenter = new Vector3(transform.position.x, 0.5f, myVehicle.driveDir.z > 0.0f ? myCollider.bounds.max.z + 0.1f : myCollider.bounds.min.z - 0.1f);
            Vector3 checkBoxSize = new Vector3(1.5f, 0.5f, aiTime);
            RaycastHit hit;
            Debug.DrawLine(checkBoxCenter, checkBoxCenter + frontVehicleCheckDistance * myVehicle.driveDir);

            if (Physics.BoxCast(checkBoxCenter, checkBoxSize, myVehicle.driveDir, out hit, Quaternion.identity, frontVehicleCheckDistance2, mask)) {
                if (hit.collider.name.Contains("CrossCheck")) {
                    CrossModel cross = hit.collider.transform.parent.GetComponent<CrossModel>();
                    if (cross != null && !cross.IsGreenLight(myVehicle.driveDir)) {
                        waitLightCross = cross;
                        // The stop point is pulled back by half the vehicle length, so the front
                        // ends at the crossing; returning skips every speed decision below.
                        myVehicle.SetStopPosition(hit.point.z + (myVehicle.driveDir.z > 0.0f ? -myCollider.bounds.extents.z : myCollider.bounds.extents.z));
                        return;
                    }
                }
                else {
                    Vehicle candVehicle = hit.collider.GetComponent<Vehicle>();

                    // 前車是相反車
                    if (Vector3.Dot(myVehicle.driveDir, candVehicle.driveDir) < -0.1f) {
                        if (Mathf.Abs(checkBoxCenter.z - hit.point.z) < frontVehicleCheckDistance * 2.0f) {
                            frontVehicle = hit.collider.GetComponent<Vehicle>();
                        }
                    }
                    // 前車是同向車
                    else {
                        if (Mathf.Abs(checkBoxCenter.z - hit.point.z) < frontVehicleCheckDistance) {
                            frontVehicle = hit.collider.GetComponent<Vehicle>();
                        }
                    }
                }
            }
            else {
                waitLightCross = null;
            }
        }
        else {
            // The same scan turned for x-driving vehicles; here every hit vehicle uses the near
            // distance, whatever its direction.
            Vector3 checkBoxCenter = new Vector3(myVehicle.driveDir.x > 0.0f ? myCollider.bounds.max.x + 0.1f : myCollider.bounds.min.x - 0.1f, 0.5f, transform.position.z);
            Vector3 checkBoxSize = new Vector3(aiTime, 0.5f, 1.5f);
            RaycastHit hit;
            Debug.DrawLine(checkBoxCenter, checkBoxCenter + frontVehicleCheckDistance * myVehicle.driveDir);
            if (Physics.BoxCast(checkBoxCenter, checkBoxSize, myVehicle.driveDir, out hit, Quaternion.identity, frontVehicleCheckDistance2, mask)) {
                if (hit.collider.name.Contains("CrossCheck")) {
                    CrossModel cross = hit.collider.transform.parent.GetComponent<CrossModel>();
                    if (cross != null && !cross.IsGreenLight(myVehicle.driveDir)) {
                        waitLightCross = cross;
                        myVehicle.SetStopPosition(hit.point.x + (myVehicle.driveDir.x > 0.0f ? -myCollider.bounds.extents.x : myCollider.bounds.extents.x));
                        return;
                    }
                }
                else {
                    if (Mathf.Abs(checkBoxCenter.x - hit.point.x) < frontVehicleCheckDistance) {
                        frontVehicle = hit.collider.GetComponent<Vehicle>();
                    }
                }
            }
            else {
                waitLightCross = null;
            }
        }

        if (frontVehicle != null) {
            // 換道
            bool isTakeOverOk = false;
            bool isTakeOverCond = false;

            TrafficVehicleCtrl fvc = frontVehicle.GetComponent<TrafficVehicleCtrl>();
            // A front traffic car queued at a red light is never overtaken.
            if (fvc != null && fvc.waitLightCross != null) {

            }
            else {
                if (aiTakeOverMode == TakeOverMode.Crazy) {
                    isTakeOverCond = true;
                }
                else if (aiTakeOverMode == TakeOverMode.Normal && lowSpeedTimer > lowSpeedWaitTime) {
                    isTakeOverCond = true;
                }
                // Overtaking is dropped unless the front vehicle points roughly the same way (dot
                // of 0.1 or more).
                if (isTakeOverCond && Vector3.Dot(myVehicle.driveDir, frontVehicle.driveDir) < 0.1f) {
                    isTakeOverCond = false;
                }
            }
            if (isTakeOverCond) {
                // Traffic heading +z tries the lane index minus one first; x-driving vehicles
                // never get here, because Init_DirX sets Never.
                int offsetRoad0 = myVehicle.driveDir.z > 0.0f ? -1 : 1;
                int offsetRoad1 = -offsetRoad0;

                int[] offsetRoads = { offsetRoad0, offsetRoad1 };
                // 順序：右側優先
                for (int i = 0; i < 2; i++) {
                    int candRoadLine = offsetRoads[i] + myVehicle.roadLine;
                    // 在車道範圍且同向道
                    if (candRoadLine >= 0 && candRoadLine <= 5 && RoadLines.state[candRoadLine] == RoadLines.state[myVehicle.roadLine]) {
                        Vector3 checkBoxCenter1 = new Vector3(RoadLines.xPosition[candRoadLine], 0.5f, transform.position.z);
                        // Tests the target lane at the same z for anything on layer 8, over this
                        // vehicle's half-length plus 6 units each way, ignoring triggers.
                        Vector3 checkBoxSize1 = new Vector3(1.4f, 0.5f, myCollider.bounds.extents.z + 6.0f);
                        if (!Physics.CheckBox(checkBoxCenter1, checkBoxSize1, Quaternion.identity, 1 << 8, QueryTriggerInteraction.Ignore)) {
                            // 換道成功
                            myVehicle.Turn(candRoadLine);
                            isTakeOverOk = true;
                            // After a lane change the target becomes maxSpeed until a later scan
                            // sets it again.
                            myVehicle.SetDstSpeed(myVehicle.maxSpeed);
                            break;
                        }
                    }
                }
            }
            if (!isTakeOverOk) {
                // 相反方向的車
                if (Vector3.Dot(myVehicle.driveDir, frontVehicle.driveDir) < 0.0f) {
                    myVehicle.SetDstSpeed(0.0f);
                }
                // 同向車
                else {
                    // Never speeds up past its own base speed to match a faster leader.
                    myVehicle.SetDstSpeed(Mathf.Min(frontVehicle.curSpeed, speed));
                }
            }
        }
        else {
            // With no blocker, the base speed returns, including any speedFactor already applied.
            myVehicle.SetDstSpeed(speed);
        }
    }
}
