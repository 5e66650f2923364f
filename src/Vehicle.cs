using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// Needs a Rigidbody and a BoxCollider on the same object, since Awake and most methods fetch them
/// with GetComponent.
/// </summary>
public class Vehicle : MonoBehaviour {
	/// <summary>
	/// Inspector values in km/h units. ApplyLevelUp or ApplyNoLevel copies them into the working
	/// fields below, which InitAttrInGame then scales.
	/// </summary>
	public float baseMaxSpeed;
	public float baseTurboSpeed;
	public float baseTurnSpeedScale;
	/// <summary>
	/// Each x is a threshold on curSpeed / maxSpeed and each y is the acceleration used below it;
	/// _GetAccel takes the first entry whose x exceeds the ratio.
	/// </summary>
	public Vector2[] baseShiftAccel;
	public float baseBrakeAccel;
	public float baseGasoline;
	public SkillName skill;

	[HideInInspector] public float maxSpeed;
	[HideInInspector] public float turboSpeed;
	[HideInInspector] public float turnSpeedScale;
	[HideInInspector] public Vector2[] shiftAccel;
	[HideInInspector] public float brakeAccel;
	[HideInInspector] public float maxGasoline;
	[HideInInspector] public int skillLevel;

	/// <summary>
	/// InitAttrInGame divides these by 3.6 in place, and neither ApplyLevelUp nor ApplyNoLevel
	/// resets them.
	/// </summary>
	[HideInInspector] public float resistance = 1;
	[HideInInspector] public float minSpeed = 5;

	/// <summary>
	/// Code treats this as driving along z when |z| &gt; 0.1, and along x otherwise.
	/// </summary>
	[HideInInspector] public Vector3 driveDir;
	/// <summary>
	/// Index into RoadLines.xPosition; turning keeps it within 0 to 5.
	/// </summary>
	[HideInInspector] public int roadLine;
	/// <summary>
	/// Either -1 or +1 while inTurning is set; added to roadLine when the lane change finishes.
	/// </summary>
	[HideInInspector] public int dstRoadLineDir;
	[HideInInspector] public bool inTurning;
	/// <summary>
	/// Fraction of the lateral move between the source and destination lines, recomputed each
	/// Update and 0 when not turning.
	/// </summary>
	[HideInInspector] public float turnProcess;
	/// <summary>
	/// Scaled front and back extents of the BoxCollider along local z, taken in Awake and used to
	/// place explosion origins.
	/// </summary>
	[HideInInspector] public float bodyLocalMinZ;
	[HideInInspector] public float bodyLocalMaxZ;
	
	/// <summary>
	/// A child tagged with "SteerWheel" also contains "Wheel", so it lands in both lists.
	/// </summary>
	protected List<Transform> wheels = new List<Transform>();
	protected List<Transform> steerWheels = new List<Transform>();
	protected List<MotionTrail> tieSeals = new List<MotionTrail>();
	
	/// <summary>
	/// In m/s once InitAttrInGame has run. Update re-reads it from the rigidbody velocity each
	/// frame, so physics pushes carry over, then changes it and writes it back.
	/// </summary>
	private float rdSpeed;
	// auto mode fields
	private float destAutoSpeed;
	// stopPos mode fields
	private float stopPosition;
	private float stopBrake;
	
	public float curSpeed {
		get {return rdSpeed;}
	}

	private bool _inputLock;
	public bool inputLock 
	{
		get {return _inputLock;}
		// Setting it either way resets accelMode to Accel, which also ends any Auto or StopPos
		// run.
		set {_inputLock = value; accelMode = AccelMode.Accel;}		
	}

	private float brakeLightTimer = 0;
	/// <summary>
	/// Stays 5 until ApplyLevelUp or ApplyNoLevel overwrites it.
	/// </summary>
	[HideInInspector] private float turboDuration = 5.0F;
	[HideInInspector] public float turboTimer;
	[HideInInspector] public AccelMode accelMode;
	[HideInInspector] public bool collided = false;
	[HideInInspector] public bool appearedSuddenly = false;
	/// <summary>
	/// Set to 1 on collision exit and counted down to 0 in Update.
	/// </summary>
	[HideInInspector] public float invincibleCollTimer = 0.0f;
	public bool turboEnable = true;
	
