/*
 * Sustained skill that lets the vehicle pass through others. It disables the collider, makes the
 * body and wheels translucent and raises each gear's acceleration. While casting, OnUpdate spawns
 * faded copies of the vehicle as a trail. OnCastEnd reverses all of this from the values saved in
 * Init, then sets appearedSuddenly for a short window that OnUpdate later clears.
 */
using UnityEngine;
using System.Collections.Generic;

class Skill_Ghost : Skill
{
    /// <summary>
    /// Pairs a trail copy with a timer set to 0.5 when the copy is made.
    /// </summary>
    private class Shadow
    {
        public GameObject go;
        public float timer;
    }

    public Skill_Ghost()
    {
    }

    GameObject effect;

    /// <summary>
    /// Cast length by level: 3.5 s at level 0 up to 6 s at level 5.
    /// </summary>
    static float[] time = new float[] { 3.5f, 4.0f, 4.5f, 5.0f, 5.5f, 6.0f };
    LinkedList<Shadow> trails = new LinkedList<Shadow>();

    /// <summary>
    /// Seconds left before appearedSuddenly is cleared after a cast ends.
    /// </summary>
    float cancelTimer;
    Vector2[] orignAccel;
    static float accelAddRate = 0.3f;

    public override void Init(int level, Vehicle vehicle, PlayerVehicleCtrl ctrl)
    {
        base.Init(level, vehicle, ctrl);
        this.duration = time[level];
        this.mode = SkillMode.SustainedCast;
        // Copies the acceleration table so casts scale from these values and restore to them,
        // instead of compounding.
        orignAccel = vehicle.shiftAccel == null ? null : (Vector2[])vehicle.shiftAccel.Clone();
    }

    float trailTimer = 0f;
    public override void OnUpdate()
    {
        // The base update may end the cast this frame by calling OnCastEnd, which sets cancelTimer
        // before the countdown below.
        base.OnUpdate();

        if (cancelTimer > 0)
        {
            cancelTimer -= Time.deltaTime;
            if (cancelTimer < 0)
            {
                cancelTimer = 0;
                vehicle.appearedSuddenly = false;
            }
        }

        if (this.state == SkillState.Casting)
        {
            trailTimer += Time.deltaTime;
            // About one copy per 0.05 s, and at most one per frame.
            if (trailTimer > 0.05f)
            {
                // The copy loses its Vehicle and PlayerVehicleCtrl components so it stays visual
                // only. Only direct children are faded or hidden.
                var shadow = GameObject.Instantiate(vehicle.gameObject);
                GameObject.Destroy(shadow.GetComponent<Vehicle>());
                GameObject.Destroy(shadow.GetComponent<PlayerVehicleCtrl>());
                for (int i = 0; i < shadow.transform.childCount; i++)
                {
                    var child = shadow.transform.GetChild(i);
                    var mesh = child.GetComponent<MeshRenderer>();

                    if (child.tag == "Body")
                    {
                        mesh.material.color = new Color(1, 1f, 1, 0.05f);
                    }
                    else if (child.tag.Contains("Wheel"))
                    {
                        mesh.enabled = false;
                    }
                }

                Shadow ghost = new Shadow();
                ghost.go = shadow;
                ghost.timer = 0.5f;
                trails.AddLast(ghost);
                trailTimer = 0;
            }
            // Adding at most one copy per frame and dropping the oldest past 10 keeps the trail at
            // 10 copies or fewer.
            if (trails.Count > 10)
            {
                UnityEngine.Object.Destroy(trails.First.Value.go);
                trails.RemoveFirst();
            }
        }
    }

    protected override void OnCastStart()
    {
        SoundController.instance.PlaySkill(SkillName.Ghost);
        // Without a collider the vehicle has no collisions during the cast; OnCastEnd turns it
        // back on.
        vehicle.GetComponent<Collider>().enabled = false;
        for (int i = 0; i < vehicle.transform.childCount; i++)
        {
            var child = vehicle.transform.GetChild(i);
            var mesh = child.GetComponent<MeshRenderer>();

            if (child.tag == "Body" || child.tag.Contains("Wheel"))
            {
                mesh.material.color = new Color(1, 1, 1, 0.3f);
            }
        }

        // Each gear's y value is scaled from the saved copy by 1 + 0.3 × (level + 1), so 1.3 at
        // level 0 and 2.8 at level 5.
        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            vehicle.shiftAccel[i].y = orignAccel[i].y * (1 + accelAddRate * (level + 1));
        }

        trailTimer = 0;
        if (effect == null)
        {
            effect = GameObject.Instantiate(SkillEffect.instance.ghost);
            effect.transform.parent = vehicle.transform;
            // MoveTowards places the effect up to 3 units from the vehicle toward the main camera.
            effect.transform.position = Vector3.MoveTowards(vehicle.transform.position, Camera.main.transform.position, 3f);
            effect.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            effect.GetComponent<ParticleSystem>().Play();
        }
    }

    protected override void OnCastEnd()
    {
        vehicle.GetComponent<Collider>().enabled = true;
        for (int i = 0; i < vehicle.transform.childCount; i++)
        {
            var child = vehicle.transform.GetChild(i);
            var mesh = child.GetComponent<MeshRenderer>();

            if (child.tag == "Body" || child.tag.Contains("Wheel"))
            {
                mesh.material.color = new Color(1, 1, 1, 1f);
            }
        }

        for (int i = 0; i < vehicle.shiftAccel.Length; i++)
        {
            vehicle.shiftAccel[i].y = orignAccel[i].y;
        }

        // Stays true for 0.1 s until OnUpdate clears it.
        vehicle.appearedSuddenly = true;
        cancelTimer = 0.1f;
        // All trail copies are destroyed at once rather than left to fade.
        foreach (var item in trails)
        {
            UnityEngine.Object.Destroy(item.go);
        }
        trails.Clear();
        if (effect != null && effect.GetComponent<ParticleSystem>().isPlaying)
        {
            effect.GetComponent<ParticleSystem>().Stop();
        }
    }
}
