/*
 * The three phases a skill can be in: Ready, Casting, Recovery.
 */
using UnityEngine;

public enum SkillState
{
    Ready,
    Casting,
    Recovery
}
