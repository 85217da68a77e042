/*
 * Serializable configuration row for one achievement, holding its type, ID, target count, text and
 * reward; rows sort by type first, then by ID, so entries group by category.
 */
using UnityEngine;

[System.Serializable]
public class AchievementsConfig : System.IComparable
{
    public AchievementsMgr.AchievementsType eAchievementsType = AchievementsMgr.AchievementsType.ACH_TYPE_NULL;
    public int          AchievementsID = 0;
    public int          iNumber = 0;
    public string       AchievementsName;
    public string       AchievementsDesc;

    public int          RewardItemID = 0;
    public int          RewardNum = 0;

    /// <summary>
    /// Example: a PETS row (2) sorts after any ROLE row (1), whatever their IDs.
    /// </summary>
    public int CompareTo(object obj)
    {
        AchievementsConfig temp = obj as AchievementsConfig;

        if (this.eAchievementsType != temp.eAchievementsType)
        {
            return this.eAchievementsType.CompareTo(temp.eAchievementsType);
        }

        return this.AchievementsID.CompareTo(temp.AchievementsID);
    }
    
}
