/*
 * Drives the player's car during a run. Init wires the Vehicle component, applies the stored
 * upgrades, fills the gas and creates the skill. Update then burns one unit of gas per second,
 * turns UITouch state into steering and braking, scores overtakes and toggles speed particles with
 * turbo. The run ends through the static gameEnded event, either when gas drops below zero or on a
 * crash with a collider tagged as a vehicle while not invincible. AtCheckPoint refills gas to a
 * maximum that shrinks with each checkpoint passed.
 */
using UnityEngine;
using System;

public class PlayerVehicleCtrl : MonoBehaviour 
{
    /// <summary>
    /// Static events shared across instances, raised with a null sender and null arguments.
    /// </summary>
    public static event EventHandler gameEnded;
    public static event EventHandler switchOnMagnetPower;
    public static event EventHandler switchOFFMagnetPower;

    Vehicle    myVehicle;

	public	Skill		skill;

    /// <summary>
    /// Checkpoints passed this run; each one lowers the next refill by 0.5.
    /// </summary>
    int chkCount;

    /// <summary>
    /// Counts down in seconds of play from the vehicle's maxGasoline, which Init sets.
    /// </summary>
    [HideInInspector]
    public  float       curGasoline = 100.0f;

    public float magnetPowerTime = 3.0f;

    float refInputAccelY = 0.0f;

    bool gasOut;

    /// <summary>
    /// lastTurning and lastTurnProcess hold the previous frame's turn state so Update_Overtake can
    /// detect edges; brakeDown and brakeDownTimer track a held brake.
    /// </summary>
    bool lastTurning;
    float lastTurnProcess;
    bool brakeDown;
    float brakeDownTimer;

    /// <summary>
    /// Records whether the speed particles were started for the current turbo, so Play and Stop run
    /// once for each change rather than every frame.
    /// </summary>
    bool turboPSPlay;

    /// <summary>
    /// Set on the first vehicle crash; it also silences the light collision sound on later
    /// contacts.
    /// </summary>
    bool collided;

    public void Awake() 
    {
    }

    public void GetRefInput()
    {
        refInputAccelY = Input.acceleration.y;
    }

    /// <summary>
    /// Returns the gas left, truncated, before replacing it with the refill. With maxGasoline 50,
    /// the first refill gives 50, the second 49.5 and the third 49.
    /// </summary>
    public int AtCheckPoint()
    {
        int last = (int)curGasoline;
        curGasoline = myVehicle.maxGasoline - chkCount * 0.5f;

        GameUI.instance.ShowMsg(GameUI.MsgType.CheckPoint);

        SoundController.instance.PlayCheckPoint();

        chkCount++;

        return last;
    }

    /// <summary>
    /// Places the car on the given lane at startPos and applies the upgrade levels for vehicle
    /// index myIdx before InitAttrInGame. It then resets gas, skill and the checkpoint count. The
    /// order matters: maxGasoline and skillLevel are read after the upgrades are applied.
    /// </summary>
    public void Init(int roadLine, float startPos, int myIdx)
    {
        myVehicle = GetComponent<Vehicle>();
        myVehicle.roadLine = roadLine;
        myVehicle.driveDir = Vector3.forward;
        myVehicle.transform.position = new Vector3(RoadLines.xPosition[myVehicle.roadLine], 0.0f, startPos);

        tag = "PlayerVehicle";
		myVehicle.ApplyLevelUp (myIdx);
        myVehicle.InitAttrInGame();

        myVehicle.minSpeed = 0.0f;


        curGasoline = myVehicle.maxGasoline;

		skill = Skill.Create (myVehicle.skill, myVehicle.skillLevel, myVehicle, this);

        GameUI.instance.skillButton.SetSkill(skill);
        GameUI.instance.turboButton.Init(myVehicle);
        
        chkCount = 0;
    }

