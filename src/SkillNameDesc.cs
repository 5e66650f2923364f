/*
 * Display names for skills, with "No" as the first entry.
 */
using UnityEngine;

public class SkillNameDesc
{
    public static string[] text = new string[]
    {
        "No",
        "Superb Driveing",
        "Sprit",
        "Emergency Fuel",
        "Mini Mode",
        "Brute Rush",
        "Armed Force",
        "Jump",
        "Ghost"
    };
}
