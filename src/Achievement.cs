/*
 * Maps an achievement index to its info: GetAchievementInfo reads straight from a fixed,
 * nine-entry table of display names, so callers pass the index they hold and get the shared
 * AchievementInfo back.
 */
using UnityEngine;

/// <summary>
/// The goals that can unlock a car; VehicleInfo.unlockAchievement holds an index into this table.
/// </summary>
public class Achievement
{
    public class AchievementInfo
    {
        public string name;

        public AchievementInfo(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// An entry's position is its id, so inserting or reordering entries changes what every stored
    /// index means.
    /// </summary>
    private static readonly AchievementInfo[] table =
    {
        new AchievementInfo("Drive 5 km in one run"),
        new AchievementInfo("Score 1000 points"),
        new AchievementInfo("Overtake 50 cars perfectly"),
        new AchievementInfo("Drive 10 km in one run"),
        new AchievementInfo("Pass 5 checkpoints in one run"),
        new AchievementInfo("Score 5000 points"),
        new AchievementInfo("Drive 100 km in total"),
        new AchievementInfo("Overtake 200 cars perfectly"),
        new AchievementInfo("Drive 20 km in one run"),
    };

    /// <summary>
    /// There is no bounds check, so an id below 0 or above 8 throws IndexOutOfRangeException.
    /// </summary>
    public static AchievementInfo GetAchievementInfo(int id)
    {
        return table[id];
    }
}
