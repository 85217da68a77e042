/*
 * ScriptableObject asset holding the configured achievement rows that AchievementsMgr merges into
 * saved records.
 */
using UnityEngine;

public class AchievementsDatabase : ScriptableObject
{
    public System.Collections.Generic.List<AchievementsConfig> Achievements;
}
