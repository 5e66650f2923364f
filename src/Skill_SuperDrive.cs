/*
 * Implements a skill that halves the game's time scale and boosts braking and per-gear
 * acceleration for a level-dependent time, with start and high-speed particle effects. Gear
 * acceleration is computed from a copy taken in Init, so repeated casts do not compound. OnCastEnd
 * restores that copy, removes the brake bonus and clamps speed to the max. After the cast,
 * OnUpdate brings the time scale back to 1 gradually; if the game has ended, it is reset at once.
 */
using UnityEngine;

class Skill_SuperDrive : Skill
{
    static float accelAddRateBase = 1;
    static float accelAddRate = 0.3f;
    static float[] brake = { 41.6667f, 44.44448f, 47.22226f, 50.00004f, 52.77782f, 55.5556f };
    /// <summary>
    /// Every entry is zero, so a cast leaves turnSpeedScale unchanged.
    /// </summary>
    static float[] turn = { 0, 0, 0, 0, 0, 0 };
    static float[] time = { 3, 3.5f, 4, 4.5f, 5, 5.5f };

    const float timeScale = 0.5f;

    GameObject effectHighSpeed;
    GameObject effectStart;
    bool cancel;

    Vector2[] orignAccel;

    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);
        this.duration = time[level];
        this.mode = SkillMode.SustainedCast;

        // Clone copies the Vector2 values, so later writes to shiftAccel do not change the
        // snapshot.
        orignAccel = null == vehicle.shiftAccel ? null : (Vector2[])vehicle.shiftAccel.Clone();
    }

    protected override void OnCastStart()
    {
        Time.timeScale = timeScale;
        SoundController.instance.PlaySkill(SkillName.SuperDrive);

        vehicle.brakeAccel += brake[level];

        vehicle.turnSpeedScale += turn[level];
        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            // The multiplier is 2 + 0.3 × (level + 1), which gives 2.3 at level 0 and 3.8 at level
            // 5.
            vehicle.shiftAccel[i].y = orignAccel[i].y * (1f + accelAddRateBase + accelAddRate * (level + 1));
        }


        if (null == effectStart)
        {
            effectStart = GameObject.Instantiate(SkillEffect.instance.superDriveStart);
            effectStart.transform.parent = vehicle.transform;
            effectStart.transform.localPosition = new Vector3(0, 0.05f, 0);
            // The lifetime is set only when the effect is first made, using the level at that
            // time.
            effectStart.GetComponent<ParticleSystem>().startLifetime = time[level];
        }
        effectStart.SetActive(true);
        effectStart.GetComponent<ParticleSystem>().Play();

        if (null == effectHighSpeed)
        {
            effectHighSpeed = GameObject.Instantiate(SkillEffect.instance.superDriveHighSpeed);
            effectHighSpeed.transform.parent = vehicle.transform;
            effectHighSpeed.transform.localEulerAngles = new Vector3(0, 180, 0);
            effectHighSpeed.transform.localPosition = new Vector3(0, 0.5f, vehicle.bodyLocalMinZ);
        }
        effectHighSpeed.SetActive(true);

        cancel = false;
    }

    protected override void OnCastEnd()
    {
        vehicle.brakeAccel -= brake[level];

        vehicle.turnSpeedScale -= turn[level];
        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            vehicle.shiftAccel[i].y = orignAccel[i].y;
        }

        if (vehicle.curSpeed > vehicle.maxSpeed)
        {
            vehicle.SetCurSpeed(vehicle.maxSpeed);
        }

        if (null != effectStart)
        {
            effectStart.GetComponent<ParticleSystem>().Stop();
            effectStart.SetActive(false);
        }
        if (null != effectHighSpeed)
        {
            effectHighSpeed.GetComponent<ParticleSystem>().Stop();
            effectHighSpeed.SetActive(false);
        }
        cancel = true;

        if (GamePlayController.instance.isGameEnded)
        {
            Time.timeScale = 1;
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (state == SkillState.Casting)//引导
        {
            if (null != effectHighSpeed)
            {
                // High-speed particles play only above this speed and stop at or below it.
                if (vehicle.curSpeed > 11.11112f)
                {
                    if (!effectHighSpeed.GetComponent<ParticleSystem>().isPlaying)
                    {
                        effectHighSpeed.GetComponent<ParticleSystem>().Play();
                    }
                }
                else
                {
                    if (effectHighSpeed.GetComponent<ParticleSystem>().isPlaying)
                    {
                        effectHighSpeed.GetComponent<ParticleSystem>().Stop();
                    }
                }
            }
        }
        else
        {
            if (cancel)
            {
                if (Time.timeScale < 0.999f)
                {
                    // deltaTime is scaled, so the rise starts slowly. At a 0.5 scale and 60 frames
                    // per second it adds about 0.017 per frame, and it speeds up as the scale
                    // rises.
                    Time.timeScale += Time.deltaTime * 2;//缓慢回复
                    if (Time.timeScale > 1)
                    {
                        cancel = false;
                        Time.timeScale = 1;
                    }
                }
            }
        }
    }
}
