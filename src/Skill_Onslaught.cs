/*
 * Implements a charge skill that sets the vehicle to a level-dependent speed, locks player input
 * and turbo, and makes the vehicle invincible with shield and flash effects. OnCastEnd frees input
 * and turbo and stops the flame. The shield and invincibility last one second longer, through a
 * countdown run in OnUpdate. Effect objects are created on the first cast, parented to the vehicle
 * and reused afterwards.
 */
using UnityEngine;

class Skill_Onslaught : Skill
{
	/// <summary>
	/// Both tables are indexed by level, so level must be 0 to 5.
	/// </summary>
	static float[] speed   = { 55.5556f, 58.33338f, 61.11116f, 63.88894f, 66.66672f, 69.444496f };
	static float[] time    = { 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1.0f };

    GameObject      effect;
    GameObject      effectShiled;
    GameObject      effectFlash;

    float           oldSpeed;
    bool            callCancel;
    float           cancelTimer;

    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);
        // Cast length grows by 0.1 s per level, from 0.5 s at level 0 to 1.0 s at level 5.
        this.duration = time[level];
        this.mode = SkillMode.SustainedCast;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (state == SkillState.Casting)//引导
        {
            // While casting, the target speed is pushed to the level's speed, but only while the
            // vehicle is below its max speed.
            if (vehicle.curSpeed < vehicle.maxSpeed)
            {
                vehicle.SetDstSpeed(speed[level]);
            }
        }

        if (callCancel)
        {
            // Time.deltaTime is scaled game time, so the one second grace period stretches if the
            // time scale is lowered.
            cancelTimer -= Time.deltaTime;
            if (cancelTimer < 0)
            {
                cancelTimer = 0;
                callCancel = false;
                CancelShield();
            }
        }
    }
    protected override void OnCastStart()
    {
        SoundController.instance.PlaySkill(SkillName.Onslaught);

        oldSpeed = vehicle.curSpeed;
        vehicle.SetCurSpeed(speed[level]);
        vehicle.SetAccel(Vehicle.AccelMode.Accel);

        vehicle.inputLock = true;
        vehicle.SetInvincible(true, true);
        vehicle.turboEnable = false;

        if (null == effect)
        {
            effect = GameObject.Instantiate(SkillEffect.instance.sprint);
            effect.transform.parent = vehicle.transform;
            effect.transform.localEulerAngles = Vector3.zero;
            effect.transform.localPosition = new Vector3(0, 0, vehicle.bodyLocalMinZ + 1);
            effect.transform.position = effect.transform.position + new Vector3(0, 0.5f, 0);
        }
        effect.GetComponent<SprintEffect>().StartFlame();
        if (null == effectFlash)
        {
            effectFlash = GameObject.Instantiate(SkillEffect.instance.flash);
            effectFlash.transform.parent = vehicle.transform;
            effectFlash.transform.localEulerAngles = Vector3.zero;
            effectFlash.transform.localPosition = new Vector3(0, 3, -1);
        }
        effectFlash.SetActive(true);

        if (null == effectShiled)
        {
            effectShiled = GameObject.Instantiate(SkillEffect.instance.shield);
            effectShiled.transform.parent = vehicle.transform;
            effectShiled.transform.localEulerAngles = Vector3.zero;
            effectShiled.transform.localPosition = new Vector3(0, 1.5f, 5.2f);
        }
        effectShiled.SetActive(true);
        // Clearing a pending cancel means that a recast during the grace period keeps its shield,
        // rather than having it switched off by the previous cast's countdown.
        cancelTimer = 0;
        callCancel = false;
    }
    protected override void OnCastEnd()
    {
        // The speed is set to the max speed, not back to the value it had before the cast.
        vehicle.SetCurSpeed(vehicle.maxSpeed);
        vehicle.inputLock = false;
        vehicle.SetAccel(Vehicle.AccelMode.Accel);
        vehicle.turboEnable = true;

        if (null != effect)
        {
            effect.GetComponent<SprintEffect>().StopFlame();
        }

        callCancel = true;
        cancelTimer = 1;
    }

    void CancelShield()
    {
        if (null != effectShiled)
        {
            effectShiled.SetActive(false);
        }
        if (null != effectFlash)
        {
            effectFlash.SetActive(false);
        }
        vehicle.SetInvincible(false, false);
    }

}
