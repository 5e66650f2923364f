/*
 * Scene-wide holder of effect prefabs that skills copy with Instantiate. Awake stores the
 * component in the static instance, so the last one to wake is the one used.
 */
using UnityEngine;

public class SkillEffect : MonoBehaviour
{
    public GameObject superDriveHighSpeed;
    public GameObject superDriveStart;
    public GameObject sprint;
    public GameObject gasoline;
    public GameObject min;
    public GameObject minPS;
    public GameObject shield;
    public GameObject flash;
    public GameObject onslaught;
    public GameObject jump;
    public GameObject jumpTrail;
    public GameObject ghost;
    public GameObject tank;

    public static SkillEffect instance;

    void Awake()
    {
        instance = this;
    }
}
