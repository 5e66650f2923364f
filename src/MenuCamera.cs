/*
 * Tweens the menu camera with iTween over one second: MoveDown lowers it by MoveDis and tilts it
 * 12 degrees about x, and MoveUp reverses both. Targets come from the pose at call time, so a call
 * made during a running tween offsets from the mid-tween pose.
 */
using UnityEngine;

public class MenuCamera : MonoBehaviour
{

    private const float MoveDis = 2.0f;

    public void MoveDown()
    {
        Vector3 targetPos = transform.position - new Vector3(0, MoveDis, 0);
        iTween.MoveTo(this.gameObject, iTween.Hash("position", targetPos, "time", 1.0d, "isLocal", true));
        Vector3 targetRot = transform.eulerAngles + new Vector3(12, 0, 0);
        iTween.RotateTo(this.gameObject, iTween.Hash("rotation", targetRot, "time", 1.0d, "isLocal", true));
    }

    public void MoveUp()
    {
        Vector3 targetPos = transform.position + new Vector3(0, MoveDis, 0);
        iTween.MoveTo(this.gameObject, iTween.Hash("position", targetPos, "time", 1.0d, "isLocal", true));
        Vector3 targetRot = transform.eulerAngles + new Vector3(-12, 0, 0);
        iTween.RotateTo(this.gameObject, iTween.Hash("rotation", targetRot, "time", 1.0d, "isLocal", true));
    }

    public void Start()
    {

    }
}
