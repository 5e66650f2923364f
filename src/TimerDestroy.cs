/*
 * Destroys its GameObject time seconds after it starts.
 */
using UnityEngine;

public class TimerDestroy : MonoBehaviour
{
    public float time;

    void Start()
    {
        GameObject.Destroy(this.gameObject, time);
    }
}
