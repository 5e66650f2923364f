/*
 * Spawns one-off effect prefabs through the static instance that Awake sets. Hit flashes and
 * explosions are copied, placed, parented when a parent is given, played and destroyed after
 * effectLife seconds. Tyre marks are handed to MotionTrail, which owns their lifetime.
 */
using UnityEngine;

/// <summary>
/// Places the short-lived effects: the hit flash, the explosion and the tyre marks.
/// </summary>
public class EffectManager : MonoBehaviour
{
    public static EffectManager instance;

    public GameObject hitPong;
    public GameObject explode;
    public GameObject tieSeal;

    // How long a hit or explosion effect stays.
    public float effectLife = 2f;

    void Awake()
    {
        instance = this;
    }

    public void CreateHitPong(Transform parent, Vector3 pos)
    {
        CreateEffect(hitPong, parent, pos);
    }

    public void CreateExplode(Transform parent, Vector3 pos)
    {
        CreateEffect(explode, parent, pos);
    }

    public MotionTrail CreateTieSeal(Transform wheel)
    {
        GameObject go = Instantiate<GameObject>(tieSeal);
        MotionTrail trail = go.GetComponent<MotionTrail>();
        trail.Attach(wheel);
        return trail;
    }

    /// <summary>
    /// Position is set in world space first, and SetParent with worldPositionStays true keeps it
    /// there, so the effect then moves with the parent. The Destroy timer does not depend on how
    /// long the particles run.
    /// </summary>
    void CreateEffect(GameObject prefab, Transform parent, Vector3 pos)
    {
        GameObject go = Instantiate<GameObject>(prefab);
        go.transform.position = pos;
        if (parent != null)
        {
            go.transform.SetParent(parent, true);
        }
        ParticleSystem ps = go.GetComponent<ParticleSystem>();
        if (ps != null)
        {
            ps.Play();
        }
        Destroy(go, effectLife);
    }
}
