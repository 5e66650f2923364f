using UnityEngine;

/// <summary>
/// On the cross prefab. The lights alternate: the road (z) is green for the first roadGreenTime
/// seconds of each cycle, then the side street (x) for sideGreenTime seconds.
/// </summary>
public class CrossModel : MonoBehaviour
{
    public float roadGreenTime = 10f;
    public float sideGreenTime = 6f;

    public bool IsGreenLight(Vector3 driveDir)
    {
        float cycle = roadGreenTime + sideGreenTime;
        bool roadGreen = Time.time % cycle < roadGreenTime;
        if (Mathf.Abs(driveDir.z) > 0.1f)
        {
            return roadGreen;
        }
        return !roadGreen;
    }
}