	public bool invincible { get; private set; }
	public bool knockAway { get; private set; }
	public bool beenKnockAway { get; private set; }
	public bool jump { get; private set; }
	private float orignMass;

	[HideInInspector] public VisibleDetect visible;

	public float curSpeedInKm {
	// Converts m/s to km/h: 10 m/s gives 10 / 1000 · 3600 = 36.
	get {return curSpeed / 1000 * 3600;}
	}
	/// <summary>
	/// Turning on stores the mass and sets it to 5000, and freezes rotation and height so impacts
	/// barely move this vehicle; turning off restores the stored mass and Awake's constraints. A
	/// call that does not change invincible only updates knockAway.
	/// </summary>
	public void SetInvincible(bool i, bool away = false){
		knockAway = away;
		if(invincible != i)
		{
			invincible = i;
			if(i)
			{
				orignMass = GetComponent<Rigidbody>().mass;
				GetComponent<Rigidbody>().mass = 5000;
				GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
			} else {
				knockAway = false;
				GetComponent<Rigidbody>().mass = orignMass;
				GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			}
		}
	}

	/// <summary>
	/// Unlike SetInvincible, this keeps the mass and leaves Y unfrozen so the vehicle can leave the
	/// ground; jump and knockAway route its hits through the jump branch of OnCollisionEnter.
	/// </summary>
	public void SetInvincibleJump(bool i)
	{
		if(invincible != i)
		{
			invincible = i;
			if(i)
			{
				jump = true;
				knockAway = true;
				orignMass = GetComponent<Rigidbody>().mass;
				GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
			} else {
				jump = false;
				knockAway = false;
				GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			}
		}
	}

	/// <summary>
	/// The enabled box collider, else the first. The tank car swaps between two while its skill
	/// runs, and a disabled collider's bounds are empty.
	/// </summary>
	public BoxCollider GetActiveBox(){
		foreach(var box in GetComponents<BoxCollider>()) {
			if(box.enabled) {
				return box;
			}
		}
		return GetComponent<BoxCollider>();
	}
	/// <summary>
	/// Auto and StopPos are entered only through SetDstSpeed and SetStopPosition, because SetAccel
	/// rejects them.
	/// </summary>
	public enum AccelMode : int {
		Accel = 0,
		Brake = 1,
		Slide = 2,
		BrakeLight = 3,
		Turbo = 4,
		Auto = 5,
		StopPos = 6,
		}
	public void Turn(int dstLine){
		if(inTurning)
			return;
		if(Mathf.Abs(dstLine - roadLine) != 1)
			return;
		if(dstLine < 0 || dstLine > 5)
			return;
		dstRoadLineDir = dstLine - roadLine;
		inTurning = true;
	}
	public void TurnLeft(){
		if(inputLock)
			return;
		if(inTurning)
			return;
		if(roadLine > 0) {
			dstRoadLineDir = -1;
			inTurning = true;
			SoundController.instance.PlayTurn();
		}
	}
	public void TurnRight(){
		if(inputLock)
			return;
		if(inTurning)
			return;
		if(roadLine < 5) {
			dstRoadLineDir = 1;
			inTurning = true;
			SoundController.instance.PlayTurn();
		}
	}
	/// <summary>
	/// Update then accelerates with the shift table while more than 0.1 below destAutoSpeed, brakes
	/// at brakeAccel while more than 0.1 above it, and snaps to it in between.
	/// </summary>
	public void SetDstSpeed (float dstSpeed) {
		destAutoSpeed = dstSpeed;
		accelMode = AccelMode.Auto;
	}
	/// <summary>
	/// Chooses a constant deceleration from v² = 2·a·d along the drive axis: at 20 m/s with 50 m to
	/// go, stopBrake is 0.5·400/50 = 4 m/s².
	/// </summary>
	public void SetStopPosition (float dstStopPosition) {
		stopPosition = dstStopPosition;
		accelMode = AccelMode.StopPos;
		if(Mathf.Abs(driveDir.z) > 0.1f) {
			float delta = stopPosition - transform.position.z;
			stopBrake = Mathf.Abs(0.5f * rdSpeed * rdSpeed / delta);
		} else {
			float delta = stopPosition - transform.position.x;
			stopBrake = Mathf.Abs(0.5f * rdSpeed * rdSpeed / delta);
		}
		// When brakeAccel is lower, the vehicle needs more distance than delta to stop.
		stopBrake = Mathf.Min(stopBrake, brakeAccel);
	}
	/// <summary>
	/// Keeps the direction of the current velocity. With zero velocity the normalized vector is
	/// zero, so only rdSpeed changes and Update re-reads it from the velocity on its next run.
	/// </summary>
	public void SetCurSpeed (float speed){
		rdSpeed = speed;
		GetComponent<Rigidbody>().velocity = rdSpeed * GetComponent<Rigidbody>().velocity.normalized;
	}
	/// <summary>
	/// Uses driveDir rather than the current velocity, so it works from rest if driveDir is already
	/// set.
	/// </summary>
	public void SetInitSpeed (float speed){
		rdSpeed = speed;
		GetComponent<Rigidbody>().velocity = driveDir * speed;
	}
	/// <summary>
	/// While Turbo runs, only Brake or BrakeLight can end it; any other request, including another
	/// Turbo, is ignored. BrakeLight arms a 1 s timer that Update counts down.
	/// </summary>
	public void SetAccel (AccelMode mode) {
		if(inputLock)
			return;
		if(mode == AccelMode.Auto || mode == AccelMode.StopPos)
			return;
		if(accelMode == AccelMode.Turbo) {
			if(mode == AccelMode.Brake || mode == AccelMode.BrakeLight) {
				SoundController.instance.StopSprint();
			} else {
				return;
			}
		}
		if(mode == AccelMode.BrakeLight) {
			SoundController.instance.PlayBrakeLight();
			brakeLightTimer = 1;
		} else {
			brakeLightTimer = 0;
		}
		if(mode == AccelMode.Turbo) {
			if(curSpeed > maxSpeed + 0.01f){
				// Entering turbo while already above maxSpeed skips the share of the ramp (the
				// first half of the duration) already used. With max 30, turbo 40, current 35 and
				// a duration of 5 s, the timer is (1 - 0.5·0.5)·5 = 3.75 s, and the ramp goes on
				// from 35.
				turboTimer = (1 - 0.5f * ((curSpeed - maxSpeed)/(turboSpeed-maxSpeed))) * turboDuration;
			} else {
				turboTimer = turboDuration;
			}
			SoundController.instance.PlaySprint();
		} else {
			turboTimer = 0;
		}
		accelMode = mode;
	}
	
