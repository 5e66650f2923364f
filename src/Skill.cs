/*
 * Base type for vehicle skills. Create builds a subclass from a SkillName by reflection and hands
 * it the vehicle and controller. After that, repeated OnUpdate calls refill points and count down
 * casts by Time.deltaTime. Cast, End and Cancel are the outside triggers, and each subclass
 * supplies its effect through OnCastStart and OnCastEnd, choosing TriggerCast or SustainedCast and
 * a duration in its Init override.
 */
using UnityEngine;

/// <summary>
/// Cycle: Recovery fills curSkillPoint, Ready allows Cast, Casting runs until OnCastEnd, then back
/// to Recovery with zero points, or full ones after a Cancel with cancelReturnSp.
/// </summary>
public abstract class Skill
{
    public float maxSkillPoint = 100f;
    public float curSkillPoint = 100f;
    public float skillPointRPS = 3f;//Per second
    public SkillMode mode;
    public SkillState state;
    public bool cancelable = true;
    public bool cancelReturnSp = true;
    public int level = 0;
    public float duration = 0f;
    public string skillName;
    public Vehicle vehicle;
    public PlayerVehicleCtrl ctrl;
    public float castTimer;

    protected Skill()
    {
    }

    /// <summary>
    /// The enum name picks the class: SkillName.Ghost becomes Skill_Ghost, so each name needs a
    /// matching class with a public parameterless constructor. SkillName.No logs an error and
    /// returns null instead.
    /// </summary>
    public static Skill Create(SkillName name, int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        if (name == SkillName.No)
        {
            Debug.LogError("Create Skill fail " + name.ToString());
            return null;
        }

        var skill = (Skill)System.Activator.CreateInstance(System.Type.GetType("Skill_" + name.ToString()));
        skill.Init(level, vehicle, ctrl);

        return skill;
    }

    /// <summary>
    /// Does nothing unless Ready. A TriggerCast skill starts and ends within this call; a
    /// SustainedCast one enters Casting for duration seconds. Points are spent either way.
    /// </summary>
    public void Cast()
    {
        if (state != SkillState.Ready)
        {
            return;
        }

        OnCastStart();

        if (mode == SkillMode.TriggerCast)
        {
            OnCastEnd();
            state = SkillState.Recovery;
            curSkillPoint = 0f;
        }
        else
        {
            castTimer = duration;
            curSkillPoint = 0;
            state = SkillState.Casting;
        }
    }

    /// <summary>
    /// Ends a sustained cast early and spends the points; it is ignored unless the skill is Casting
    /// and cancelable.
    /// </summary>
    public void End()
    {
        if (state == SkillState.Casting && cancelable)
        {
            OnCastEnd();
            state = SkillState.Recovery;
            curSkillPoint = 0;
        }
    }

    /// <summary>
    /// With cancelReturnSp the points go back to full, so the next OnUpdate finds curSkillPoint not
    /// below max and marks the skill Ready again.
    /// </summary>
    public void Cancel()
    {
        if (state == SkillState.Casting && cancelable)
        {
            OnCastEnd();
            state = SkillState.Recovery;
            if (!cancelReturnSp)
            {
                curSkillPoint = 0;
            }
            else
            {
                curSkillPoint = maxSkillPoint;
            }
        }
    }

    /// <summary>
    /// Every skill starts empty and recovering, whatever the field defaults say.
    /// </summary>
    public virtual void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        curSkillPoint = 0;
        this.level = level;
        state = SkillState.Recovery;
        this.vehicle = vehicle;
        this.ctrl = ctrl;
    }

    public virtual void OnUpdate()
    {
        if (state == SkillState.Recovery)
        {
            // Above 99.9 km/h points come in twice as fast. At the default 3 per second, 100
            // points take about 33 s, or about 17 s at speed.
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
                // The switch to Ready happens on the first update after points reach max; any
                // overshoot is replaced by max + 0.01.
                if (curSkillPoint > maxSkillPoint)
                {
                    curSkillPoint = maxSkillPoint + 0.01f;
                }
                state = SkillState.Ready;
            }
        }
        else if (state == SkillState.Casting)
        {
            if (mode == SkillMode.TriggerCast)
            {
                OnCastEnd();
                state = SkillState.Recovery;
                curSkillPoint = 0;
            }
            else
            {
                castTimer -= Time.deltaTime;
                // The state goes back to Recovery before OnCastEnd runs, so OnCastEnd sees the
                // skill already recovering.
                if (castTimer < 0)
                {
                    castTimer = 0;
                    state = SkillState.Recovery;
                    curSkillPoint = 0;
                    OnCastEnd();
                }
            }

        }
    }

    protected abstract void OnCastEnd();

    protected abstract void OnCastStart();
}