    //Keyboard, touch
    void Update_Input()
    {
        // Left takes priority when both turn buttons are down.
        if (UITouch.down[(int)UITouchID.Left])
            myVehicle.TurnLeft();
        else if (UITouch.down[(int)UITouchID.Right])
            myVehicle.TurnRight();

        // A new brake press starts a light brake; if it is still held after 0.15 s it becomes a
        // full brake. Otherwise the car accelerates, but the final branch leaves an existing
        // BrakeLight in place.
        if( UITouch.down[(int)UITouchID.Brake] )
        {
            brakeDown = true;
            brakeDownTimer = 0.0f;
            myVehicle.SetAccel(Vehicle.AccelMode.BrakeLight);
        }
        else if (brakeDown)
        {
            brakeDownTimer += Time.deltaTime;

            if (brakeDownTimer > 0.15f)
                myVehicle.SetAccel(Vehicle.AccelMode.Brake);
        }
        else if (myVehicle.accelMode != Vehicle.AccelMode.BrakeLight)
            myVehicle.SetAccel(Vehicle.AccelMode.Accel);
            

        // down starts the brake, and pressed going false ends the hold, so the next frame falls
        // through to the last branch.
        if (brakeDown && UITouch.pressed[(int)UITouchID.Brake] == false)
        {
            brakeDown = false;
            brakeDownTimer = 0.0f;
        }
    }

	void Update_Overtake ()
	{
        bool overtakeComplete;
        bool overtakeLateral;

        // The overtake completes on the frame turnProcess passes 0.75. It fires once per lane change.
        if(lastTurnProcess <= 0.75f && myVehicle.turnProcess > 0.75f)
            overtakeComplete = true;
        else
            overtakeComplete = false;

        // Rising edge: true only on the frame a lane change starts.
        if(lastTurning == false && myVehicle.inTurning)
            overtakeLateral = true;
        else
            overtakeLateral = false;

        lastTurning = myVehicle.inTurning;
        lastTurnProcess = myVehicle.turnProcess;


        // On completion, casts 5 units backward from just behind the car's rear, along the centre
        // of the destination lane, with a layer mask for layer 8. The first other collider within
        // 2.5 scores Perfect; otherwise Good. Skipped while the collision invincibility timer
        // runs.
        if (overtakeComplete && myVehicle.invincibleCollTimer <= 0.0f)
        {
            const int layer = (1 << 8);
            Vector3 direction = -myVehicle.driveDir;
            var myCollider = myVehicle.GetActiveBox();
            float posX = RoadLines.xPosition[myVehicle.roadLine + myVehicle.dstRoadLineDir];
            var start = new Vector3(posX, 0.5f, myCollider.bounds.min.z - 0.01f);
            Ray ray = new Ray(start, direction);

            var hitInfos = Physics.RaycastAll(ray, 5.0f, layer);

            foreach (var hitInfo in hitInfos)
            {
                // RaycastAll returns hits in no guaranteed order, so the first hit that is not
                // this car decides the bonus.
                if (gameObject != hitInfo.collider.gameObject)
                {
                    if (hitInfo.distance < 2.5f)
                        OvertakeBonusPerfect();
                    else
                        OvertakeBonusGood();

                    break;
                }
            }
        }

        // On the frame a lane change starts, casts 10 units forward from the car's front in its
        // current lane. The thresholds are 4.5 and 8 in a Backward lane and 2.5 and 4 otherwise,
        // and farther hits score nothing. The bonus is delayed 0.5 s through Invoke, so a crash in
        // between cancels it via CancelInvoke.
        if(overtakeLateral && myVehicle.invincibleCollTimer <= 0.0f)
        {

            const int layer = (1 << 8);
            Vector3 direction = myVehicle.driveDir;
            var myCollider = myVehicle.GetActiveBox();
            var start = new Vector3(transform.position.x, 0.5f, myCollider.bounds.max.z + 0.01f);
            Ray ray = new Ray(start, direction);

            var hitInfos = Physics.RaycastAll(ray, 10.0f, layer);

            foreach (var hitInfo in hitInfos)
            {
                if (gameObject != hitInfo.collider.gameObject)
                {
                    if (RoadLines.state[myVehicle.roadLine] == RoadLines.State.Backward)
                    {
                        if (hitInfo.distance < 4.5f)
                        {
                            Invoke("OvertakeBonusPerfect", 0.5f);
                        }
                        else if (hitInfo.distance < 8.0f)
                        {
                            Invoke("OvertakeBonusGood", 0.5f);
                        }
                    }
                    else
                    {

                        if (hitInfo.distance < 2.5f)
                        {
                            Invoke("OvertakeBonusPerfect", 0.5f);
                        }
                        else if (hitInfo.distance < 4.0f)
                        {
                            Invoke("OvertakeBonusGood", 0.5f);
                        }
                    }

                    break;
                }
            }
        }
	}