	/// <summary>
	/// Adds per-level bonuses from VehicleInfo to the base values, still in km/h units. With Sprint
	/// level 2 the duration is 3 + 2·0.4 = 3.8 s and turboSpeed rises by 12. Ignition levels add
	/// most to the low gears: 2.5, 2 and 1.5 per level for entries 0 to 2, then 1 for the rest.
	/// </summary>
	public void ApplyLevelUp(int myIdx){
		turboDuration = 3+VehicleInfo.instance.GetLevel(myIdx, (int)VehicleInfo.DriveAttrib.Sprint) * 0.4f;
		maxSpeed = baseMaxSpeed;
		turboSpeed = baseTurboSpeed + VehicleInfo.instance.GetLevel(myIdx, (int)VehicleInfo.DriveAttrib.Sprint) * 6f;
		turnSpeedScale = baseTurnSpeedScale + VehicleInfo.instance.GetLevel(myIdx, (int)VehicleInfo.DriveAttrib.Turn) * 0.03f;
		brakeAccel = baseBrakeAccel + VehicleInfo.instance.GetLevel(myIdx, (int)VehicleInfo.DriveAttrib.Brake) * 15;
		maxGasoline = baseGasoline + VehicleInfo.instance.GetLevel(myIdx,(int)VehicleInfo.DriveAttrib.Gasoline) * 2;
		skillLevel = VehicleInfo.instance.GetLevel(myIdx, (int)VehicleInfo.DriveAttrib.Skill);
		// A new array, so the Inspector's baseShiftAccel is never changed.
		shiftAccel = new Vector2[baseShiftAccel.Length];
		int rVal = VehicleInfo.instance.GetLevel(myIdx, (int)VehicleInfo.DriveAttrib.Ignition);
		for(int i=0; i<shiftAccel.Length; ++i){
			shiftAccel[i].x = baseShiftAccel[i].x ;
			if( i == 0) {
				shiftAccel[i].y = baseShiftAccel[i].y + rVal * 2.5f;
			} else if(i == 1) {
				shiftAccel[i].y = baseShiftAccel[i].y + rVal * 2f;
			} else if (i == 2) {
				shiftAccel[i].y = baseShiftAccel[i].y + rVal * 1.5f;
			} else {
				shiftAccel[i].y = baseShiftAccel[i].y + rVal;
			}
		}
	}
	
