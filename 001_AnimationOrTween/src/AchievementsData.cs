/*
 * Runtime achievement record holding progress, target and reward state. Its CompareTo forwards to
 * the delegate held in the static SEvent, so List.Sort order depends on which comparison is
 * attached to SrotFunEvent.
 */
using UnityEngine;

public class SortEvent
{
    public delegate int SortFun(AchievementsData a, AchievementsData b);
    public SortEvent.SortFun SrotFunEvent;

    /// <summary>
    /// Orders by achievement type, then by achievement ID, ascending.
    /// </summary>
    public static int IsFinishSort(AchievementsData a, AchievementsData b)
    {
        // Types compare as their enum values; for example, ROLE (1) against PETS (2) gives -1.
        if(a.eAchievementsType != b.eAchievementsType)
        {
            if(a.eAchievementsType < b.eAchievementsType)
            {
                return -1;
            }
            return 1;
        }
        if (a.AchievementsID < b.AchievementsID)
        {
            return -1;
        }
        if (a.AchievementsID > b.AchievementsID)
        {
            return 1;
        }
        return 0;
    }
};

public class AchievementsData : System.IComparable
{
    public enum RewardState
    {
        REWARD_TYPE_FINISH = 0,//完成未领取
        REWARD_TYPE_NOT_FINISH = 1,//未完成
        REWARD_TYPE_RECEIVE = 2,//完成且领取
    }
    public  AchievementsMgr.AchievementsType eAchievementsType;
    public  int             AchievementsID;
    /// <summary>
    /// iNumber is the target count and iFinishNumber is the progress reached; when progress reaches
    /// the target, AchievementsMgr moves IsFinish from NOT_FINISH to FINISH.
    /// </summary>
    public  SafeInt         iNumber = new SafeInt(0);
    public  SafeInt         iFinishNumber = new SafeInt(0);
    public  string          AchievementsName;
    public  string          AchievementsDesc;

    public  SafeInt         RewardItemID = new SafeInt(0);
    public  SafeInt         RewardNum = new SafeInt(0);

    public  RewardState     IsFinish;

    public static SortEvent SEvent = new SortEvent();

    public int CompareTo(object obj)
    {
        AchievementsData temp = obj as AchievementsData;
        int result = 0;
       
        // AchievementsMgr.Start attaches IsFinishSort to this delegate.
        result = SEvent.SrotFunEvent(this, temp);
       
        return result;
    }
}
