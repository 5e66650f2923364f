using UnityEngine;

public enum SkillState
{
    Ready,
    Casting,
    Recovery,
    CASTING = Casting
}