	/// <summary>
	/// Gives the same result as ApplyLevelUp with every level at 0.
	/// </summary>
	public void ApplyNoLevel(){
		turboDuration = 3;
		maxSpeed = baseMaxSpeed;
		turboSpeed = baseTurboSpeed;
		turnSpeedScale = baseTurnSpeedScale;
		brakeAccel = baseBrakeAccel;
		maxGasoline = baseGasoline;
		skillLevel = 0;
		
		shiftAccel = new Vector2[baseShiftAccel.Length];
		for(int i=0; i<shiftAccel.Length; ++i){
			shiftAccel[i].x = baseShiftAccel[i].x ;
			shiftAccel[i].y = baseShiftAccel[i].y; 
		}
	}
	/// <summary>
	/// Multiplying by 0.277778, about 1/3.6, turns km/h into m/s and km/h per second into m/s²:
	/// maxSpeed 180 becomes 50. Capping turnSpeedScale at 1 limits the lane-change heading to
	/// atan(1) = 45°.
	/// </summary>
	public void InitAttrInGame(){
		maxSpeed = maxSpeed * 0.277778f;
		minSpeed = minSpeed * 0.277778f;
		turboSpeed = turboSpeed * 0.277778f;
		SetCurSpeed(minSpeed);
		brakeAccel = brakeAccel * 0.277778f;
		resistance = resistance * 0.277778f;
		for(int i = 0; i < shiftAccel.Length; ++i){
			shiftAccel[i].y = shiftAccel[i].y * 0.277778f;
		}
		turnSpeedScale = Mathf.Min(1, turnSpeedScale);
	}

	/// <summary>
	/// Throws the vehicle aside with an explosion force of 10000·mass and radius 3, from an origin
	/// offset by ±1 in x and -1 in z. Freezing Y keeps it on the road plane, and the drag sets how
	/// soon it stops. A heavy traffic vehicle uses its body centre and higher drag.
	/// </summary>
	public void HitExplode(){
		Rigidbody shell = GetComponent<Rigidbody>();
		bool heavyTraffic = false;
		if(GetComponent<TrafficVehicleCtrl>())
			heavyTraffic = GetComponent<TrafficVehicleCtrl>().isHeavy;
		if(heavyTraffic)
		{
			float carCenter = transform.position.z + (bodyLocalMinZ + bodyLocalMaxZ)/2;
			shell.constraints |= RigidbodyConstraints.FreezePositionY;
			shell.AddExplosionForce(
				10000 * shell.mass,
				new Vector3(transform.position.x, 0.5f, carCenter)
				+ new Vector3(Random.Range(0,2) == 0 ? 1 : -1, 0, -1),3,0);	
			GetComponent<Rigidbody>().drag = 24;
		}
		else
		{
			float carCenter = 0;
			// The origin sits half a unit in from a body end chosen by the drive direction; for
			// sideways driving it is the transform's z.
			if(driveDir.z > 0.1f) {
				carCenter = transform.position.z + bodyLocalMinZ + 0.5f;
			} else if (driveDir.z < -0.1f) {
				carCenter = transform.position.z - bodyLocalMaxZ + 0.5f;
			} else {
				carCenter = transform.position.z;
			}
			shell.constraints |= RigidbodyConstraints.FreezePositionY;
			shell.AddExplosionForce(
				10000 * shell.mass,
				new Vector3(transform.position.x, 0.5f, carCenter)
				+ new Vector3(Random.Range(0,2) == 0 ? 1 : -1, 0, -1),3,0);
			GetComponent<Rigidbody>().drag = 10;
		}
		// collided makes Update skip driving and only wait for the body to go off screen.
		beenKnockAway = true;
		collided = true;
		rdSpeed = 0;
		accelMode = AccelMode.Brake;
	}

