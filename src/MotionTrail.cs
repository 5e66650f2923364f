using UnityEngine;

/// <summary>
/// On the tyre-mark prefab. While attached it stays under its wheel on the road surface; once
/// released it stays where it is and goes away a few seconds later.
/// </summary>
public class MotionTrail : MonoBehaviour
{
    public float roadHeight = 0.01f;
    public float lifeAfterRelease = 3f;

    private Transform wheel;
    private bool attached;

    public void Attach(Transform wheel)
    {
        this.wheel = wheel;
        attached = true;
        Follow();
    }

    public void Release()
    {
        if (!attached)
        {
            return;
        }
        attached = false;
        wheel = null;
        Destroy(gameObject, lifeAfterRelease);
    }

    void LateUpdate()
    {
        if (!attached)
        {
            return;
        }
        // The car may be gone without releasing its marks.
        if (wheel == null)
        {
            Release();
            return;
        }
        Follow();
    }

    void Follow()
    {
        Vector3 p = wheel.position;
        transform.position = new Vector3(p.x, roadHeight, p.z);
    }
}
