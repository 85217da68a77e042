/*
 * Keeps per-mission progress in a list where each record's position is its mission index. It loads
 * from the local database on construction, and creates and inserts record 0 when nothing is saved.
 * The list length is the unlock count, so a mission is unlocked exactly when its index is below
 * Count. Unlocking appends a Record, inserts it into the database and sets the current and
 * unlocked mission IDs on Master. UpdateRecord merges a finished run into a record and then tries
 * to unlock the next mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionRecords 
{
    public class Record
    {
        /// <summary>
        /// Set to the record's list position when the record is created.
        /// </summary>
        public int iIndex;  // 流水号

        public int iStars;  // 关卡星星数量 0，1，2，3
        public bool bIsFirstTaskDone = false;  // 该关卡任务是否已完成
        public bool bIsSecondTaskDone = false;  // 该关卡任务是否已完成
        public bool bIsThirdTaskDone = false;  // 该关卡任务是否已完成

        public int iDistance; // 该关卡行走最远距离
    }


    private List<Record> m_records;

    public MissionRecords()
    {
        m_records = LocalDataBaseHandle.LoadRecordFromDB();
        if (m_records.Count == 0)
        {
            Record tmp = new Record();
            tmp.iIndex = 0;
            m_records.Add(tmp);

            LocalDataBaseHandle.HandleRecordItem(m_records[m_records.Count - 1], SQLHandle.Insert);
        }
    }
    /// <summary>
    /// An out-of-range index is logged and returns null, so callers must handle null.
    /// </summary>
    public Record GetMissionRecord(int iMissionIndex)
    {
        if (iMissionIndex < 0 || iMissionIndex >= m_records.Count)
        {
            Debug.LogError("Error - GetMissionRecord, index = " + iMissionIndex + "!");
            return null;
        }
        return m_records[iMissionIndex];
    }
    /// <summary>
    /// 解锁新的城市
    /// </summary>
    public void UnlockNewMission()
    {
        // The next mission to unlock always has index Count. This path refuses any config whose
        // star cost is zero or less, and it does not compare the player's stars against that cost.
        int iMissionindex = this.m_records.Count;

        MissionConfig config = MissionManager.Instance().GetMissionConfig(iMissionindex);

        if (config.iUnlockStars <= 0)
        {
            Debug.LogError("UnlockNewMission Error 2!");
            return;
        }
        //解锁新城市
        Record tmp = new Record();
        tmp.iIndex = this.m_records.Count;
        this.m_records.Add(tmp);

        Master.Instance().CurMissionID = iMissionindex;

        LocalDataBaseHandle.HandleRecordItem(m_records[m_records.Count - 1], SQLHandle.Insert);
        Master.Instance().GetPerpetualQuality().UnlockMissionID = iMissionindex;
    }
    /// <summary>
    /// 更新关卡记录
    /// </summary>
    /// <param name="iMissionIndex"></param>
    /// <param name="iStars"></param>
    /// <param name="iDistance"></param>
    public void UpdateRecord(int iMissionIndex, int iStars, int iDistance, bool bIsFirstTaskDone, bool bIsSecondTaskDone, bool bIsThirdTaskDone)
    {
        if (iMissionIndex < 0 || iMissionIndex >= m_records.Count)
        {
            Debug.LogError("Error - UpdateRecord, index = " + iMissionIndex + "!");
            return;
        }
        bool bRecordChanged = false;
        // Stars and distance only ever rise. A task flag, once true, is never reset. A flag that
        // is still false marks the record changed even when the new value is also false, so the
        // database update then runs anyway.
        if (m_records[iMissionIndex].iStars < iStars)
        {
            m_records[iMissionIndex].iStars = iStars;
            bRecordChanged = true;
        }

        if (!m_records[iMissionIndex].bIsFirstTaskDone)
        {
            m_records[iMissionIndex].bIsFirstTaskDone = bIsFirstTaskDone;
            bRecordChanged = true;
        }

        if (!m_records[iMissionIndex].bIsSecondTaskDone)
        {
            m_records[iMissionIndex].bIsSecondTaskDone = bIsSecondTaskDone;
            bRecordChanged = true;
        }

        if (!m_records[iMissionIndex].bIsThirdTaskDone)
        {
            m_records[iMissionIndex].bIsThirdTaskDone = bIsThirdTaskDone;
            bRecordChanged = true;
        }

        if (m_records[iMissionIndex].iDistance < iDistance)
        {
            m_records[iMissionIndex].iDistance = iDistance;
            bRecordChanged = true;
        }

        // 达成该城市获得星星的最大数量,更新任务进度
        Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_CHECK_STAR, iMissionIndex, m_records[iMissionIndex].iStars);

        if (bRecordChanged)
            LocalDataBaseHandle.HandleRecordItem(m_records[iMissionIndex], SQLHandle.Update);

        // When every configured mission already has a record, there is nothing left to unlock.
        if (m_records.Count == MissionManager.Instance().GetMissionConfigs().Count)
        {
            return;
        }

        int iUnlockIndex = m_records.Count;
        // The check uses the newest unlocked mission, the last record, which need not be the
        // mission just updated. Unlocking stops while that mission has zero stars.
        if (m_records[m_records.Count - 1].iStars <= 0)
        {
            return;
        }

        MissionConfig config = MissionManager.Instance().GetMissionConfig(iUnlockIndex);
        if (null != config)
        {
            if (0 == config.iUnlockStars)
            {
                //解锁新城市
                Record tmp = new Record();
                tmp.iIndex = this.m_records.Count;
                this.m_records.Add(tmp);

                Master.Instance().CurMissionID = iUnlockIndex;

                LocalDataBaseHandle.HandleRecordItem(m_records[m_records.Count - 1], SQLHandle.Insert);

                Master.Instance().GetPerpetualQuality().UnlockMissionID = iUnlockIndex;
            }
            else
            {
                // For example, records with 3, 2 and 1 stars total 6. A config needing 5 stars
                // unlocks mission index 3.
                int iTotalStars = 0;
                for (int i = 0; i < m_records.Count; i++)
                {
                    iTotalStars += m_records[i].iStars;
                }
                if (iTotalStars >= config.iUnlockStars)
                {
                    //解锁新城市
                    Record tmp = new Record();
                    tmp.iIndex = this.m_records.Count;
                    this.m_records.Add(tmp);

                    Master.Instance().CurMissionID = iUnlockIndex;

                    LocalDataBaseHandle.HandleRecordItem(m_records[m_records.Count - 1], SQLHandle.Insert);

                    Master.Instance().GetPerpetualQuality().UnlockMissionID = iUnlockIndex;
                }
            }
        }
    }

    /// <summary>
    /// Unlocked exactly when the index falls within the existing records.
    /// </summary>
    public bool IsMissionUnlocked(int iMissionIndex)
    {
        // 下标越界返回false，否则返回true
        if (iMissionIndex < 0 || iMissionIndex >= m_records.Count)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 得到已经解锁的城市的总星星数
    /// </summary>
    /// <returns></returns>
    public int GetTotalStars()
    {
        int total = 0;
        for (int i = 0; i < m_records.Count; ++i)
            total += m_records[i].iStars;

        return total;
    }

    /// <summary>
    /// Each unlocked mission allows at most 3 stars, so 4 records give 12.
    /// </summary>
    public int GetAllStageStars()
    {
        return m_records.Count * 3;
    }

    /// <summary>
    /// Returns 0 both for a single record and for an empty list.
    /// </summary>
    public int GetMaxMissionIndex()
    {
        if(m_records.Count > 0)
        {
            return m_records.Count - 1;
        }
        return 0;
    }
}
