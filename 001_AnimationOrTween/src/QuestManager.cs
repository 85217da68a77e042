/*
 * Loads quest configuration from the "QuestDatabase" asset into main-line quests keyed by ID and a
 * list of random quests, then answers questions about quest chains. Main quests link to a
 * predecessor through nPreQuestID; those with predecessor 0 are chain origins, kept sorted in
 * m_QuestOriginConfig. Each quest that reaches an origin is mapped to it in m_QuestOrightFather,
 * which GetMainIndex uses to give a 1-based chain position. GetNextQuest finds a quest's successor
 * by scanning predecessors. Once setQuestFinishToLoop(true) is called, Update asks the quest
 * progress to refresh about once per second. The serializable config classes are the asset's rows;
 * the _EX classes hold the same values with numbers in SafeInt fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Values are set explicitly, so reordering members does not change the numbers stored in
    /// config rows.
    /// </summary>
    public enum QuestType
    {
        // 空 - 什么也不用做！
        QUEST_TYPE_NULL = 0,
        /// ///////////////////////////////////////////
        //礼物类型
        QUEST_TYPE_LEVEL = 1,// 到达等级
        QUEST_TYPE_GET_ROLE = 2, // 获得角色
        QUEST_TYPE_GET_PET_EGG = 3, // 获得宠物（蛋）
        QUEST_TYPE_PET_LEVEL = 4, // 宠物升级
        //////////////////////////////////
        QUEST_TYPE_USE_ITEM_ONCE = 5,        // 单一种类道具数量提升（道具使用次数）（使用多少次道具或每种道具分别使用多少次）
        QUEST_TYPE_CHECK_STAR = 6,                   // 检查器（明日之星）大光环达成星级	
        QUEST_TYPE_WEEKACTIVE_SCORE = 7,	//每周活动-积分为目标的
        QUEST_TYPE_VEHICLE = 8,
        QUEST_TYPE_VEHICLE_LEVEL = 9,
        QUEST_TYPE_CHECK_DEKARAON = 10,                       // 检查器（明日之星）大光环EX	
        QUEST_TYPE_WEEKACTIVE_COUNT = 11, //每周活动-任务为目标
        QUEST_TYPE_GAME_GOLD = 12,		//游戏中金币
        QUEST_TYPE_GAME_PEOPLE = 13,	//游戏中撞人数目
        QUEST_TYPE_GAME_SWAMM = 14,		//游戏中撞泥潭
        QUEST_TYPE_GAME_BOAR = 15,	//游戏中寿司障碍，樱桃音爆
        QUEST_TYPE_WEEKACTIVE_STAR = 16,	//每周活动-金色之星走得路程
        QUEST_TYPE_HATCH_EGG = 17,
        QUEST_TYPE_GAME_BLUE_STAR = 18,	//游戏中星星

    }

    public enum QuestStateType
    {
        QUEST_STATE_NULL    = 0, //状态空
        QUEST_STATE_DOING   = 1, //正在进行
        QUEST_STATE_FINISH  = 2, //已经完成
        QUEST_STATE_RECEIV  = 3, //领取过了
    }

    private static QuestManager s_Instance;
    // 是否初始化数据表
    private bool m_bIsInitialized = false;
    //刷新任务的时间
    private float m_FlushQuestTime = 0f;
    //是否开启刷新任务 刷新时间间隔1s
    private bool m_FinishToLoop = false;
    /// <summary>
    /// Update's refresh stays off until this is called with true.
    /// </summary>
    public void setQuestFinishToLoop(bool flag)
    {
        m_FinishToLoop = flag;
    }
    //主线任务原始配置表，用于做队列
    private List<int> m_QuestOriginConfig = new List<int>();
    //主线表 - 包含前置后置关系
    private Dictionary<int, QuestConfig_EX> m_QuestMainConfigs = new Dictionary<int, QuestConfig_EX>();
    
    //随机表
    private List<QuestRandConfig_EX> m_QuestRandConfigs = new List<QuestRandConfig_EX>();

    // 当前任务对应的父亲任务
    private Dictionary<int, int> m_QuestOrightFather = new Dictionary<int, int>();
    /// <summary>
    /// Filled from the common attributes in Start, which logs an error when the value is 0.
    /// </summary>
    private SafeInt iFinishRandQuestMoney = new SafeInt(0);

    public int GetFinishRandQuestMoney()
    {
        return iFinishRandQuestMoney.Value;
    }

    public static QuestManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = KernelManager.Instance().AddKernel<QuestManager>();
        }

        return s_Instance;
    }

    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    // Use this for initialization
    void Start()
    {
        // 读数据
        if (m_bIsInitialized == false)
        {
            QuestDataBase database = LoadAssetManager.Instance().GetDataBaseObj("QuestDatabase") as QuestDataBase;

            if (null == database)
            {
                Debug.LogError("queset null");
            }

            LoadQuestConfig(database);

            // 释放数据
            LoadAssetManager.Instance().ReleaseDBObj("QuestDatabase");

            iFinishRandQuestMoney.Value = Master.Instance().GetCommonAttribute().iFinishRandQuestMoney;

            if (iFinishRandQuestMoney.Value == 0)
            {
                Debug.LogError(string.Format("iFinishRandQuestMoney 0"));
            }
        }
    }

    // 加载数据表
    public void LoadQuestConfig(QuestDataBase database)
    {
        //任务配置表 或 原始id列表 为空
        if (null == database.questMain
            || null == m_QuestOriginConfig
            || null == m_QuestMainConfigs
            || null == database.questRand)
        {
            // Returns without clearing anything, so earlier data and the initialized flag stay as
            // they were.
            Debug.LogError(string.Format("load questconfig is null, 0={0},1={1}", null == database.questMain, null == database.questRand));
            return;
        }

        // Clearing all four collections makes a reload replace the data instead of merging with
        // it.
        m_QuestOriginConfig.Clear();
        m_QuestMainConfigs.Clear();
        m_QuestRandConfigs.Clear();

        m_QuestOrightFather.Clear();

        //加到数据表中
        foreach (QuestConfig itemData in database.questMain)
        {
            QuestConfig_EX data = new QuestConfig_EX();
            data.nQuestID = itemData.nQuestID;
            data.nPreQuestID = itemData.nPreQuestID;
            data.eQuestType = itemData.eQuestType;
            data.iQuestValue_1.Value = itemData.iQuestValue_1;
            data.iQuestValue_2.Value = itemData.iQuestValue_2;
            data.sQuestDescribe = itemData.sQuestDescribe;

            data.nQuestItemID = itemData.nQuestItemID;
            data.nQuestItemCount.Value = itemData.nQuestItemCount;

            // Add throws on a repeated nQuestID, so main quest IDs must be unique.
            m_QuestMainConfigs.Add(data.nQuestID, data);
        }

        //获取随机表的数据
        foreach (QuestRandConfig itemData in database.questRand)
        {
            QuestRandConfig_EX data = new QuestRandConfig_EX();
            data.nQuestID = itemData.nQuestID;
            data.eQuestType = itemData.eQuestType;
            data.iQuestValue_1.Value = itemData.iQuestValue_1;
            data.iQuestValue_2.Value = itemData.iQuestValue_2;
            data.sQuestDescribe = itemData.sQuestDescribe;

            data.nQuestItemID = itemData.nQuestItemID;
            data.nQuestItemCount.Value = itemData.nQuestItemCount;

            // Random quests keep database order in a list, so lookup by ID is a linear scan.
            m_QuestRandConfigs.Add(data);
        }

        //非后续的任务 为原始任务 从任务列表中获取相关的father任务
        foreach (var item in database.questMain)
        {
            // 添加原始任务id到列表
            if (item.nPreQuestID == 0)
            {
                // A separate pass is needed because GetQuestConfig below requires every main quest
                // to be in m_QuestMainConfigs already; an origin maps to itself.
                m_QuestOriginConfig.Add(item.nQuestID);
                m_QuestOrightFather.Add(item.nQuestID, item.nQuestID);
            }
            // 设定后续任务的对应的主线原始任务的关系
            else
            {
                // 第一个原始任务
                int originquestId = 0;

                // Walks predecessor links back to a quest whose nPreQuestID is 0, e.g. 3 → 2 → 1
                // (pre 0) gives origin 1. A missing predecessor stops with 0, and the step cap of
                // questMain.Count ends the walk if the links form a loop.
                int pre = item.nPreQuestID;
                // 至多查找主线任务总数步
                for (int count = 0; count < database.questMain.Count; count++)
                {
                    QuestConfig_EX config = GetQuestConfig(pre);
                    if (null == config)
                    {
                        break;
                    }
                    if (config.nPreQuestID == 0)
                    {
                        originquestId = config.nQuestID;
                        break;
                    }
                    pre = config.nPreQuestID;
                }
                
                // 找到了原始任务
                if (originquestId != 0)
                {
                    // Quests whose chain never reaches an origin get no entry, so GetQuestOriginID
                    // returns 0 for them.
                    m_QuestOrightFather.Add(item.nQuestID, originquestId);
                }
                // 原始任务配置数据有误,没有从非后续的主线任务中可以到达该任务
                else
                {
                    Debug.LogError(string.Format("main task{0} config pre error", item.nPreQuestID));
                }
            }
        }
        // 排下序【自增id进行排序，保证原始queque $[1，2，3,...]】
        m_QuestOriginConfig.Sort();

        // The origins were sorted just above, so queue order follows ascending ID rather than the
        // database row order.
        m_bIsInitialized = true;
        if (m_QuestMainConfigs.Count == 0)
        {
            Debug.Log("m_QuestMainConfigs's length is 0");
        }
    }

    // 取当前主线任务对应的原始任务id
    // 传入当前主任务id
    public int GetQuestOriginID(int nQuestID)
    {
        if (!m_QuestOrightFather.ContainsKey(nQuestID))
        {
            return 0;
        }
        return m_QuestOrightFather[nQuestID];
    }

    // 传入当前主任务id
    // 计算下一个主线任务id 通过从后续的任务循环查找
    public int GetNextQuest(int nCurTaskID)
    {
        // 0 is rejected with an error log and returns 0.
        if (nCurTaskID == 0)
        {
            Debug.LogError("next 0");
            return 0;
        }

        // Returns the first quest found whose predecessor is the current one; if several share a
        // predecessor, the winner depends on dictionary enumeration order. Returns 0 when none
        // follows.
        foreach (var kvp in m_QuestMainConfigs)
        {
            if (kvp.Value.nPreQuestID == nCurTaskID)
            {
                return kvp.Value.nQuestID;
            }
        }
        return 0;
    }
    public int GetMainQuestCount()
    {
        return m_QuestMainConfigs.Count;
    }

    public List<int> GetQueueOriginConfig()
    {
        // Returns the live list rather than a copy.
        return m_QuestOriginConfig;
    }

    // 获取当前主线任务是属于第几个任务
    // int 主线id
    // byte 主线任务队列中的序列
    public byte GetMainIndex(int iQuestID)
    {
        // For example, with origins [1, 5, 9] and a quest chained from 5, i is 1 and 2 is
        // returned. Returns 0 when the quest has no mapped origin in the queue.
        int nOriginId = Instance().GetQuestOriginID(iQuestID);
        for (byte i = 0; i < m_QuestOriginConfig.Count; ++i)
        {
            if (m_QuestOriginConfig[i] == nOriginId)
            {
                // Gui Label展示索引从1开始
                return ++i;
            }
        }

        // 没有找到为0
        return 0;
    }
    ///////////////////////////////////////////////


    // 返回随机任务列表
    public List<QuestRandConfig_EX> GetRandQuestConfigTable()
    {
        return m_QuestRandConfigs;
    }



    // 取 主线任务 - 数据
    public QuestConfig_EX GetQuestConfig(int nQuestID)
    {
        if (!m_QuestMainConfigs.ContainsKey(nQuestID))
        {
            return null;
        }
        return m_QuestMainConfigs[nQuestID];
    }



    // 取 随机任务 - 数据
    public QuestRandConfig_EX GetRandQuestConfig(int nQuestID)
    {
        // Linear scan that returns the first entry with a matching ID, or null.
        for (int i = 0; i < m_QuestRandConfigs.Count; i++)
        {
            if (nQuestID == m_QuestRandConfigs[i].nQuestID)
            {
                return m_QuestRandConfigs[i];
            }
        }

        return null;
    }

    void Update()
    {
        //刷新时间间隔1s
        if (m_FlushQuestTime < 1f)
        {
            // Adds up frame time until it reaches 1 s, then the next frame resets it and, if
            // enabled, refreshes. The timer keeps running while refresh is off.
            m_FlushQuestTime += Time.deltaTime;
        }
        else
        {
            m_FlushQuestTime = 0f;

            //是否开启刷新任务
            if (!m_FinishToLoop)
                return;

            // 刷新当前任务的状态 符合的任务为完成状态
            Master.Instance().GetQuestProgress().QuestUping();
        }
    }
} // end of QusetManager

//策划配置表结构
[System.Serializable]
public class QuestConfig
{
    public int nQuestID = 0;
    public int nPreQuestID = 0;           // 0为第一个，非0 继续
    public string sQuestDescribe = string.Empty;             // 描述

    ///////////////////////////////////////////////////////
    public QuestManager.QuestType eQuestType = QuestManager.QuestType.QUEST_TYPE_NULL;
    //fortype1 ：1角色，2宠物，3道具//最少1级，最多99级
    public int iQuestValue_1 = 0;
    public int iQuestValue_2 = 0;

    ///////////////////////////////////////////////////////
    public int nQuestItemID = 0;         // 完成任务，获得物品的id
    public int nQuestItemCount = 0;      // 完成任务，获得物品数量
}

// 随机任务
[System.Serializable]
public class QuestRandConfig
{
    public int nQuestID = 0;
    public string sQuestDescribe = string.Empty;             // 描述

    ///////////////////////////////////////////////////////
    public QuestManager.QuestType eQuestType = QuestManager.QuestType.QUEST_TYPE_NULL;
    public int iQuestValue_1 = 0;  // 最多70000
    public int iQuestValue_2 = 0;  // 最多100级
    
    ///////////////////////////////////////////////////////
    public int nQuestItemID = 0;         // 完成任务，获得物品的id
    public int nQuestItemCount = 0;      // 完成任务，获得物品数量
}


/// <summary>
/// Asset loaded by name in Start; LoadQuestConfig converts its two lists into the lookup tables.
/// </summary>
public class QuestDataBase : ScriptableObject
{
    public List<QuestConfig> questMain;
    public List<QuestRandConfig> questRand;
}



#region class QuestConfig_EX

// 计算任务配置表
public class QuestConfig_EX
{
    public int nQuestID = 0;
    public int nPreQuestID = 0;           // 0为第一个，非0 继续
    public string sQuestDescribe = string.Empty;             // 描述

    ///////////////////////////////////////////////////////
    public QuestManager.QuestType eQuestType = QuestManager.QuestType.QUEST_TYPE_NULL;
    public int nQuestItemID = 0;         // 完成任务，获得物品的id
    /// <summary>
    /// Filled from the matching QuestConfig fields in LoadQuestConfig.
    /// </summary>
    public SafeInt iQuestValue_1 = new SafeInt(0);
    public SafeInt iQuestValue_2 = new SafeInt(0);
    public SafeInt nQuestItemCount = new SafeInt(0);      // 完成任务，获得物品数量
}

// 随机任务
public class QuestRandConfig_EX
{
    public int nQuestID = 0;
    public string sQuestDescribe = string.Empty;             // 描述

    ///////////////////////////////////////////////////////
    public QuestManager.QuestType eQuestType = QuestManager.QuestType.QUEST_TYPE_NULL;
    public SafeInt iQuestValue_1 = new SafeInt(0);  // 最多70000
    public SafeInt iQuestValue_2 = new SafeInt(0);  // 最多100级

    ///////////////////////////////////////////////////////
    public int nQuestItemID = 0;         // 完成任务，获得物品的id
    public SafeInt nQuestItemCount = new SafeInt(0);      // 完成任务，获得物品数量
}
#endregion
