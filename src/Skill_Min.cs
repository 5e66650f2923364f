/*
 * Sustained skill that shrinks the vehicle for 10 seconds while raising its braking, turning and
 * acceleration by level. OnCastStart records the current scale and adds the level-based amounts.
 * OnCastEnd subtracts the same amounts, restores acceleration from the copy taken in Init and
 * tweens the scale back.
 */
using UnityEngine;

class Skill_Min : Skill
{
    GameObject effect;
    GameObject effectPS;
    /// <summary>
    /// Scale factor by level; higher levels shrink more, from 0.7 down to 0.45.
    /// </summary>
    static float[] minScale = new float[] { 0.7f, 0.65f, 0.6f, 0.55f, 0.5f, 0.45f };

    static float accelAddRate = 0.2f;

    static float[] brake = new float[] { 13.88890f, 16.66668f, 19.44446f, 22.22224f, 25.00002f, 27.77780f };

    static float[] turn = new float[] { 0.35f, 0.375f, 0.4f, 0.425f, 0.45f, 0.5f };

    static float[] time = new float[] { 18f, 20f, 22f, 24f, 26f, 28f };

    static float[] levelRPS = new float[] { 2.5f, 3f, 3.5f, 4f, 4.5f, 5f };

    Vector3 orginScale;

    Vector2[] orignAccel;

    public Skill_Min()
    {
    }

    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);
        // Fixed at 10 s for every level.
        this.duration = 10f;
        this.mode = SkillMode.SustainedCast;
        skillPointRPS = levelRPS[level];
        orignAccel = vehicle.shiftAccel == null ? null : (Vector2[])vehicle.shiftAccel.Clone();
    }

    protected override void OnCastStart()
    {
        SoundController.instance.PlaySkill(SkillName.Min);
        // Saved at each cast so OnCastEnd can tween back to it.
        orginScale = vehicle.transform.localScale;
        // Added here and subtracted in OnCastEnd using brake[level] and turn[level], so level must
        // not change mid-cast or the totals drift.
        vehicle.brakeAccel += brake[level];
        vehicle.turnSpeedScale += turn[level];

        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            // The factor is 1 + 0.2 × (level + 1): 1.2 at level 0 and 1.6 at level 2.
            vehicle.shiftAccel[i].y = orignAccel[i].y * (1 + accelAddRate * (level + 1));
        }

        // Tweens over 0.5 s with a bounce. Height shrinks less than width and length: at level 0 a
        // scale of 1 goes to 0.7, 1.05, 0.7.
        iTween.ScaleTo(vehicle.gameObject, iTween.Hash("x", orginScale.x * minScale[level]
                                         , "y", orginScale.y * minScale[level] * 1.5f
                                         , "z", orginScale.z * minScale[level]
                                         , "time", 0.5f
                                         , "isLocal", true
                                         , "easetype", iTween.EaseType.easeOutBounce));

        if (effect == null)
        {
            effect = GameObject.Instantiate(SkillEffect.instance.min);
            effect.transform.parent = vehicle.transform;
            effect.transform.localPosition = new Vector3(0,0.05f,0);
            effect.transform.localEulerAngles = new Vector3(90,0,0);
            effect.GetComponent<MinEffect>().Show();
        }
        else
        {
            effect.GetComponent<MinEffect>().Show();
        }

        if (effectPS == null)
        {
            effectPS = GameObject.Instantiate(SkillEffect.instance.minPS);
            effectPS.transform.parent = vehicle.transform;
            effectPS.transform.localPosition = new Vector3(0f, 0.5f, vehicle.bodyLocalMinZ);
        }
        effectPS.GetComponent<ParticleSystem>().Play();
    }

    protected override void OnCastEnd()
    {
        vehicle.brakeAccel -= brake[level];
        vehicle.turnSpeedScale -= turn[level];

        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            vehicle.shiftAccel[i].y = orignAccel[i].y;
        }

        // Instantly undoes the factor before the tween. If the level 0 shrink has finished, x and
        // z jump from 0.7 to 1 and y from 1.05 to 1.5, then the tween eases all three to the saved
        // scale.
        vehicle.transform.localScale *= (1f / minScale[level]);

        iTween.ScaleTo(vehicle.gameObject, iTween.Hash("scale", orginScale
                                        , "time", 0.5f
                                        , "isLocal", true
                                        , "easetype", iTween.EaseType.easeOutBounce));

		if (effectPS != null)
		{
			effectPS.GetComponent<ParticleSystem> ().Stop ();
		}
    }
}
