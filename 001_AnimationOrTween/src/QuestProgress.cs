/*
 * Tracks the player's quest progress in three lists: main-line quests in progress, main quests
 * whose reward was claimed, and randomly drawn side quests. The lists are mirrored in the local
 * database through LocalDataBaseHandle as they change. InitData loads them once and drops entries
 * with no config. It re-checks the player's current state for each quest, then tops up the board
 * until main plus random quests in progress reach four. Game events reach CompleteQuest, which
 * advances progress and sets state 2. ReceiveReward then grants the item, removes the quest,
 * advances the main line and refills empty slots. QuestUping calls Reset once the stored refresh
 * time has passed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Owns the in-memory quest lists; most callers reach them through InitData, CompleteQuest,
/// ReceiveReward and QuestUping rather than touching the lists directly.
/// </summary>
public class QuestProgress
{
    //玩家任务进度
    public class MainDoingQuest //主线任务
    {
        public int nQuestID;
        public byte nState;     //0.取消 1.进行 2.完成
        /// <summary>
        /// Progress counters compared with the config's two values in CanCompleteQuestState; which
        /// one moves depends on the quest type, e.g. level quests write only the second.
        /// </summary>
        public SafeInt iQuestValue_1  = new SafeInt(0);
        public SafeInt iQuestValue_2  = new SafeInt(0);
    }

    /// <summary>
    /// A random side quest in progress; it carries the same fields as a main quest plus the slot it
    /// occupies on the quest board.
    /// </summary>
    public class RandDoingQuest
    {
        public int nQuestID;
        public byte nState;
        /// <summary>
        /// Board slot; GetShowRandInfo sorts by it, CheckRandQuest resets values above the limit to
        /// 0, and new quests take the position passed to CheckAddRandTask.
        /// </summary>
        public byte nUIPos;
        public SafeInt iQuestValue_1  = new SafeInt(0);
        public SafeInt iQuestValue_2  = new SafeInt(0);
    }

    /// <summary>
    /// Set at the end of InitData so that later calls return without reloading or re-adding quests.
    /// </summary>
    private bool m_bLoadQuestData = false;
    /// <summary>
    /// IDs of main quests whose reward has been claimed; GetMainQuestState reports them as 3 so
    /// CheckMainQuest never adds them again.
    /// </summary>
    private List<int> m_mainQuestOver = new List<int>();

    /// <summary>
    /// Both in-progress lists share one board: every slot check adds their counts together against
    /// the limit.
    /// </summary>
    private List<MainDoingQuest> m_mainDoing = new List<MainDoingQuest>();
    private List<RandDoingQuest> m_randDoing = new List<RandDoingQuest>();

    /// <summary>
    /// Returns the live list itself, so anything a caller adds or removes changes the tracked
    /// progress without touching the database.
    /// </summary>
    public List<MainDoingQuest> MainDoingList
    {
        get { return m_mainDoing; }
    }

    public List<RandDoingQuest> RandDoingList
    {
        get { return m_randDoing; }
    }

    /// <summary>
    /// The nState a quest node is drawn for (0 cancelled, 1 in progress, 2 done). QuestNode shows
    /// the claim button for every state but eAllFinish, so eAllFinish is the in-progress value.
    /// </summary>
    public enum QuestNodeState
    {
        eAllFinish = 1,
    }

    //显示排序用的
    public class QuestShowInfo
    {
        /// <summary>
        /// Flattened row for the quest board; iQuestValue and iQuestValueConfig are the current and
        /// target numbers filled by GetDescTrans.
        /// </summary>
        public bool bMainTask = true;
        public int nQuestID;
        public int iQuestValue;
        public int iQuestValueConfig;
        public byte nState;
        public byte nUIPos;
        public int nQuestItemID;
        public int nQuestItemCount;
        public string desc=string.Empty;//描述
    }
    /// <summary>
    /// Reused buffers: each GetShow call clears and refills the same instance it returns, so a
    /// caller holding an earlier result sees it replaced.
    /// </summary>
    private List<QuestShowInfo> m_uishowRandInfo = new List<QuestShowInfo>();
    private List<QuestShowInfo> m_uishowMainInfo = new List<QuestShowInfo>();

    //初始化函数
    public void InitData()
    {
        // A second call would reload from the database and add quests again, so the flag stops it
        // here.
        if (m_bLoadQuestData == true)
        {
            return;
        }
        //1.如果解锁主线任务 检查主线是否有滞后
        //2.随机任务
        //3.最大值修改

        m_mainDoing = LocalDataBaseHandle.LoadMainQuestDoingFromDB();
        m_randDoing = LocalDataBaseHandle.LoadRandQuestDoingFromDB();
        m_mainQuestOver = LocalDataBaseHandle.LoadMainQuestOverFromDB();

        // Stale IDs are gathered first and removed after the loops, because removing from a list
        // while foreach walks it throws InvalidOperationException.
        List<int> listDeleteMain = new List<int>();
        List<int> listDeleteRand = new List<int>();
        List<int> listDeleteOver = new List<int>();

        // Claimed IDs whose config no longer exists are dropped from both the table and the list
        // below.
        foreach (int id in m_mainQuestOver)
        {
            QuestConfig_EX info = QuestManager.Instance().GetQuestConfig(id);
            if (info == null)
            {
                listDeleteOver.Add(id);
            }
        }

        //检查状态
        foreach (MainDoingQuest info in m_mainDoing)
        {
            QuestConfig_EX config = QuestManager.Instance().GetQuestConfig(info.nQuestID);
            if (config == null)
            {
                listDeleteMain.Add(info.nQuestID);
                continue;
            }

            // Re-checks the player's current state for this quest type, so a condition already
            // met, such as a role owned or a level reached, is credited through CompleteQuest to
            // every matching quest.
            AcceptCheckState(config.eQuestType,config.iQuestValue_1.Value,config.iQuestValue_2.Value);
        }

        //检查状态
        foreach (RandDoingQuest info in m_randDoing)
        {
            QuestRandConfig_EX config = QuestManager.Instance().GetRandQuestConfig(info.nQuestID);
            if (config == null)
            {
                listDeleteRand.Add(info.nQuestID);
                continue;
            }
            AcceptCheckState(config.eQuestType, config.iQuestValue_1.Value, config.iQuestValue_2.Value);
        }

        // DelDoingQuest removes the row from the database as well as every in-memory entry with
        // that ID.
        foreach (int questID in listDeleteMain)
        {
            DelDoingQuest(questID, true);
        }

        foreach (int questID in listDeleteRand)
        {
            DelDoingQuest(questID, false);
        }

        foreach (int questID in listDeleteOver)
        {
            LocalDataBaseHandle.HandleMainQuestOverFromDB(questID, SQLHandle.Delete);
            m_mainQuestOver.Remove(questID);
        }

        listDeleteMain = null;
        listDeleteRand = null;
        listDeleteOver = null;

        ////检测滞后
        CheckMainQuest(4);
        // Runs after CheckMainQuest has added missing quest-line heads and lagging quests; orders
        // the main list by the origin ID of each quest's line.
        MainQuestSort();

        // Positions above four are cleared before FillRandQuest draws random quests until main
        // plus random reach four or today's draw count hits its cap.
        CheckRandQuest(4);
        FillRandQuest(4);
        // Only set once loading, cleanup and top-up have all run.
        m_bLoadQuestData = true;
    }

    /// <summary>
    /// Orders main quests by their quest line's origin ID, looked up from QuestManager on every
    /// comparison, so quests of one line sort together by line.
    /// </summary>
    private void MainQuestSort()
    {
        m_mainDoing.Sort(delegate(MainDoingQuest info1, MainDoingQuest info2)
        {
            int originID1 = QuestManager.Instance().GetQuestOriginID(info1.nQuestID);
            int originID2 = QuestManager.Instance().GetQuestOriginID(info2.nQuestID);
            return originID1.CompareTo(originID2);
        });
    }

    /// <summary>
    /// Creates a main quest in state 1 with zero progress and inserts it in the database.
    /// AcceptCheckState then checks the config's condition against current player data, so a
    /// condition already met completes at once. That check feeds CompleteQuest, which scans every
    /// in-progress quest of the same type, not only this one.
    /// </summary>
    private void AddNewMainQuest(int iQuestID)
    {
        MainDoingQuest newQuest = new MainDoingQuest();
        newQuest.iQuestValue_1.Value = 0;
        newQuest.iQuestValue_2.Value = 0;
        newQuest.nQuestID = iQuestID;
        newQuest.nState = 1;
        m_mainDoing.Add(newQuest);
        LocalDataBaseHandle.HandleMainQuestDoing(newQuest, SQLHandle.Insert);
        
        //检查最新的主线任务是否要修改
        QuestConfig_EX config = QuestManager.Instance().GetQuestConfig(iQuestID);
        if (config == null)
        {
            // The quest stays in the list and table even without a config; only a log line marks
            // it.
            Debug.Log(string.Format("main={0},id={1} can not find", true, iQuestID));
        }
        else
        {
            AcceptCheckState(config.eQuestType, config.iQuestValue_1.Value, config.iQuestValue_2.Value);
        }

        MainQuestSort();
    }
    //定完随机后用的
    public List<QuestShowInfo> GetShowMainInfo()
    {
        // The list is rebuilt from scratch on every call from the current main quests.
        m_uishowMainInfo.Clear();
        foreach (MainDoingQuest info in m_mainDoing)
        {
            QuestConfig_EX config = QuestManager.Instance().GetQuestConfig(info.nQuestID);
            // A quest without config is left out of the board but stays in m_mainDoing.
            if (config == null)
            {
                Debug.Log(string.Format("add reward main={0},id={1} can not find", 1, info.nQuestID));
                continue;
            }
            QuestShowInfo newInfo = new QuestShowInfo();
            newInfo.bMainTask = true;
            newInfo.nQuestID = info.nQuestID;
            newInfo.nState = info.nState;
            newInfo.desc = config.sQuestDescribe;
            newInfo.nQuestItemID = config.nQuestItemID;
            newInfo.nQuestItemCount = config.nQuestItemCount.Value;
            // Main quests take their board position from QuestManager's main index; random quests
            // use their stored nUIPos instead.
            newInfo.nUIPos = QuestManager.Instance().GetMainIndex(newInfo.nQuestID);
            GetDescTrans(config.eQuestType, info.nState, config.iQuestValue_1.Value, config.iQuestValue_2.Value, info.iQuestValue_1.Value, info.iQuestValue_2.Value, ref newInfo);
            m_uishowMainInfo.Add(newInfo);
        }
        return m_uishowMainInfo;
    }
    //定完随机后用的
    public List<QuestShowInfo> GetShowRandInfo()
    {
        // Same rebuild as the main board, using the random-quest config table.
        m_uishowRandInfo.Clear();
        foreach (RandDoingQuest info in m_randDoing)
        {
            QuestRandConfig_EX config = QuestManager.Instance().GetRandQuestConfig(info.nQuestID);
            if (config == null)
            {
                Debug.Log(string.Format("add reward main={0},id={1} can not find", 0, info.nQuestID));
                continue;
            }
            QuestShowInfo newInfo = new QuestShowInfo();
            newInfo.bMainTask = false;
            newInfo.nQuestID = info.nQuestID;
            newInfo.nUIPos = info.nUIPos;
            newInfo.nState = info.nState;
            newInfo.desc = config.sQuestDescribe;
            newInfo.nQuestItemID = config.nQuestItemID;
            newInfo.nQuestItemCount = config.nQuestItemCount.Value;
            GetDescTrans(config.eQuestType, info.nState, config.iQuestValue_1.Value, config.iQuestValue_2.Value, info.iQuestValue_1.Value, info.iQuestValue_2.Value, ref newInfo);
            m_uishowRandInfo.Add(newInfo);
        }

        // Ascending by board slot; List.Sort is unstable, so quests sharing a slot, e.g. several
        // reset to 0, can come back in any order.
        m_uishowRandInfo.Sort(delegate(QuestShowInfo info1, QuestShowInfo info2) 
        {
            return info1.nUIPos.CompareTo(info2.nUIPos);
        });

        // Logging only: today's draw count and each row's ID, text and slot.
        Debug.Log(string.Format("quest doing count={0}", Master.Instance().GetPerpetualQuality().RandQuestDoingCount));
        for (int i = 0 ; i<m_uishowRandInfo.Count;i++)
        {
            Debug.Log(string.Format("id = {0},desc={1}, pos={2}",m_uishowRandInfo[i].nQuestID, m_uishowRandInfo[i].desc,m_uishowRandInfo[i].nUIPos));
        }

        return m_uishowRandInfo;
    }

    /// <summary>
    /// Picks the current and target numbers the board shows. Ownership-style quests show 0/1 while
    /// in progress and 1/1 otherwise. Other types use the second pair when the config's second
    /// value is non-zero, else the first. Example: a level quest with config (role 5, level 10) and
    /// progress value 2 of 7 shows 7/10; a clear-count quest with config (3, 0) and progress 2
    /// shows 2/3.
    /// </summary>
    private void GetDescTrans(QuestManager.QuestType eQuestType,byte nState, int iValue_1_conf, int iValue_2_conf,int iValue_1,int iValue_2,ref QuestShowInfo show)
    {
        switch (eQuestType)
        {
            case QuestManager.QuestType.QUEST_TYPE_GET_ROLE:
            case QuestManager.QuestType.QUEST_TYPE_GET_PET_EGG:
            case QuestManager.QuestType.QUEST_TYPE_CHECK_STAR: //检查关卡星星数量
            case QuestManager.QuestType.QUEST_TYPE_VEHICLE:
            case QuestManager.QuestType.QUEST_TYPE_HATCH_EGG:
                show.iQuestValueConfig = 1;
                // State 1 is in progress; every other state, including 2 (done), counts as 1 of 1.
                if (nState == 1)
                {
                    show.iQuestValue = 0;
                }
                else
                {
                    show.iQuestValue = 1;
                }
                break;
            default:
                // A zero second config value marks a single-value quest, so the first pair is
                // used.
                if (iValue_2_conf == 0)
                {
                    show.iQuestValue = iValue_1;
                    show.iQuestValueConfig = iValue_1_conf;
                }
                else
                {
                    show.iQuestValue = iValue_2;
                    show.iQuestValueConfig = iValue_2_conf;
                }
                break;

        }
    }

    //完成所有任务
    public void Reset()
    {
        // Starts a new random-quest day: sets the next refresh time and sets today's draw count to
        // the number of random quests still open. Those open quests thus count against the new
        // day's cap before FillRandQuest draws more.
        Master.PerpetualQuality info = Master.Instance().GetPerpetualQuality();
        info.NextRandQuestFlushTime = (int)GetFlushTime();
        // Reset to zero, then raised below by the number of open random quests; the byte cast
        // keeps only the low eight bits of the count.
        info.RandQuestDoingCount = 0;
        //今日已经做的任务也要增加数量
        info.RandQuestDoingCount += (byte)m_randDoing.Count;
        // FillRandQuest already persists the count per quest it adds; the two writes after it
        // store the refresh time and the final count.
        FillRandQuest(4);
        LocalDataBaseHandle.HandleMasterItem("NextRandQuestFlushTime", info.NextRandQuestFlushTime.ToString());
        LocalDataBaseHandle.HandleMasterItem("RandQuestDoingCount", info.RandQuestDoingCount.ToString());
    }

    /// <summary>
    /// Returns the Unix time of the next occurrence of the configured hour in local time. Example:
    /// at 21:30 with hour 5, today's 05:00 is -59400 s away, and adding 86400 gives 27000 s, i.e.
    /// 7.5 hours later. The hour must be 0 to 23, or the DateTime constructor throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private uint GetFlushTime()
    {
        uint time = (uint)Utility.GetUnixTimeStamp();//当前时间
        System.DateTime now = DateTime.Now;
        DateTime nextFlush = new DateTime(now.Year, now.Month, now.Day, Master.Instance().GetCommonAttribute().iRandQueueHour, 0, 0);
        TimeSpan sub = nextFlush - now;
        int nSeconds = (int)sub.TotalSeconds;
        // The target hour has passed today, so the same hour tomorrow is used instead.
        if (nSeconds < 0)
        {
            nSeconds += 24 * 60 * 60;
        }
        time = time + (uint)nSeconds;
        return time;
    }

    /// <summary>
    /// Triggers Reset once the stored refresh time is earlier than the current Unix time.
    /// </summary>
    public void QuestUping()
    {
        uint time = (uint)Utility.GetUnixTimeStamp();//当前时间
        if (Master.Instance().GetPerpetualQuality().NextRandQuestFlushTime < time)
        {
            Reset();
        }
    }

    /// <summary>
    /// Returns the stored state of a main quest in progress, 3 for a claimed one and 0 for an ID in
    /// neither list; CheckMainQuest adds only IDs that return 0.
    /// </summary>
    private byte GetMainQuestState(int nQuestID)
    {
        foreach (MainDoingQuest doingInfo in m_mainDoing)
        {
            if (doingInfo.nQuestID == nQuestID)
            {
                return doingInfo.nState;
            }
        }

        foreach (int overID in m_mainQuestOver)
        {
            if (overID == nQuestID)
            {
                return 3;
            }
        }
        return 0;
    }

    /// <summary>
    /// Looks only at random quests in progress; 0 means the ID is not on the board.
    /// </summary>
    private byte GetRankQuestState(int nQuestID)
    {
        foreach (RandDoingQuest doingInfo in m_randDoing)
        {
            if (doingInfo.nQuestID == nQuestID)
            {
                return doingInfo.nState;
            }
        }
        return 0;
    }

    /// <summary>
    /// Grants the configured item to the package, reports it to statistics and opens the reward
    /// popup on the hall UI. It returns true only after all three steps ran. A missing config
    /// returns false with nothing granted.
    /// </summary>
    private bool AddReward(int nQuestID, bool bMain)
    {
        GameObject hallObj = GameObject.Find("HallUI");
        // With no lobby object nothing is granted and the method reports failure, so
        // ReceiveReward keeps the quest.
        if (hallObj == null)
        {
            return false;
        }
        HallUI hallUI = hallObj.GetComponent<HallUI>();
        if (hallUI == null)
        {
            return false;
        }

        // Random and main rewards come from different config tables; the grant steps are the same
        // for both.
        if (bMain == false)
        {
            QuestRandConfig_EX config = QuestManager.Instance().GetRandQuestConfig(nQuestID);
            if (config == null)
            {
                Debug.Log(string.Format("add reward main={0},id={1} can not find", bMain,nQuestID));
                return false;
            }
            Master.Instance().GetPackage().UpdateItemCount(config.nQuestItemID, config.nQuestItemCount.Value);
            StatisticManager.Instance().ReportEvent_items(config.nQuestItemID, config.nQuestItemCount.Value, EStatGetWay.QuestAward);
            hallUI.OpenQAGetUI(config.nQuestItemID, config.nQuestItemCount.Value);
        }
        else
        {
            QuestConfig_EX config = QuestManager.Instance().GetQuestConfig(nQuestID);
            if (config == null)
            {
                Debug.Log(string.Format("add reward main={0},id={1} can not find", bMain, nQuestID));
                return false;
            }
            Master.Instance().GetPackage().UpdateItemCount(config.nQuestItemID, config.nQuestItemCount.Value);
            StatisticManager.Instance().ReportEvent_items(config.nQuestItemID, config.nQuestItemCount.Value, EStatGetWay.QuestAward);
            hallUI.OpenQAGetUI(config.nQuestItemID, config.nQuestItemCount.Value);
        }
        return true;
    }

    /// <summary>
    /// Removes a quest by ID: the database row through a throwaway object carrying only the ID,
    /// then every in-memory entry with that ID.
    /// </summary>
    private void DelDoingQuest(int questID, bool bMain)
    {
        //开始领取任务
        //删除正在进行的任务
        //根据是否类型
        if (bMain == false)
        {
            //随机
            LocalDataBaseHandle.HandleRandQuestDoing(new RandDoingQuest() { nQuestID = questID }, SQLHandle.Delete);
            m_randDoing.RemoveAll(p => p.nQuestID == questID);
        }
        else
        {
            //主线
            LocalDataBaseHandle.HandleMainQuestDoing(new MainDoingQuest() { nQuestID = questID }, SQLHandle.Delete);
            m_mainDoing.RemoveAll(p => p.nQuestID == questID);
        }
    }

    //先检查随机任务中不存在的，放到主线任务中
    //如果存在的，说明在当前任务线中，则删除
    //如果又不存在，则正常生成主线任务
    public void CheckMainQuest(int iLimiCount)
    {
        // The first pass adds the head of every quest line that is neither in progress nor
        // claimed, ignoring the slot limit. If main quests are not all known yet and the board has
        // free slots, a second pass fills them. It walks each line with nothing in progress and
        // adds its first unknown quest, using up one slot each.
        List<int> originIDForName = QuestManager.Instance().GetQueueOriginConfig();

        foreach (int originID in originIDForName)
        {
            if (GetMainQuestState(originID) == 0)
            {
                AddNewMainQuest(originID);
            }
        }
        // When every main quest is either in progress or claimed there is nothing left to add; the
        // test is for exact equality with QuestManager's count.
        int nOverCount = m_mainQuestOver.Count + m_mainDoing.Count;
        if (nOverCount == QuestManager.Instance().GetMainQuestCount())
        {
            return;
        }

        // Free slots are shared with random quests; e.g. 1 main and 2 random in progress under a
        // limit of 4 leave one slot.
        int nCount = m_mainDoing.Count + m_randDoing.Count;
        if (nCount >= iLimiCount)
        {
            return;
        }
        int nLeft = iLimiCount - nCount;

        List<int> nextQuest = new List<int>();
        //查找主线是否有滞后
        //查找是否可以列入滞后列表
        foreach (int originID in originIDForName)
        {
            // A line counts as lagging when none of the main quests in progress maps back to this
            // origin ID.
            bool bNotInProgress = true;

            foreach (MainDoingQuest mainDoingQuest in m_mainDoing)
            {
                int queueID = QuestManager.Instance().GetQuestOriginID(mainDoingQuest.nQuestID);
                if (originID == queueID)
                {
                    bNotInProgress = false;
                    break;
                }
            }
            if (bNotInProgress)
            {
                nextQuest.Add(originID);
            }
        }

        int nMainCount = QuestManager.Instance().GetMainQuestCount();

        foreach (int originID in nextQuest)
        {
            if (nLeft == 0)
            {
                break;
            }

            int nextQuestID = originID;
            // Follows the line with GetNextQuest for at most nMainCount steps, so a chain that
            // loops cannot spin forever. Example: chain 100→101→102 with 100 and 101 claimed; step
            // one finds 101 at state 3, step two adds 102. A next ID of 0 ends the line.
            for (int i = 0; i < nMainCount; i++)
            {
                nextQuestID = QuestManager.Instance().GetNextQuest(nextQuestID);
                if (nextQuestID == 0)
                {
                    break;
                }
                //检查对应标签的任务是否存在
                //检查任务是否已经存在
                if (GetMainQuestState(nextQuestID) == 0)
                {
                    nLeft--;
                    AddNewMainQuest(nextQuestID);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Picks a random quest by starting at a random table index and walking the whole table once,
    /// wrapping at the end. It returns the first ID that is neither nLastRandQuestID nor already in
    /// progress. Example: five configs starting at 3 visit 3, 4, 0, 1, 2. If no ID qualifies, or
    /// the table is empty, it returns 0.
    /// </summary>
    private int GetRandQuestID(int nLastRandQuestID)
    {
        List<QuestRandConfig_EX> configList = QuestManager.Instance().GetRandQuestConfigTable();
        // The int overload of Random.Range excludes its maximum, so the start index is always a
        // valid table index when the table has entries.
        int nRandIdx = UnityEngine.Random.Range(0, configList.Count);
        int nCount = 0;
        //随机起始位置
        for (int i = nRandIdx; nCount < configList.Count; i++, nCount++)
        {
            // Wraps the index back to the start; the separate counter, not i, ends the loop after
            // one full pass.
            if (i >= configList.Count)
            {
                i = 0;
            }
            int currrentQuestID = configList[i].nQuestID;
            if (nLastRandQuestID == currrentQuestID)// 不能上一个相同
            {
                continue;
            }

            bool bFind = false;
            foreach (RandDoingQuest doingInfo in m_randDoing)
            {
                if (doingInfo.nQuestID == currrentQuestID)
                {
                    bFind = true;
                    break;
                }
            }
            if (bFind == false)
            {
                return currrentQuestID;
            }
        }
        return 0;
    }

    //位置大于限制数量的任务位置归零
    public void CheckRandQuest(byte limitCount)
    {
        // Any slot above limitCount is set to 0 and saved, e.g. a slot of 5 with a limit of 4.
        foreach (RandDoingQuest doingInfo in m_randDoing)
        {
            if (doingInfo.nUIPos > limitCount)
            {
                doingInfo.nUIPos = 0;
                LocalDataBaseHandle.HandleRandQuestDoing(doingInfo, SQLHandle.Update);
            }
        }
    }

    /// <summary>
    /// Adds random quests one at a time until main plus random reach limitCount, with at most
    /// limitCount attempts. Each new quest gets slot limitCount + 1, 5 for a limit of 4. If today's
    /// cap is reached, CheckAddRandTask adds nothing and the loop runs out its attempts.
    /// </summary>
    public void FillRandQuest(byte limitCount)
    {
        for (int i = 0; i < limitCount; i++)
        {
            //如果谁第一个已经有限制数量的 跳出
            int nCount = m_mainDoing.Count + m_randDoing.Count;
            if (nCount >= limitCount)
            {
                break;
            }
            // Byte arithmetic: a limit of 255 would wrap this slot to 0.
            byte uiPos = limitCount;
            uiPos++;
            CheckAddRandTask(0, limitCount, uiPos);
        }
    }

    /// <summary>
    /// Moves a random quest to a new board slot and writes to the database only when the slot
    /// actually changes.
    /// </summary>
    public void SetRandQuestPos(int nQuestID,byte nPos)
    {
        foreach (RandDoingQuest doingInfo in m_randDoing)
        {
            if (doingInfo.nQuestID == nQuestID)
            {
                if (doingInfo.nUIPos == nPos)
                {
                    break;
                }
                doingInfo.nUIPos = nPos;
                LocalDataBaseHandle.HandleRandQuestDoing(doingInfo, SQLHandle.Update);
            }
        }
    }

    /// <summary>
    /// Adds one random quest when the board has a free slot and today's draw count is below the
    /// configured cap. Each draw raises and saves that count. The drawn ID excludes
    /// nLastRandQuestID, so a quest just claimed is not drawn again at once. AcceptCheckState then
    /// credits any condition the player already meets.
    /// </summary>
    public void CheckAddRandTask(int nLastRandQuestID,byte limitCount,byte uiPos)
    {
        int nCount = m_mainDoing.Count + m_randDoing.Count;
        if (nCount < limitCount && Master.Instance().GetPerpetualQuality().RandQuestDoingCount < Master.Instance().GetCommonAttribute().iRandQueueFlushCount)
        {
            RandDoingQuest newRandQuest = new RandDoingQuest();
            newRandQuest.iQuestValue_1.Value = 0;
            newRandQuest.iQuestValue_2.Value = 0;
            newRandQuest.nQuestID = GetRandQuestID(nLastRandQuestID);
            newRandQuest.nState = 1;
            newRandQuest.nUIPos = uiPos;
            m_randDoing.Add(newRandQuest);

            // Counted against today's cap right away, before the quest is even checked, so draws
            // made on refill use up the daily cap too.
            Master.Instance().GetPerpetualQuality().RandQuestDoingCount++;
            LocalDataBaseHandle.HandleMasterItem("RandQuestDoingCount", Master.Instance().GetPerpetualQuality().RandQuestDoingCount.ToString());
            LocalDataBaseHandle.HandleRandQuestDoing(newRandQuest, SQLHandle.Insert);

            //检查满足的条件
            QuestRandConfig_EX config = QuestManager.Instance().GetRandQuestConfig(newRandQuest.nQuestID);
            if (config == null)
            {
                Debug.Log(string.Format("main={0},id={1} can not find", false, newRandQuest.nQuestID));
            }
            else
            {
                AcceptCheckState(config.eQuestType, config.iQuestValue_1.Value, config.iQuestValue_2.Value);
            }
        }
    }

    /// <summary>
    /// Finds the hall UI object by name and asks it to refresh its quest board; without the object
    /// it returns quietly.
    /// </summary>
    private void NotifyHallUI()
    {
        GameObject hallObj = GameObject.Find("HallUI");
        if (null == hallObj)
        {
            return;
        }
        HallUI hallUI = hallObj.GetComponent<HallUI>();
        if (null != hallUI)
        {
            hallUI.QuestFlush();
        }
        else
        {
            Debug.Log("notify erroe");
        }
    }

    /// <summary>
    /// Claims a finished quest, which must be in state 2; any other state, or a failed reward
    /// grant, returns false and leaves everything as it was. A main claim records the ID as claimed
    /// and adds the next quest of its line. Both kinds then let CheckMainQuest fill lagging lines.
    /// Remaining slots get random quests, placed from uiPos upward, before the hall UI refreshes.
    /// </summary>
    public bool ReceiveReward(int nQuestID,bool bMain,byte LimitCount,byte uiPos)
    {
        if (bMain == false)
        {
            if (GetRankQuestState(nQuestID) == 2)
            {
                if (AddReward(nQuestID, bMain) == false)
                {
                    return false;
                }
                DelDoingQuest(nQuestID, bMain);
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (GetMainQuestState(nQuestID) == 2)
            {
                if (AddReward(nQuestID, bMain) == false)
                {
                    return false;
                }
                DelDoingQuest(nQuestID, bMain);

                //通过这个头给这个任务
                m_mainQuestOver.Add(nQuestID);
                LocalDataBaseHandle.HandleMainQuestOverFromDB(nQuestID, SQLHandle.Insert);

                int newID = QuestManager.Instance().GetNextQuest(nQuestID);
                if (newID != 0)
                {
                    AddNewMainQuest(newID);
                }
            }
            else
            {
                return false;
            }
        }
        
        CheckMainQuest(LimitCount);//检查主线任务的滞后 //如果上边过来的正好是限制随机完成的任务 则会检查生成主线任务 补充空位的任务

        //补充空位的任务 可能是下一个任务
        byte uipos = uiPos;

        // Only a random claim is passed as the quest to avoid, and only for the first draw; later
        // draws pass 0.
        int prepareQuestID = bMain ? 0 : nQuestID;

        for (byte i = 0; i < LimitCount; i++)
        {
        
            int nCount = m_mainDoing.Count + m_randDoing.Count;
            if (nCount >= LimitCount)
            {
                break;
            }
            CheckAddRandTask(prepareQuestID, LimitCount, uipos);
            prepareQuestID = 0;
            // The slot advances every iteration, even when CheckAddRandTask added nothing because
            // of the daily cap.
            uipos++; 
        }

        NotifyHallUI();
        return true;
    }

    //设置完成，弹框领取奖励
    public bool FinishQuest(int nQuestID)
    {
        // Moves a random quest from in progress (1) to done (2) and saves it; a quest found in any
        // other state returns false.
        foreach (RandDoingQuest doingInfo in m_randDoing)
        {
            if (doingInfo.nQuestID == nQuestID)
            {
                if (doingInfo.nState == 1)
                {
                    doingInfo.nState = 2;
                    LocalDataBaseHandle.HandleRandQuestDoing(doingInfo, SQLHandle.Update);
                }
                else
                {
                    return false;
                }
                break;
            }
        }
        
        NotifyHallUI();
        return true;
    }

    //临时 ，完成调试
    public bool DebugQuest(int nQuestID, bool bMain)
    {
        // Forces a quest of either kind from state 1 to 2 and saves it, leaving other states
        // alone; it returns true whether or not the ID was found.
        if (bMain == false)
        {
            foreach (RandDoingQuest doingInfo in m_randDoing)
            {
                if (doingInfo.nQuestID == nQuestID)
                {
                    if (doingInfo.nState == 1)
                    {
                        doingInfo.nState = 2;
                        LocalDataBaseHandle.HandleRandQuestDoing(doingInfo, SQLHandle.Update);
                    }
                    break;
                }
            }
        }
        else
        {
            foreach (MainDoingQuest doingInfo in m_mainDoing)
            {
                if (doingInfo.nQuestID == nQuestID)
                {
                    if (doingInfo.nState == 1)
                    {
                        doingInfo.nState = 2;
                        LocalDataBaseHandle.HandleMainQuestDoing(doingInfo, SQLHandle.Update);
                    }
                    break;
                }
            }
        }
        NotifyHallUI();
        return true;
    }

    //检查玩家当前状态来接的任务
    private void AcceptCheckState(QuestManager.QuestType nType,int value_1_config, int value_2_config)
    {
        // Reads the player's current data for the config's target ID and passes the result to
        // CompleteQuest. Level quests pass the current level; ownership quests pass 0 as the
        // second value. With 0 passed, CanCompleteQuestState completes them only when the config's
        // second value is also 0. Types not listed here are not checked on accept.
        switch (nType)
        {
            case QuestManager.QuestType.QUEST_TYPE_LEVEL:
            case QuestManager.QuestType.QUEST_TYPE_GET_ROLE:
                //检查等级
                RoleList roleList = Master.Instance().GetRoleList();
                // A role the player doesn't have yet gives no progress for either the level or the
                // ownership quest.
                RoleData roleData = roleList.GetRoleData(value_1_config);
                if (roleData == null)
                {
                    break;
                }
                if (nType == QuestManager.QuestType.QUEST_TYPE_GET_ROLE)//获得角色
                {
                    CompleteQuest(nType, value_1_config, 0);
                }
                else
                {
                    CompleteQuest(nType, value_1_config, roleData.iLevel.Value);
                }
                break;
            case QuestManager.QuestType.QUEST_TYPE_CHECK_STAR: //检查关卡星星数量
                // Star quests are credited only for an unlocked mission that has a record, using
                // that record's star count.
                if (Master.Instance().GetMissionRecords().IsMissionUnlocked(value_1_config))
                {
                    MissionRecords.Record record = Master.Instance().GetMissionRecords().GetMissionRecord(value_1_config);
                    if (record != null)
                    {
                        CompleteQuest(nType, value_1_config, record.iStars);
                    }
                }
                break;
            //特殊的部分
            case QuestManager.QuestType.QUEST_TYPE_VEHICLE:
                //检查坐骑，只要获得了就算完了
                if (MountManager.Instance().IsHaveMount(value_1_config))
                {
                    CompleteQuest(nType, value_1_config, 0);
                }
                break;
            case QuestManager.QuestType.QUEST_TYPE_VEHICLE_LEVEL:
                //检查坐骑等级
                MountInstance mount = MountManager.Instance().GetInstance(value_1_config);
                if (mount == null)
                {
                    break;
                }
                CompleteQuest(nType, value_1_config, mount.currentLevel.Value);
                break;
            case QuestManager.QuestType.QUEST_TYPE_HATCH_EGG:
                //检查宠物蛋
                if (Master.Instance().GetPetList().IsHatchPetEgg(value_1_config))
                {
                    CompleteQuest(nType, value_1_config, 0);
                }
                break;
            case QuestManager.QuestType.QUEST_TYPE_PET_LEVEL:
                //检查宠物等级
                PetInstanceData pet = Master.Instance().GetPetList().GetPetInstanceData(value_1_config);
                if (pet == null)
                {
                    break;
                }
                CompleteQuest(nType, value_1_config, pet.iLevel.Value);
                break;
            case QuestManager.QuestType.QUEST_TYPE_GET_PET_EGG:
                //检查是否获得宠物蛋
                if (Master.Instance().GetPetList().IsGetPetEgg(value_1_config))
                {
                    CompleteQuest(nType, value_1_config, 0);
                }
                break;
        }        
    }

    //任务完成任务接口
    public void CompleteQuest(QuestManager.QuestType nType, int value_1,int value_2 = 0)
    {
        // Applies one game event to every in-progress quest of the given type in both lists.
        // Progress is worked out on copies by CanCompleteQuestState, then stored back. A quest is
        // saved when it completes or its progress changes, and the hall UI is notified once at the
        // end if any quest was touched.
        bool bModify = false;
        foreach (MainDoingQuest doingInfo in m_mainDoing)
        {
            QuestConfig_EX config = QuestManager.Instance().GetQuestConfig(doingInfo.nQuestID);
            if (config == null)
            {
                Debug.Log(string.Format("主线任务ID = [{0}] cannot find", doingInfo.nQuestID));
                continue;
            }
            if (config.eQuestType != nType)
            {
                continue;
            }
            // Done quests keep their progress; further events of the same type no longer change
            // them.
            if(doingInfo.nState == 2)
            {
                continue;
            }

            // Snapshot of the stored progress, used below to tell whether this event changed
            // anything worth saving.
            int tmp0 = doingInfo.iQuestValue_1.Value;
            int tmp1 = doingInfo.iQuestValue_2.Value;

            int value_1_doing = doingInfo.iQuestValue_1.Value;
            int value_2_doing = doingInfo.iQuestValue_2.Value;

            bool bCanComplete = CanCompleteQuestState(nType,value_1,value_2,config.iQuestValue_1.Value,config.iQuestValue_2.Value,ref value_1_doing,ref value_2_doing);
            doingInfo.iQuestValue_1.Value = value_1_doing;
            doingInfo.iQuestValue_2.Value = value_2_doing;

            if (bCanComplete == true)
            {
                doingInfo.nState = 2;
                bModify = true;
                LocalDataBaseHandle.HandleMainQuestDoing(doingInfo, SQLHandle.Update);
            }
            // A quest that completes and also changes progress is written twice; the second write
            // stores the same row.
            if (tmp0 != doingInfo.iQuestValue_1.Value || tmp1 != doingInfo.iQuestValue_2.Value)
            {
                bModify = true;
                LocalDataBaseHandle.HandleMainQuestDoing(doingInfo, SQLHandle.Update);
            }
        }

        foreach (RandDoingQuest doingInfo in m_randDoing)
        {
            QuestRandConfig_EX config = QuestManager.Instance().GetRandQuestConfig(doingInfo.nQuestID);
            if (config == null)
            {
                Debug.Log(string.Format("随机任务ID = [{0}] cannot find", doingInfo.nQuestID));
                continue;
            }
            if (config.eQuestType != nType)
            {
                continue;
            }
            if (doingInfo.nState == 2)
            {
                continue;
            }
            
            int tmp0 = doingInfo.iQuestValue_1.Value;
            int tmp1 = doingInfo.iQuestValue_2.Value;

            int value_1_doing = doingInfo.iQuestValue_1.Value;
            int value_2_doing = doingInfo.iQuestValue_2.Value;
            bool bCanComplete = CanCompleteQuestState(nType, value_1, value_2, config.iQuestValue_1.Value, config.iQuestValue_2.Value, ref value_1_doing, ref value_2_doing);
            doingInfo.iQuestValue_1.Value = value_1_doing;
            doingInfo.iQuestValue_2.Value = value_2_doing;

            if (bCanComplete == true)
            {
                doingInfo.nState = 2;
                LocalDataBaseHandle.HandleRandQuestDoing(doingInfo, SQLHandle.Update);
                bModify = true;
            }
            if (tmp0 != doingInfo.iQuestValue_1.Value || tmp1 != doingInfo.iQuestValue_2.Value)
            {
                bModify = true;
                LocalDataBaseHandle.HandleRandQuestDoing(doingInfo, SQLHandle.Update);
            }
        }

        if (bModify == true)
        {
            NotifyHallUI();
        }
    }

    /// <summary>
    /// Applies one event to a quest's progress and reports whether its target is met. Count types
    /// add the event's value, e.g. config 5, progress 3, event 1 gives 4 and false; one more gives
    /// 5 and true. Total types replace progress with the reported value. Level types act only when
    /// the event's ID matches the config, e.g. config (pet 7, level 10) with event (7, 12) stores
    /// 12 and returns true. Ownership types must match both config values exactly.
    /// </summary>
    private bool CanCompleteQuestState(QuestManager.QuestType nType, int value_1,int value_2,int value_config_1,int value_config_2,ref int value_1_doing,ref int value_2_doing)
    {
        switch (nType)
        {
            case QuestManager.QuestType.QUEST_TYPE_CHECK_DEKARAON://通关副本
            case QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_COUNT://战斗指定次数
                //type = 1 value2 = ID 对应的数量
                value_1_doing += value_1;
                return value_1_doing >= value_config_1;
            case QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_SCORE://积分地牢中获得总积分达到一定值
            case QuestManager.QuestType.QUEST_TYPE_GAME_GOLD://获得金币
            case QuestManager.QuestType.QUEST_TYPE_GAME_PEOPLE://灵魂
            case QuestManager.QuestType.QUEST_TYPE_GAME_SWAMM://灰烬
            case QuestManager.QuestType.QUEST_TYPE_GAME_BOAR://蓝图
            case QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_STAR://积分地牢中完成指定兽种铺卡
            case QuestManager.QuestType.QUEST_TYPE_GAME_BLUE_STAR://蓝色星币
                value_1_doing = value_1;
                return value_1 >= value_config_1;
            case QuestManager.QuestType.QUEST_TYPE_LEVEL://到达等级
            case QuestManager.QuestType.QUEST_TYPE_PET_LEVEL:
            case QuestManager.QuestType.QUEST_TYPE_USE_ITEM_ONCE:
            case QuestManager.QuestType.QUEST_TYPE_CHECK_STAR:
            case QuestManager.QuestType.QUEST_TYPE_VEHICLE_LEVEL:
                if (value_1 == value_config_1)
                {
                    value_2_doing = value_2;
                    return value_2 >= value_config_2;
                }
                // An event for a different target ID leaves progress unchanged and falls through
                // to false.
                break;
            case QuestManager.QuestType.QUEST_TYPE_GET_ROLE:///获得该角色
            case QuestManager.QuestType.QUEST_TYPE_GET_PET_EGG:
            case QuestManager.QuestType.QUEST_TYPE_VEHICLE:
            case QuestManager.QuestType.QUEST_TYPE_HATCH_EGG:
                
                value_1_doing = value_1;
                value_2_doing = value_2;
                return value_1 == value_config_1 && value_2 == value_config_2;
        }
        // Types not listed here never complete and keep their progress untouched.
        return false;
    }

    /// <summary>
    /// Counts quests in state 2 across both lists, i.e. quests whose reward is waiting to be
    /// claimed.
    /// </summary>
    public int GetQuestCanRewardCount()
    {
        int count = 0;
        for (int i=0;i<m_mainDoing.Count;i++)
        {
            if (m_mainDoing[i].nState == 2)
            {
                count++;
            }
        }
        for (int i = 0; i < m_randDoing.Count; i++)
        {
            if (m_randDoing[i].nState == 2)
            {
                count++;
            }
        }
        return count;
    }

}
