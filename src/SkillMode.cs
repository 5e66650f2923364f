using UnityEngine;

/// <summary>
/// TriggerCast ends as soon as it starts; SustainedCast lasts the skill's duration.
/// </summary>
public enum SkillMode
{
    TriggerCast,
    SustainedCast
}