	/// <summary>
	/// Same as HitExplode's heavy branch, but with radius 2 and drag 18, whatever the vehicle type.
	/// </summary>
	public void KnockWay()
	{

		Rigidbody shell = GetComponent<Rigidbody>();
		float carCenter = transform.position.z + (bodyLocalMinZ + bodyLocalMaxZ)/2;
		shell.constraints |= RigidbodyConstraints.FreezePositionY;
		shell.AddExplosionForce(
			10000 * shell.mass,
			new Vector3(transform.position.x, 0.5f, carCenter)
			+ new Vector3(Random.Range(0,2) == 0 ? 1 : -1, 0, -1),2,0);
		beenKnockAway = true;
		collided = true;
		GetComponent<Rigidbody>().drag = 18;
		rdSpeed = 0;
		accelMode = AccelMode.Brake;
	}
	/// <summary>
	/// The extents come from the first BoxCollider, not GetActiveBox. Starting in Slide lets the
	/// vehicle coast until a mode is set.
	/// </summary>
	void Awake () {
		for(int i=0; i<transform.childCount; ++i){
			if(transform.GetChild(i).tag.Contains("Wheel")){
				wheels.Add(transform.GetChild(i));
			}
			if(transform.GetChild(i).tag.Contains("SteerWheel")){
				steerWheels.Add(transform.GetChild(i));
			}
			if(transform.GetChild(i).tag == "Body"){
				visible = transform.GetChild(i).gameObject.AddComponent<VisibleDetect>();
			}
		}
		
		inTurning = false;
		accelMode = AccelMode.Slide;
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		bodyLocalMinZ = (GetComponent<BoxCollider>().center.z - GetComponent<BoxCollider>().size.z/2) * transform.localScale.z;
		bodyLocalMaxZ = (GetComponent<BoxCollider>().center.z + GetComponent<BoxCollider>().size.z/2) * transform.localScale.z;
	}

	void OnEnable () {
	}