	/// <summary>
	/// The gas-out branch runs once, guarded by gasOut. It cancels delayed bonuses, raises
	/// gameEnded, ends the skill, brakes and stops the speed particles. When the controller reports
	/// the game ended, gas, input, overtake and skill updates are skipped.
	/// </summary>
	void Update ()
	{
        if (curGasoline < 0.0f && gasOut == false)
        {
            gasOut = true;

            CancelInvoke();
            
            if (gameEnded != null)
                gameEnded(null, null);

            if (skill != null)
                skill.End();

            myVehicle.SetAccel(Vehicle.AccelMode.Brake);
            
            turboPSPlay = false;

            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).tag == "SpeedParticle" && transform.GetChild(i).GetComponent<ParticleSystem>().isStopped == false)
                {
                    transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
                }
            }

            return;
        }

        if(GamePlayController.instance.isGameEnded)
        {
            return;
        }

        curGasoline -= Time.deltaTime;

        Update_Input();
        Update_Overtake();

		skill.OnUpdate ();
        
        // Speed particles start on entering Turbo and stop on leaving it.
        if (myVehicle.accelMode == Vehicle.AccelMode.Turbo)
        {
            if (turboPSPlay == false)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).tag == "SpeedParticle" && transform.GetChild(i).GetComponent<ParticleSystem>().isPlaying == false)
                    {
                        transform.GetChild(i).GetComponent<ParticleSystem>().Play();
                    }
                }
                turboPSPlay = true;
            }
        }
        else
        {
            if (turboPSPlay)
            {
                turboPSPlay = false;
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).tag == "SpeedParticle" && transform.GetChild(i).GetComponent<ParticleSystem>().isStopped == false)
                    {
                        transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
                    }
                }
            }  
        }
    }

    /// <summary>
    /// Keeps retrying the crash check while contact lasts, so a touch that began during
    /// invincibility still crashes once invincibility ends.
    /// </summary>
    void OnCollisionStay(Collision col)
    {
        if (myVehicle.invincible == false && collided == false)
            OnCollisionEnter(col);
    }

	void OnCollisionEnter(Collision col)
	{
        // The light hit sound plays only until the first crash.
        if(collided == false)
            SoundController.instance.PlayCollision(false);

        GamePlayController.instance.playerFollow.LittleShake();

        // While invincible, a contact only plays the sound and shakes the follow camera.
        if (myVehicle.invincible)
            return;

        string tag = col.collider.tag;

        // Any collider whose tag contains "Vehicle" counts as a crash. The crash ends the run
        // through gameEnded, ends the skill, cancels delayed overtake bonuses and stops the speed
        // particles.
        if(tag.Contains("Vehicle"))
        {
            collided = true;

            //Gameover when crash vehicles.
            if (gameEnded != null)
                gameEnded(null, null);

            if (skill != null)
                skill.End();

            CancelInvoke();
            
            turboPSPlay = false;

            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).tag == "SpeedParticle" && transform.GetChild(i).GetComponent<ParticleSystem>().isStopped == false)
                {
                    transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
                }
            }

            //Hit pong effect;
            Vector3 avgCollisionPos = Vector3.zero;
            foreach (var contact in col.contacts)
                avgCollisionPos += contact.point;

            // The hit effect goes at the mean contact point; for example, contacts at x 1 and x 3
            // place it at x 2.
            avgCollisionPos /= col.contacts.Length;

            EffectManager.instance.CreateHitPong(transform, avgCollisionPos);
            SoundController.instance.PlayCollision(true);
            SoundController.instance.PlayerStop();

            //shake (focused)
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.3f);
        }
    }

    /// <summary>
    /// Notifies magnet-power subscribers that it has ended; without subscribers nothing happens.
    /// </summary>
    void EndMagnetPower()
    {
        if (switchOFFMagnetPower != null)
            switchOFFMagnetPower(null, null);
    }

    /// <summary>
    /// Perfect gives 10 points and 5 skill points, twice the Good reward below.
    /// </summary>
    void OvertakeBonusPerfect()
    {
        GamePlayController.instance.score += 10;

        if (skill != null)
            skill.curSkillPoint += 5.0f;

        GameUI.instance.ShowMsg(GameUI.MsgType.Perfect);

        SoundController.instance.PlayTakeover();
    }

    void OvertakeBonusGood()
    {
        GamePlayController.instance.score += 5;

        if (skill != null)
            skill.curSkillPoint += 2.5f;

        GameUI.instance.ShowMsg(GameUI.MsgType.Good);

        SoundController.instance.PlayTakeover();
    }
}
