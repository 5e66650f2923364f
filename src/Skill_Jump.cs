/*
 * Sustained skill that launches the vehicle upward and ends when it comes back down to the road
 * rather than after a timer. OnUpdate replaces the base version and keeps the same point refill.
 * While casting, it waits out a one-second guard, ends the cast once the vehicle drops below y =
 * 0.05, and caps upward speed at 10. On a clean landing, OnCastEnd settles the vehicle on the road
 * and pushes a light car ahead aside; after a collision, it raises drag and gravity instead.
 */
using UnityEngine;

class Skill_Jump : Skill
{
    GameObject effectStart;
    GameObject effectTrail;
    /// <summary>
    /// Refill rate by level, 3 to 8 points per second, replacing the base default.
    /// </summary>
    static float[] levelRPS = new float[] { 3f, 4f, 5f, 6, 7, 8 };
    float protectTimer = 0;

    public Skill_Jump()
    {
    }

    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);
        mode = SkillMode.SustainedCast;
        skillPointRPS = levelRPS[level];
    }

    protected override void OnCastStart()
    {
        SoundController.instance.PlaySkill(SkillName.Jump);
        // During the jump the vehicle is invincible, slides instead of accelerating and ignores
        // input.
        vehicle.SetInvincibleJump(true);
        vehicle.SetAccel(Vehicle.AccelMode.Slide);
        vehicle.inputLock = true;
        var rigidbody = vehicle.GetComponent<Rigidbody>();
        rigidbody.useGravity = true;
        // Gravity is switched on so the upward velocity of 7 is pulled back down; OnCastEnd
        // switches it off again on a clean landing.
        rigidbody.velocity += new Vector3(0, 7, 0);
        // Without this one-second guard, the landing test in OnUpdate could end the jump at
        // takeoff, while the vehicle is still below y = 0.05.
        protectTimer = 1f;

        if (effectStart == null)
        {
            effectStart = GameObject.Instantiate(SkillEffect.instance.jump);
        }
        effectStart.SetActive(true);
        // The start effect is not parented, so it stays where the jump began.
        effectStart.transform.position = vehicle.transform.position + new Vector3(0, 0.05f, 0);
        effectStart.GetComponent<ParticleSystem>().Play();

        if (effectTrail == null)
        {
            effectTrail = GameObject.Instantiate(SkillEffect.instance.jumpTrail);
            effectTrail.transform.parent = vehicle.transform;
            effectTrail.transform.localPosition = new Vector3(0, 1, vehicle.bodyLocalMinZ);
        }
        effectTrail.SetActive(true);
        // Clearing drops points left from the previous jump, so the trail doesn't stretch back to
        // where it last ended.
        effectTrail.GetComponent<TrailRenderer>().Clear();
    }

    public override void OnUpdate()
    {
        if (state == SkillState.Recovery)
        {
            if (curSkillPoint < maxSkillPoint)
            {

                if (vehicle.curSpeedInKm > 99.9f)
                {
                    curSkillPoint += Time.deltaTime * skillPointRPS * 2;
                }
                else
                {
                    curSkillPoint += Time.deltaTime * skillPointRPS;
                }
            }
            else
            {
                if (curSkillPoint > maxSkillPoint)
                {
                    curSkillPoint = maxSkillPoint + 0.01f;
                }
                state = SkillState.Ready;
            }
        }
        else if (state == SkillState.Casting)
        {
            if (protectTimer > 0)
            {
                protectTimer -= Time.deltaTime;
            }
            else if (vehicle.transform.position.y < 0.05f)
            {
                state = SkillState.Recovery;
                curSkillPoint = 0;
                OnCastEnd();
            }
            var rigidbody = vehicle.GetComponent<Rigidbody>();
            // Caps upward speed at 10 on each frame of the cast.
            if (rigidbody.velocity.y > 10)
            {
                rigidbody.velocity = new Vector3(rigidbody.velocity.x, 10, rigidbody.velocity.z);
            }
        }
    }

    protected override void OnCastEnd()
    {
        // A clean landing snaps the vehicle to y = 0, stops vertical motion, turns gravity off and
        // keeps 60% of speed (30 becomes 18). It then restores input and normal acceleration.
        if (!vehicle.collided)
        {
            var position = vehicle.transform.position;
            position.y = 0;
            vehicle.transform.position = position;
            var rigidbody = vehicle.GetComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z);
            vehicle.SetCurSpeed(vehicle.curSpeed * 0.6f);
            vehicle.inputLock = false;
            vehicle.SetAccel(Vehicle.AccelMode.Accel);
            GamePlayController.instance.playerFollow.JumpLanding();
            ClearWay();
            SoundController.instance.PlayJumpLand();
        }
        else
        {
            vehicle.GetComponent<Rigidbody>().drag = 2;
            // After a collision the vehicle keeps gravity. Physics.gravity is global, so this −30
            // applies to every rigidbody in the scene.
            Physics.gravity = new Vector3(0, -30, 0);
        }

        // On either path, invincibility ends and both effects are hidden.
        vehicle.SetInvincibleJump(false);
        if (effectStart != null && effectStart.GetComponent<ParticleSystem>().isPlaying)
        {
            effectStart.GetComponent<ParticleSystem>().Stop();
        }
        effectStart.SetActive(false);
        effectTrail.SetActive(false);
    }

    /// <summary>
    /// Looks 15 units ahead along driveDir for the first collider on layer 8 (mask 1 &lt;&lt; 8 =
    /// 256). It knocks that vehicle aside only if it is a traffic vehicle that isn't heavy.
    /// </summary>
    void ClearWay()
    {
        var distance = 15f;
        var layerMask = 1 << 8;
        var collider = vehicle.GetComponent<BoxCollider>();
        // A 3 × 1 × 0.1 box, centred 0.1 past the collider's largest world z.
        var center = new Vector3(vehicle.transform.position.x, 0.5f, collider.bounds.max.z + 0.1f);
        var halfExtents = new Vector3(1.5f, 0.5f, 0.05f);
        RaycastHit hitInfo;

        if (Physics.BoxCast(center, halfExtents, vehicle.driveDir, out hitInfo, Quaternion.identity, distance, layerMask))
        {
            Vehicle hitVehicle = hitInfo.collider.GetComponent<Vehicle>();
            TrafficVehicleCtrl trafficVehicle = hitInfo.collider.GetComponent<TrafficVehicleCtrl>();

            // Heavy traffic vehicles and hits without TrafficVehicleCtrl are left alone.
            if (trafficVehicle != null && !trafficVehicle.isHeavy)
            {
                hitVehicle.KnockWay();
            }
        }
    }
}