	/// <summary>
	/// The order is collision check, speed read, mode update, lane steering with the velocity
	/// write, then wheel spin.
	/// </summary>
	protected void Update () {
		if(collided) {
			if(visible && !visible.visible) {//screen invisible
				Destroy(gameObject);
			}
			return;
		}
		
		invincibleCollTimer -= Time.deltaTime; 
		if(invincibleCollTimer < 0)
			invincibleCollTimer = 0;
		
		Rigidbody shell = GetComponent<Rigidbody>();
		if(Mathf.Abs(driveDir.z) > 0.1f)
			rdSpeed = Mathf.Abs(shell.velocity.z);
		else
			rdSpeed = Mathf.Abs(shell.velocity.x);

		if(accelMode == AccelMode.Auto ) {
			if(rdSpeed < destAutoSpeed-0.1f) {
				// The branch is chosen again each frame, so speed exceeds destAutoSpeed by at most
				// one frame's step before braking or snapping takes over.
				rdSpeed = Mathf.MoveTowards(rdSpeed, maxSpeed, _GetAccel() * Time.deltaTime);
				//release tie seals
				if(tieSeals.Count > 0) {
					foreach(var trail in tieSeals) {
						trail.Release();
					}
					tieSeals.Clear();
				}
			} else if(rdSpeed > destAutoSpeed+0.1f){
				//create tie seals
				if(tieSeals.Count == 0) {
					// Trails appear only when the excess over the target exceeds 30 m/s.
					if((rdSpeed - destAutoSpeed) > 30) {
						foreach(var p in wheels) {
							tieSeals.Add(EffectManager.instance.CreateTieSeal(p));
						}
					}
				}
				rdSpeed = Mathf.MoveTowards(rdSpeed, minSpeed, brakeAccel * Time.deltaTime);
			} else {
				rdSpeed = destAutoSpeed;
				if(tieSeals.Count > 0) {
					foreach(var trail in tieSeals) {
						trail.Release();
					}
					tieSeals.Clear();
				}
			}
		} else if(accelMode == AccelMode.StopPos ){
			rdSpeed = Mathf.MoveTowards(rdSpeed, 0, stopBrake * Time.deltaTime);
			//create tie seals
			if(tieSeals.Count == 0) {
				// Trails appear when the planned deceleration is over a quarter of full braking,
				// and are released below 50 km/h (about 13.9 m/s).
				if((stopBrake / brakeAccel) > 0.25f) {
					foreach(var p in wheels) {
						tieSeals.Add(EffectManager.instance.CreateTieSeal(p));
					}
				}
			}
			//release tie seals
			if(tieSeals.Count > 0 && rdSpeed < 50/3.6f) {
				foreach(var trail in tieSeals) {
					trail.Release();
				}
				tieSeals.Clear();
			}
		} else {
			// A locked vehicle keeps its speed, but the velocity is still rewritten below.
			if(!inputLock) {
				if(accelMode == AccelMode.Accel) {
					if(rdSpeed < maxSpeed) {
						rdSpeed = Mathf.MoveTowards(rdSpeed, maxSpeed, _GetAccel() * Time.deltaTime);
					}
					SoundController.instance.PlayEngine(rdSpeed / maxSpeed);
				} else if(accelMode == AccelMode.Brake) {
					if(rdSpeed > minSpeed) {
						rdSpeed = Mathf.MoveTowards(rdSpeed, minSpeed, brakeAccel * Time.deltaTime);
					}
					//create tie seals
					if(tieSeals.Count == 0) {
						// Braking from above 40 km/h (about 11.1 m/s) starts trails and the brake
						// sound.
						if(rdSpeed > (40/3.6f)) {
							foreach(var p in wheels) {
								tieSeals.Add(EffectManager.instance.CreateTieSeal(p));
							}
							SoundController.instance.PlayBrake();
						}
					}
				} else if(accelMode == AccelMode.BrakeLight) {
					if(brakeLightTimer > 0) {
						brakeLightTimer -= Time.deltaTime;
						if(rdSpeed > minSpeed) {
							// Decelerates at 10% of the current speed per second, about 3 m/s² at
							// 30 m/s, for the 1 s set by SetAccel.
							rdSpeed = Mathf.MoveTowards(rdSpeed, minSpeed, rdSpeed * 0.1f * Time.deltaTime);
						}
					} else {
						accelMode = AccelMode.Slide;
						brakeLightTimer = 0;
					}
				} else if(accelMode == AccelMode.Turbo) {
					if(turboTimer > 0) {
						turboTimer -= Time.deltaTime;
						// Lerp clamps its factor, so speed climbs linearly from maxSpeed to
						// turboSpeed over the first half of turboDuration and holds for the second
						// half: with 5 s, 1.25 s in is halfway.
						rdSpeed = Mathf.Lerp(maxSpeed, turboSpeed,
							   	((turboDuration - turboTimer)/(turboDuration*0.5f)));
					} else {
						turboTimer = 0;
						accelMode = AccelMode.Slide;
						SoundController.instance.StopSprint();
					}
				} else if(accelMode == AccelMode.Slide) {
					if(rdSpeed > minSpeed) {
						// Coasting loses resistance per second, 0.28 m/s² after the default 1 is
						// converted.
						rdSpeed = Mathf.MoveTowards(curSpeed, minSpeed, resistance * Time.deltaTime);
					}
				}
				
				// Runs after every mode, including Turbo, and decays excess speed at ten times
				// resistance.
				if(rdSpeed > maxSpeed) {
					rdSpeed = Mathf.MoveTowards(curSpeed, minSpeed, 10*resistance * Time.deltaTime);
				}
			}
			
			// Trails are released below 20 km/h or on leaving Brake, which also clears trails left
			// by Auto or StopPos.
			if(tieSeals.Count > 0) {
				if(rdSpeed < (20/3.6f) || accelMode != AccelMode.Brake) {
					foreach(var trail in tieSeals) {
						trail.Release();
					}
					tieSeals.Clear();
					SoundController.instance.StopBrake();
				}
			}
			
			// Stops the sprint sound in any mode other than Turbo.
			if(SoundController.instance.sprintAudioSource.isPlaying && 
			        accelMode != AccelMode.Turbo) {
				SoundController.instance.sprintAudioSource.Stop();
			}
		}

		////////////////////////////////////////////////////
		//rotate to dstRoadLine 
		turnProcess = 0;
		// Lane changes are only animated when driving along z; otherwise the velocity just follows
		// driveDir.
		if(inTurning && Mathf.Abs(driveDir.z) > 0.1f) {
			float src = RoadLines.xPosition[roadLine];
			float dst = RoadLines.xPosition[roadLine+dstRoadLineDir];
			float cur = transform.position.x;
			// With src -2, dst 2 and x at 0, turnProcess is 0.5.
			turnProcess = (cur - src)/(dst-src);

			float angle ;
			// atan(turnSpeedScale) is the heading of moveDir below: 0.5 gives 26.6°. The body yaw
			// climbs to it by mid-turn and returns to 0 at the end.
			float maxAngle = Mathf.Atan(turnSpeedScale) * Mathf.Rad2Deg;
			if(dstRoadLineDir > 0) {
				if(turnProcess > 0.5f) {
					angle = Mathf.Lerp(maxAngle, 0, (turnProcess-0.5f)/0.5f);
				} else {
					angle = Mathf.Lerp(0, maxAngle, turnProcess/0.5f);
				}
				if(driveDir.z > 0) {
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, angle, transform.eulerAngles.z);
				} else {
					// When driving along -z, the yaw is mirrored around 180°.
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, 180-angle, transform.eulerAngles.z);
				}

				float steerAngle;
				// The front wheels steer into the turn over the first quarter, swing to the
				// opposite lock through the middle half, then straighten over the last quarter.
				if(turnProcess < 0.25f) {
					steerAngle = Mathf.Lerp(0, 45, turnProcess / 0.25f);
				} else if (turnProcess < 0.75f) {
					steerAngle = Mathf.Lerp(45,-45, (turnProcess-0.25f)/0.5f);
				} else {
					steerAngle = Mathf.Lerp(-45,0, (turnProcess-0.75f)/0.25f);
				}
				if(driveDir.z < 0)
					steerAngle *= -1;
				foreach(Transform t in steerWheels ){
					t.transform.localEulerAngles = new Vector3(t.transform.localEulerAngles.x, steerAngle, t.transform.localEulerAngles.z);
				}
			} else {
				if(turnProcess > 0.5f) {
					angle = Mathf.Lerp(-maxAngle, 0, (turnProcess-0.5f)/0.5f);
				} else {
					angle = Mathf.Lerp(0, -maxAngle, turnProcess/0.5f);
				}
				if(driveDir.z > 0) {
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, angle, transform.eulerAngles.z);
				} else {
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, 180-angle, transform.eulerAngles.z);
				}
				
				float steerAngle;
				if(turnProcess < 0.25f) {
					steerAngle = Mathf.Lerp(0,-45, turnProcess / 0.25f);
				} else if (turnProcess < 0.75f) {
					steerAngle = Mathf.Lerp(-45,45, (turnProcess-0.25f)/0.5f);
				} else {
					steerAngle = Mathf.Lerp(45,0, (turnProcess-0.75f)/0.25f);
				}
				if(driveDir.z < 0)
					steerAngle *= -1;
				foreach(Transform t in steerWheels ){
					t.transform.localEulerAngles = new Vector3(t.transform.localEulerAngles.x, steerAngle, t.transform.localEulerAngles.z);
				}
			}


			// moveDir is not normalized: the forward part stays rdSpeed and the lateral part adds
			// rdSpeed·turnSpeedScale.
			Vector3 turnDir = new Vector3((dst > src) ? 1 : -1, 0, 0);
			Vector3 moveDir = turnDir * turnSpeedScale + driveDir;
			//finished
			if(turnProcess > 0.99f) {
				inTurning = false;
				roadLine += dstRoadLineDir;
				transform.position = new Vector3(dst, 0 , transform.position.z);
				// The vertical velocity is kept so gravity and jumps still act.
				float gravity = shell.velocity.y ;
				shell.velocity = driveDir * rdSpeed + new Vector3(0, gravity, 0);
			} else {
				float gravity = shell.velocity.y ;
				shell.velocity = moveDir * rdSpeed + new Vector3(0, gravity, 0);
			}
		} else {
			float gravity = shell.velocity.y ;
			shell.velocity = driveDir * rdSpeed + new Vector3(0, gravity, 0);
		}
		////////////////////////////////////////////////////

		if(visible){
			// Treats the wheel radius as 0.5, so 10 m/s gives 20 rad/s, about 1146° per second.
			// Wheels spin only when a Body child was found.
			float rotateAngle = Mathf.Rad2Deg * rdSpeed / 0.5f;
			foreach(Transform t in wheels){
				t.Rotate(rotateAngle * Time.deltaTime, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// Ongoing contact while not invincible ends driving, in case OnCollisionEnter was skipped or
	/// came first.
	/// </summary>
	void OnCollisionStay(Collision col) {
		if(invincible || collided)
			return;
		
		rdSpeed = 0;
		collided = true;
		accelMode = AccelMode.Brake;
		GetComponent<Rigidbody>().drag = 18;
	}

	/// <summary>
	/// An invincible vehicle with knockAway pushes other vehicles aside, and beenKnockAway keeps
	/// each from being pushed twice. In jump mode, a heavy traffic vehicle clears invincible
	/// directly, so the hit is then handled as a normal collision below.
	/// </summary>
	void OnCollisionEnter(Collision col) {
		if(invincible && knockAway) {
			Vehicle other = col.gameObject.GetComponent<Vehicle>();
			TrafficVehicleCtrl traffic = col.gameObject.GetComponent<TrafficVehicleCtrl>();
			if(jump)
			{
				if(traffic != null && traffic.isHeavy)
				{
					invincible = false;
				}
				else if(other != null && !other.beenKnockAway)
				{
					Rigidbody shell = col.rigidbody;
					float carCenter = col.collider.transform.position.z + (other.bodyLocalMinZ + other.bodyLocalMaxZ)/2;
					shell.constraints |= RigidbodyConstraints.FreezePositionY;
					// Force 7000·mass, radius 2, from 0.5 behind the other body's centre and
					// offset ±1 in x.
					col.rigidbody.AddExplosionForce(
						7000 * shell.mass,
						new Vector3(col.collider.transform.position.x, 0.5f, carCenter - 0.5f)
						+ new Vector3(Random.Range(0,2) == 0 ? 1 : -1, 0, -1),2,0);
					other.beenKnockAway = true;
				}
			}
			else if(other != null && !other.beenKnockAway)
			{
				Rigidbody shell = col.rigidbody;
				float carCenter = col.collider.transform.position.z + (other.bodyLocalMinZ + other.bodyLocalMaxZ)/2;
				shell.constraints |= RigidbodyConstraints.FreezePositionY;
				col.rigidbody.AddExplosionForce(
					7000 * shell.mass,
					new Vector3(col.collider.transform.position.x, 0.5f, carCenter - 0.5f)
					+ new Vector3(Random.Range(0,2) == 0 ? 1 : -1, 0, -1),2,0);
				other.beenKnockAway = true;
			}
		}
		if(invincible)
			return;
		if(collided)
			return;
		// Hit by a vehicle flagged appearedSuddenly: it drops all constraints, falls under gravity
		// and sets the global Physics.gravity, which affects every rigidbody in the scene.
		if(col.gameObject.GetComponent<Vehicle>() && col.gameObject.GetComponent<Vehicle>().appearedSuddenly) {
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			GetComponent<Rigidbody>().mass = 10000;
			GetComponent<Rigidbody>().useGravity = true;
			GetComponent<Rigidbody>().drag = 1;
			Physics.gravity = new Vector3(0f, -30f,0f);//set gravity 
		} else {
			GetComponent<Rigidbody>().drag = 8;
		}
		
		rdSpeed = 0;
		collided = true;
		accelMode = AccelMode.Brake;
	}
	
	void OnCollisionExit(Collision incomingCollision) {
		// Restarts the 1 s timer that Update counts down.
		invincibleCollTimer = 1.0f;
	}
	
	/// <summary>
	/// Reads curSpeed before this frame's step. With x thresholds 0.3, 0.6 and 1.0, maxSpeed 50 and
	/// speed 20, the ratio is 0.4 and the second entry's y is used; a ratio at or above every x
	/// uses the last entry.
	/// </summary>
	private float _GetAccel(){
		float curRatio = curSpeed / maxSpeed;
		for(int i=0; i<shiftAccel.Length; ++i){
			if(curRatio < shiftAccel[i].x)
				return shiftAccel[i].y;
		}
		return shiftAccel[shiftAccel.Length-1].y;
	}
}
