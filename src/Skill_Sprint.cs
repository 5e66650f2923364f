/*
 * Implements a boost skill. For a fixed 4 s cast it raises the vehicle's max speed and the y of
 * every shiftAccel entry, and plays the sprint flame. OnCastEnd subtracts what OnCastStart added.
 */
using UnityEngine;

class Skill_Sprint : Skill
{
    GameObject effect;
    static float[] speedUp = { 13.8889f, 13.8889f, 19.44446f, 19.44446f, 25.00002f, 27.7778f };
    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);

        this.duration = 4;
        this.mode = SkillMode.SustainedCast;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (state == SkillState.Casting)//引导
        {
            // While casting and not braking, the target speed is held at the raised max speed.
            if (vehicle.accelMode != Vehicle.AccelMode.Brake)
            {
                if (vehicle.curSpeed < vehicle.maxSpeed)
                {
                    vehicle.SetDstSpeed(vehicle.maxSpeed);
                }
            }
        }
    }

    protected override void OnCastStart()
    {
        vehicle.maxSpeed += speedUp[level];
        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            // Each gear gains twice the speed increase. At level 2, max speed rises by 19.44446
            // and each y by 38.88892.
            vehicle.shiftAccel[i].y += speedUp[level] * 2f;
        }
        if (null == effect)
        {
            effect = GameObject.Instantiate(SkillEffect.instance.sprint);
            effect.transform.parent = vehicle.transform;
            effect.transform.localEulerAngles = Vector3.zero;
            effect.transform.localPosition = new Vector3(0, 0, vehicle.bodyLocalMinZ + 1);
            effect.transform.position = effect.transform.position + new Vector3(0, 0.5f, 0);
        }
        effect.GetComponent<SprintEffect>().StartFlame();
        // The flame's stretch lasts only the first 0.5 s of the 4 s cast.
        effect.GetComponent<SprintEffect>().StartSprint(0.5f);
    }

    protected override void OnCastEnd()
    {
        // Undoing by subtraction relies on level and the shiftAccel length being unchanged since
        // the cast started.
        vehicle.maxSpeed -= speedUp[level];
        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            vehicle.shiftAccel[i].y -= speedUp[level] * 2f;
        }
        if (null != effect)
        {
            effect.GetComponent<SprintEffect>().StopFlame();
            effect.GetComponent<SprintEffect>().StopSprint();
        }
    }
}
