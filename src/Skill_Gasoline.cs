/*
 * Trigger skill that adds fuel and speed at once, scaled by level, and plays a particle effect
 * over the vehicle.
 */
using UnityEngine;

//				    I	        II	        III	        IV	        V	          VI
//speed	11.111120	15.277790	16.666680	18.055570	19.444460	20.833350
//gas	    10          12          14          16          18          20
class Skill_Gasoline : Skill
{
    GameObject effect;
    /// <summary>
    /// Indexed by level, so level must be 0 to 5.
    /// </summary>
    static float[] gas = new float[] { 10, 12, 14, 16, 18, 20 };
    static float[] speed = new float[] { 11.111120f, 15.277790f, 16.666680f, 18.055570f, 19.444460f, 20.833350f };

    public Skill_Gasoline()
    {

    }

    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);

        mode = SkillMode.TriggerCast;

    }

    protected override void OnCastStart()
    {
        SoundController.instance.PlaySkill(SkillName.Gasoline);
        // At level 2 this adds 14 fuel and 16.66668 to the current speed; fuel is then capped at
        // vehicle.maxGasoline.
        ctrl.curGasoline += gas[level];
        vehicle.SetCurSpeed(vehicle.curSpeed + speed[level]);
        if (ctrl.curGasoline > vehicle.maxGasoline)
        {
            ctrl.curGasoline = vehicle.maxGasoline;
        }

        // The effect is created and attached to the vehicle once, 1.5 above its origin, and
        // replayed on later casts.
        if (effect == null)
        {
            effect = GameObject.Instantiate(SkillEffect.instance.gasoline);
            effect.transform.parent = vehicle.transform;
            effect.transform.localPosition = new Vector3(0, 0, 0);
            effect.transform.position += new Vector3(0f, 1.5f, 0f);
            effect.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            effect.GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// Nothing to undo here: Cast calls this right after OnCastStart.
    /// </summary>
    protected override void OnCastEnd()
    {
    }
}
