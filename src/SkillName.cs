using UnityEngine;

/// <summary>
/// The skill a car carries, in the order of SkillNameDesc.text. Every name after No is the suffix
/// of a Skill_ class, which Skill.Create finds by name.
/// </summary>
public enum SkillName
{
    No,
    SuperDrive,
    Sprint,
    Gasoline,
    Min,
    Onslaught,
    Tank,
    Jump,
    Ghost
}
