using UnityEngine;

/// <summary>
/// The game camera: stays behind and above the player's car looking down the road, and shakes
/// briefly on a bump or a jump landing.
/// </summary>
public class PlayerFollow : MonoBehaviour
{
    public Transform target;

    public float height = 4f;
    public float distance = 8f;
    // How far ahead of the car the camera looks.
    public float lookAhead = 10f;
    // How quickly the camera catches up with lane changes (per second).
    public float sideFollowSpeed = 5f;

    public float littleShakeAmount = 0.1f;
    public float littleShakeTime = 0.2f;
    public float landingShakeAmount = 0.4f;
    public float landingShakeTime = 0.4f;

    private float shakeAmount;
    private float shakeTime;
    private float shakeTimer;
    private float followX;
    private bool placed;

    void LateUpdate()
    {
        if (target == null)
        {
            placed = false;
            return;
        }

        Vector3 t = target.position;
        if (!placed)
        {
            followX = t.x;
            placed = true;
        }
        followX = Mathf.Lerp(followX, t.x, Mathf.Clamp01(sideFollowSpeed * Time.deltaTime));

        Vector3 shake = Vector3.zero;
        if (shakeTimer > 0f)
        {
            // The shake fades out over its time.
            float strength = shakeAmount * (shakeTimer / shakeTime);
            shake = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
            shakeTimer -= Time.deltaTime;
        }

        transform.position = new Vector3(followX, t.y + height, t.z - distance) + shake;
        // Pitch down so the camera looks at a point lookAhead metres ahead of the car on the road.
        float pitch = Mathf.Atan(height / (distance + lookAhead)) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(pitch, 0f, 0f);
    }

    public void LittleShake()
    {
        Shake(littleShakeAmount, littleShakeTime);
    }

    public void JumpLanding()
    {
        Shake(landingShakeAmount, landingShakeTime);
    }

    void Shake(float amount, float time)
    {
        // A weaker shake does not cut a stronger one short.
        if (shakeTimer > 0f && shakeAmount * (shakeTimer / shakeTime) > amount)
        {
            return;
        }
        shakeAmount = amount;
        shakeTime = time;
        shakeTimer = time;
    }
}
