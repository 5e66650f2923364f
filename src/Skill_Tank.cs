/*
 * Implements a skill that turns the vehicle into a tank for a level-dependent time. It swaps the
 * vehicle's box colliders and child models, makes the vehicle invincible and fixes its max speed.
 * During the cast, OnUpdate box-casts ahead on a timer; on a hit it explodes traffic vehicles and
 * plays the fire effects. OnCastEnd restores the max speed and flips the colliders and models
 * back. Init must run first, because it finds the child objects by name and records the max speed
 * to restore.
 */
using UnityEngine;

class Skill_Tank : Skill
{
	static float[] time    = { 5.5f, 6f, 6.5f, 7f, 7.5f, 8f };
    const float fireTime = 0.7f;

    GameObject effect;
    Transform troop;
    Transform tank;

    float orignSpeed;
    float fireTimer;

    ParticleSystem fire1;
    ParticleSystem fire2;
    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);
        this.duration = time[level];
        this.mode = SkillMode.SustainedCast;

        // Only direct children are searched, and if two share a name the later one is kept.
        for (int i = 0; i < vehicle.transform.childCount; i++)
        {
            if (vehicle.transform.GetChild(i).name == "Tank")
            {
                tank = vehicle.transform.GetChild(i);
            }
            else if (vehicle.transform.GetChild(i).name == "Troop")
            {
                troop = vehicle.transform.GetChild(i);
            }
            else if(vehicle.transform.GetChild(i).name == "FireEffect")
            {
                fire1 = vehicle.transform.GetChild(i).GetComponent<ParticleSystem>();
            }
            else if(vehicle.transform.GetChild(i).name == "FireSmokeEffect")
            {
                fire2 = vehicle.transform.GetChild(i).GetComponent<ParticleSystem>();
            }
        }
        orignSpeed = vehicle.maxSpeed;
    }


    public override void OnUpdate()
    {
        base.OnUpdate();
        if (state == SkillState.Casting)//引导
        {
            fireTimer -= Time.deltaTime;
            // No shot is tried while turning. When nothing is hit, the timer stays at or below
            // zero, so another shot is tried on the next frame.
            if (fireTimer <= 0 && !vehicle.inTurning)
            {
                const float rayDistance = 50;
                // Only colliders on layer 8 are hit.
                const int layerMask = 1 << 8;

                BoxCollider box = vehicle.GetActiveBox();

                // The box starts just behind the front edge of the active collider, at height 0.5,
                // and sweeps 50 units along the drive direction.
                Vector3 rayOri     = new Vector3(vehicle.transform.position.x, 0.5f, box.bounds.max.z - 0.1f);
                Vector3 halfExtend = new Vector3(1.5f, 0.5f, 0.05f);//比车略大的碰撞体
                RaycastHit hit;
                if (Physics.BoxCast(rayOri, halfExtend, vehicle.driveDir, out hit, Quaternion.identity, rayDistance, layerMask))
                {
                    Vehicle otherVeh = hit.collider.GetComponent<Vehicle>();
                    TrafficVehicleCtrl ctrl = hit.collider.GetComponent<TrafficVehicleCtrl>();

                    // Only objects with a TrafficVehicleCtrl are exploded. Any other hit on the
                    // layer still gets an explosion effect and resets the timer.
                    if (null != ctrl)
                    {
                        otherVeh.HitExplode();
                    }
                    EffectManager.instance.CreateExplode(hit.collider.transform, hit.point + new Vector3(0, 0, 1));

                    // Stopping before playing restarts the particles even if the last shot's
                    // particles are still running.
                    fire1.Stop();
                    fire2.Stop();
                    fire1.Play();
                    fire2.Play();
                    fireTimer = fireTime;

                    SoundController.instance.playFire();
                }
            }
        }
    }

    protected override void OnCastStart()
    {
        SoundController.instance.PlaySkill(SkillName.Tank);
        vehicle.SetInvincible(true, false);
        vehicle.maxSpeed = 22.22224f;

        //变形
        BoxCollider[] cols = vehicle.GetComponents<BoxCollider>();
        for (int i = 0; i < cols.Length; i++)
        {
            // Each collider's enabled flag is flipped, so the set that was active is swapped for
            // the other. OnCastEnd flips them again to restore it.
            cols[i].enabled = !cols[i].enabled;
        }
        tank.gameObject.SetActive(true);
        troop.gameObject.SetActive(false);

        //开火
        fireTimer = fireTime;

        //做光效
        if (null == effect)
        {
            effect = GameObject.Instantiate(SkillEffect.instance.tank);
            effect.transform.parent = vehicle.transform;
            // The effect is placed 3 units from the vehicle toward the main camera.
            effect.transform.position = Vector3.MoveTowards(vehicle.transform.position, Camera.main.transform.position, 3);
            effect.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            effect.GetComponent<ParticleSystem>().Play();
        }
    }

    protected override void OnCastEnd()
    {
        vehicle.SetInvincible(false, false);
        vehicle.maxSpeed = orignSpeed;

        //变回来
        BoxCollider[] cols = vehicle.GetComponents<BoxCollider>();
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].enabled = !cols[i].enabled;
        }
        tank.gameObject.SetActive(false);
        troop.gameObject.SetActive(true);
        if (null != effect)
        {
            if (effect.GetComponent<ParticleSystem>().isPlaying)
            {
                effect.GetComponent<ParticleSystem>().Stop();
            }
        }
    }
}
