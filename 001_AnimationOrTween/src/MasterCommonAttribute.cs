/*
 * Serializable block of game-wide tuning values, plus helpers that turn them into scores and level
 * changes. Score adds up per-unit distance points from a band table, and GetScore picks the band
 * for a single distance. GetRoleLevelData and UpgradeLevel read the role level table, where an
 * iNextLevel of 0 marks the last level. UpgradeLevel treats the final list entry as the top level.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MasterCommonAttribute
{
    public string strVersion = "1.0";				//! 版本号
    public float fChannelSpace = 0.0f;				//! 通道间距
    public float fWallSpace = 0.0f;					//! 剩余墙的间距
    public float fFingerDetectMinDistance = 0.0f;	//! 手指滑动距离最小门限
    public float fFingerDetectMaxDistance = 0.0f;	//! 手指滑动距离最大门限
    public float fGravity = 0.0f;				    //! 主角下移速度
    public int	iCollisionScore = 0;				//! 碰撞得分
    public int	iFruitScore = 0;		     		//! 水果得分
    public int	iSmallMonsterScore = 0;    			//! 敌人得分
    public int	iTreasureBoxScore = 0;    			//! 宝箱得分
    public int	iBossScore = 0;			    		//! boss得分
    public int	iReviveCost = 0;				    //! 复活所需货币数量
    public int	iDefaultRoleID = 0;				    //! 默认主角ID
    public string strSeverIP = string.Empty;		//! 数据库服务器IP
    public int iSeverPort = 0;						//! 数据库服务器端口
    public List<DistanceScore> DistanceScoreCfg = new List<DistanceScore>();//! 距离得分数据

    public int iExpValue1 = 0;                       //! 升级经验值1
    public int iExpValue2 = 0;                       //! 升级经验值2

    public int iRandQueueHour = 0;                        //! 刷新随机任务队列时间间隔（小时）
    public int iRandQueueFlushCount = 0;             //! 刷新蓝月任务耗费的福卡数量
    public int iFinishRandQuestMoney = 0;            //! 蓝月任务完成的金币减免
    public List<DefaultPackageData> defaultPackageData = new List<DefaultPackageData>();//! 默认背包数据
    public List<BoxAwardData> defaultBoxAwardData = new List<BoxAwardData>();//! 默认宝箱得分数据
    public int iMaxItemCount = 0;//! 最大物品数量

    public List<RoleLevelData> RoleLevelDataCfg = new List<RoleLevelData>();//! 玩家等级数据

    /// <summary>
    /// Awards points only for distance beyond the previous best: each whole unit from
    /// nOldDistance+1 to nNewDistance inclusive adds its band score. For example, old 3 and new 5
    /// with bands 0–4 worth 1 and 5–10 worth 2 give 1 + 2 = 3. An equal or smaller new distance
    /// gives 0.
    /// </summary>
    public int Score(int nOldDistance, int nNewDistance)
    {
        if (nOldDistance >= nNewDistance)
        {
            //! 奖励分距离比历史小
            return 0;
        }

        int AwardScore = 0;
        int nDetla = nNewDistance - nOldDistance;
        for (int i = 0; i < nDetla; ++i)
        {
            int nCurDistance = nOldDistance + i + 1;
            AwardScore += GetScore(nCurDistance);
        }
        return AwardScore;
    }

    /// <summary>
    /// Both band bounds are inclusive and the first matching band in list order wins; a distance
    /// that falls in no band scores 0.
    /// </summary>
    int GetScore(int nDistance)
    {
        for (int i = 0; i < DistanceScoreCfg.Count; ++i)
        {
            if (nDistance <= DistanceScoreCfg[i].iMaxDistance && nDistance >= DistanceScoreCfg[i].iMinDistance)
            {
                return DistanceScoreCfg[i].iScore;
            }
        }
        return 0;
    }

    /// <summary>
    /// Linear search that returns the first entry with that level, or null if there is none.
    /// </summary>
    public RoleLevelData GetRoleLevelData(int nLevel)
    { 
        for(int i=0;i<RoleLevelDataCfg.Count;++i)
        {
            if( RoleLevelDataCfg[i].iLevel == nLevel)
            {
                return RoleLevelDataCfg[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Results come back through the refs. If the loop ends without setting them, for instance when
    /// no entry has iLevel at least nCurLevel, they keep the values the caller passed in.
    /// </summary>
    public void UpgradeLevel( int nCurLevel, int nCurExp, int nAddExp, ref int nNewLevel, ref int nNewExp )
    { 
        if( RoleLevelDataCfg.Count == 0 )
        {
            nNewLevel = nCurLevel;
            nNewExp = nCurExp;
            return;
        }
        RoleLevelData MaxLevelData = RoleLevelDataCfg[ RoleLevelDataCfg.Count - 1 ];
        // Already at the last entry's level with full experience: nothing changes and nAddExp is
        // discarded.
        if( MaxLevelData.iLevel == nCurLevel && MaxLevelData.iMaxExp == nCurExp )
        {
            nNewLevel = nCurLevel;
            nNewExp = nCurExp;
            return;
        }

        // 根据当前经验与增加经验确定最新等级
        int nTotalExp = nCurExp + nAddExp;
        // Walks the table from the first entry at or above nCurLevel, subtracting each level's cap
        // while the total exceeds it. With levels 1, 2, 3 capped at 100, 200, 300 (level 3 the
        // last), level 1 with 50 plus 300 gives 350−100 = 250, then 250−200 = 50, ending at level
        // 3 with 50. The carry-over follows list order, so it matches level order only when
        // entries are listed by ascending level.
        for( int i=0;i < RoleLevelDataCfg.Count; ++i )
        {
            // 找到当前等级
            if( RoleLevelDataCfg[i].iLevel >= nCurLevel )
            {
                if( nTotalExp > RoleLevelDataCfg[i].iMaxExp )
                { 
                    // 升级
                    nTotalExp = nTotalExp - RoleLevelDataCfg[i].iMaxExp;
                    // On the last level a surplus is clipped: the result is that level with
                    // experience equal to its cap.
                    if( RoleLevelDataCfg[i].iNextLevel == 0 )
                    {
                        // 满级
                        nNewLevel = RoleLevelDataCfg[i].iLevel;
                        nNewExp = RoleLevelDataCfg[i].iMaxExp;
                        break;
                    }
                }
                else if( nTotalExp == RoleLevelDataCfg[i].iMaxExp )
                { 
                    if( RoleLevelDataCfg[i].iNextLevel == 0 )
                    {
                        // 满级
                        nNewLevel = RoleLevelDataCfg[i].iLevel;
                        nNewExp = RoleLevelDataCfg[i].iMaxExp;
                        break;
                    }

                    nNewLevel = RoleLevelDataCfg[i].iNextLevel;
                    // Hitting the cap exactly moves to the next level with the experience starting
                    // again from zero.
                    nNewExp = 0;// 升级为下一级 经验清零
                    break;
                }
                else
                { 
                    // 当前等级
                    nNewLevel = RoleLevelDataCfg[i].iLevel;
                    nNewExp = nTotalExp;
                    break;
                }
            }
        }
        return;
    }
}

[Serializable]
public class DistanceScore
{
    public int iMinDistance = 0;
    /// <summary>
    /// With these defaults a band covers distances 0 and 1 and scores 0.
    /// </summary>
    public int iMaxDistance = 1;
    public int iScore = 0;
}

[Serializable]
public class RoleLevelData
{ 
    public int iLevel = 0;      // 等级
    public int iMaxExp = 0;    // 经验上限
    public int iScoreAdd = 0;  // 加分百分比参数
    public int iNextLevel = 0;  // 下一等级 0 满级
}

[Serializable]
public class DefaultPackageData
{
    public int iID = 0;
    public int iCount = 0;
}


[Serializable]
public class BoxAwardData
{
    public int iAwardID = 0;	//! 得分奖励ID
    public int iPercent = 0;	//! 宝箱区间最大值
    public int iMin = 0;        //! 宝箱区间下限
    public int iMax = 0;        //! 宝箱区间上限
}
