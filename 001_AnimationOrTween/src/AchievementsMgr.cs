/*
 * Tracks achievement progress and reward claims at runtime. Start loads saved records from the
 * local database, and LoadData then merges them with the AchievementsDatabase asset, adding new
 * entries and dropping ones no longer configured. Each record sits in m_AchievementData under its
 * type and also in one of three lists chosen by its state. UpdateData and ReceiveReward move
 * records between those lists, save each change and refresh HallUI when it is in the scene.
 * SortList orders the lists with the comparison that Start attaches.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsMgr : MonoBehaviour
{
    /// <summary>
    /// 成就类型
    /// </summary>
    public enum AchievementsType
    {
        ACH_TYPE_NULL           = 0,
        ACH_TYPE_ROLE           = 1,//角色
        ACH_TYPE_PETS           = 2,//幸运宠物
        ACH_TYPE_HORSE          = 3,//马厩
        ACH_TYPE_RUNDISTANCE    = 4,//跑步里程
        ACH_TYPE_GOLD           = 5,//金币
        ACH_TYPE_STARS          = 6,//拾星者
        ACH_TYPE_RIDING         = 7,//骑手
        ACH_TYPE_USEITEM        = 8,//道具狂
        ACH_TYPE_MISSION        = 9,//完成任务
        ACH_TYPE_WEEKBATTLE     = 10,//周挑战
        ACH_TYPE_MUSHROOM       = 11,//蘑菇孢子
        ACH_TYPE_VILLAIN        = 12,//除恶务恶

        ACH_TYPE_MAX            = 13,
    }

    /// <summary>
    /// Operations queued in LoadData and passed to HandleAchievementsInsert; this file queues only
    /// inserts and deletes.
    /// </summary>
    public enum DBCommond
    {
        DB_INSERT_ACHIEVEMENTS = 0,
        DB_DELET_ACHIEVEMENTS = 1,
        DB_UPDATE_ACHIEVEMENTS = 2,
    }

    private static AchievementsMgr s_Instance = null;
    private bool m_bIsInitialized = false;

    /// <summary>
    /// Keyed by type; holds records loaded from the local database plus any added from config, each
    /// carrying its saved progress and state.
    /// </summary>
    public Dictionary<AchievementsType, List<AchievementsData>> m_AchievementData;

    /// <summary>
    /// m_SortList holds NOT_FINISH records, m_SortListFinish holds FINISH ones and
    /// m_SortListReceive holds RECEIVE ones; LoadData fills them, and UpdateData and ReceiveReward
    /// move records between them.
    /// </summary>
    public List<AchievementsData> m_SortList;
    public List<AchievementsData> m_SortListFinish;
    public List<AchievementsData> m_SortListReceive;
    /// <summary>
    /// Sorting goes through AchievementsData.CompareTo, so the order comes from the comparison
    /// attached in Start (type, then ID).
    /// </summary>
    public void SortList()
    {
        m_SortListFinish.Sort();
        m_SortList.Sort();
        m_SortListReceive.Sort();
    }
    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    /// <summary>
    /// Created through KernelManager on the first call and cached in s_Instance afterwards.
    /// </summary>
    public static AchievementsMgr Instance()
    {
        if (s_Instance == null)
            s_Instance = KernelManager.Instance().AddKernel<AchievementsMgr>();

        return s_Instance;
    }
    /// <summary>
    /// 成就数据更新方法
    /// </summary>
    /// <param name="eType">成就种类</param>
    /// <param name="iNumber">更新次数</param>
    public void UpdateData(AchievementsType eType, int iNumber)
    {
        // Only real categories are accepted; NULL (0) and MAX (13) are bounds, not types.
        if((eType <= AchievementsType.ACH_TYPE_NULL) || (eType >= AchievementsType.ACH_TYPE_MAX))
        {
            Debug.LogError("eType error");
            return;
        }
        List<AchievementsData> ListTemp = m_AchievementData[eType];
        if (ListTemp == null)
        {
            Debug.LogError("ListTemp == null");
            return;
        }
        
        bool bIsUpdate = false;
        for (int i = 0; i < ListTemp.Count; i++)
        {
            // Progress only rises, because the new count is written only when it exceeds the
            // stored one. Example: with progress 3 and target 5, a call with 6 sets progress to 6,
            // sets the state to FINISH and moves the record to m_SortListFinish; a later call with
            // 2 changes nothing and saves nothing.
            if (ListTemp[i].iFinishNumber.Value < iNumber)
            {
                ListTemp[i].iFinishNumber.Value = iNumber;
                bIsUpdate = true;
            }

            // The NOT_FINISH check keeps records that are already finished or claimed from being
            // added to the finish list again.
            if ((ListTemp[i].iFinishNumber.Value >= ListTemp[i].iNumber.Value)
                && (ListTemp[i].IsFinish == AchievementsData.RewardState.REWARD_TYPE_NOT_FINISH))
            {
                ListTemp[i].IsFinish = AchievementsData.RewardState.REWARD_TYPE_FINISH;
                m_SortListFinish.Add(ListTemp[i]);
                m_SortList.Remove(ListTemp[i]);
                bIsUpdate = true;

                // HallUI is looked up by name each time a record finishes so its quest display
                // refreshes; when it is absent, the refresh is skipped.
                GameObject obj = GameObject.Find("HallUI");

                if (obj != null)
                {
                    HallUI kUI         = obj.GetComponent<HallUI>();
                    kUI.QuestFlush();
                }
            }

            // Each record is saved on its own, and only when its progress or state changed in this
            // pass.
            if(bIsUpdate)
            {
                LocalDataBaseHandle.HandleAchievementsDB(ListTemp[i], SQLHandle.Update);
            }

            // Resetting the flag stops one record's change from triggering saves for the records
            // after it.
            bIsUpdate = false;

        }
    }

    /// <summary>
    /// Sums over every real type, 1 through 12; OnButtonReceive in AchievementsNode treats 0 as
    /// nothing left to claim.
    /// </summary>
    public int GetReceiveNum()
    {
        int iNum = 0;

        for(int i = 1; i < (int)AchievementsType.ACH_TYPE_MAX; i++)
        {
            iNum += GetReceiveNumType((AchievementsType)i);
        }

        return iNum;
    }

    /// <summary>
    /// Counts records in FINISH state, meaning finished but not yet claimed; the dictionary indexer
    /// throws KeyNotFoundException if the type has no entry.
    /// </summary>
    public int GetReceiveNumType(AchievementsType eType)
    {
        int iNum = 0;

        List<AchievementsData> ListTemp = m_AchievementData[eType];

        for(int i = 0; i < ListTemp.Count; i++)
        {
            if(ListTemp[i].IsFinish == AchievementsData.RewardState.REWARD_TYPE_FINISH)
            {
                iNum++;
            }
        }
        return iNum;
    }

    public bool ReceiveReward(AchievementsType eType, int iID)
    {
        AchievementsData data = m_AchievementData[eType].Find((AchievementsData temp) =>
        {
            return (temp.AchievementsID == iID);
        });

        // Only a finished, unclaimed record can be claimed, so a second claim of the same record
        // returns false without granting anything.
        if(data.IsFinish != AchievementsData.RewardState.REWARD_TYPE_FINISH)
        {
            Debug.LogError("该成就不是完成未领取状态，成就状态:" + data.IsFinish);
            return false;
        }

        // The reward is granted and reported before the state changes; the new state is then saved
        // and the record moved from the finish list to the receive list.
        Master.Instance().GetPackage().UpdateItemCount(data.RewardItemID.Value, data.RewardNum.Value);
        StatisticManager.Instance().ReportEvent_items(data.RewardItemID.Value, data.RewardNum.Value, EStatGetWay.AchievementsGet); 

        data.IsFinish = AchievementsData.RewardState.REWARD_TYPE_RECEIVE;

        LocalDataBaseHandle.HandleAchievementsDB(data, SQLHandle.Update);

        m_SortListFinish.Remove(data);
        m_SortListReceive.Add(data);

        // Without HallUI the claim still counts as done and returns true; the false returned
        // further down comes after the reward was already granted and saved.
        GameObject obj = GameObject.Find("HallUI");
        if (obj == null)
        {
            return true;
        }
        HallUI kUI = obj.GetComponent<HallUI>();
        if (kUI == null)
        {
            return false;
        }

        kUI.QuestFlush();
        kUI.OpenQAGetUI(data.RewardItemID.Value, data.RewardNum.Value);
        return true;

    }

    // Use this for initialization
    void Start()
    {
        // The flag guards against initializing twice and is set only after loading has finished.
        if (!m_bIsInitialized)
        {
            m_SortList = new List<AchievementsData>();
            if(m_SortList == null)
            {
                Debug.LogError("m_SortList == null");
                return;
            }
            m_SortListFinish = new List<AchievementsData>();
            if (m_SortListFinish == null )
            {
                Debug.LogError("m_SortListFinishs == null");
                return;
            }
            m_SortListReceive = new List<AchievementsData>();
            if (m_SortListReceive == null)
            {
                Debug.LogError("m_SortListReceive == null");
                return;
            }
            // Saved records must be loaded before LoadData, which looks up each configured entry
            // in this dictionary by type.
            m_AchievementData = LocalDataBaseHandle.LoadAchievementsDB();
            if (m_AchievementData == null)
            {
                Debug.LogError("m_AchievementData == null");
                return;
            }
            AchievementsDatabase DB = LoadAssetManager.Instance().GetDataBaseObj("AchievementsDatabase") as AchievementsDatabase;
            LoadData(DB);
            // The config asset is released once its contents have been copied into the records.
            LoadAssetManager.Instance().ReleaseDBObj("AchievementsDatabase");
            m_bIsInitialized = true;

            // List sorting goes through this comparison, so SortList orders by type and then ID
            // only after this line has run.
            AchievementsData.SEvent.SrotFunEvent += SortEvent.IsFinishSort;

        }
    }
	
    /// <summary>
    /// Merges the config asset into the saved records. Config text, target and reward overwrite the
    /// saved values, while progress and state are kept. A config entry with no saved record becomes
    /// a new NOT_FINISH record with zero progress and queues an insert.
    /// </summary>
    void LoadData(AchievementsDatabase db)
    {
        if (db == null)
        {
            return;
        }

        if (db.Achievements.Count > 0)
        {
            List<KeyValuePair<DBCommond, AchievementsData>> AchievementsDBCommond = new List<KeyValuePair<DBCommond, AchievementsData>>();
            for (int i = 0; i < db.Achievements.Count; i++)
            {
                // A config type missing from the dictionary stops the whole merge before any
                // commands are submitted.
                if(!m_AchievementData.ContainsKey(db.Achievements[i].eAchievementsType))
                {
                    Debug.LogError("m_AchievementData Key error Key:" + db.Achievements[i].eAchievementsType);
                    return;
                }

                List<AchievementsData> ListTemp = m_AchievementData[db.Achievements[i].eAchievementsType];

                AchievementsData temp = ListTemp.Find((AchievementsData event_temp) =>
                {
                    return ((event_temp.AchievementsID == db.Achievements[i].AchievementsID) &&
                        (event_temp.eAchievementsType == db.Achievements[i].eAchievementsType));
                });

                if (temp != null)
                {
                    temp.iNumber.Value = db.Achievements[i].iNumber;
                    temp.AchievementsName = db.Achievements[i].AchievementsName;
                    temp.AchievementsDesc = db.Achievements[i].AchievementsDesc;
                    temp.RewardItemID.Value = db.Achievements[i].RewardItemID;
                    temp.RewardNum.Value = db.Achievements[i].RewardNum;
                }
                else
                {
                    AchievementsData data = new AchievementsData();
                    data.AchievementsID         = db.Achievements[i].AchievementsID;
                    data.eAchievementsType      = db.Achievements[i].eAchievementsType;
                    data.iFinishNumber.Value    = 0;
                    data.iNumber.Value          = db.Achievements[i].iNumber;
                    data.AchievementsName       = db.Achievements[i].AchievementsName;
                    data.AchievementsDesc       = db.Achievements[i].AchievementsDesc;
                    data.RewardItemID.Value     = db.Achievements[i].RewardItemID;
                    data.RewardNum.Value        = db.Achievements[i].RewardNum;
                    data.IsFinish               = AchievementsData.RewardState.REWARD_TYPE_NOT_FINISH;

                    ListTemp.Add(data);

                    AchievementsDBCommond.Add(new KeyValuePair<DBCommond, AchievementsData>(DBCommond.DB_INSERT_ACHIEVEMENTS, data));
                }
            }
            //清除
            for (int i = 1; i < (int)AchievementsType.ACH_TYPE_MAX; i++)
            {
                // In this second pass, each saved record whose type and ID no longer appear in
                // config is queued for deletion and removed; every other record is filed into the
                // state list that matches its IsFinish.
                List<AchievementsData> list = m_AchievementData[(AchievementsType)i];
                for(int Subscript = 0; Subscript < list.Count; Subscript++)
                {
                    AchievementsConfig temp = db.Achievements.Find((AchievementsConfig event_temp) =>
                    {
                        return ((event_temp.AchievementsID == list[Subscript].AchievementsID) &&
                        (event_temp.eAchievementsType == list[Subscript].eAchievementsType));
                    });

                    if (temp == null)
                    {
                        AchievementsDBCommond.Add(new KeyValuePair<DBCommond, AchievementsData>(DBCommond.DB_DELET_ACHIEVEMENTS, list[Subscript]));
                        list.Remove(list[Subscript]);
                        // Removing shifts the next record into this index, and stepping back keeps
                        // it from being skipped: with [A, B, C] and B removed at index 1, C moves
                        // to index 1 and is checked next.
                        Subscript--;
                    }
                    else
                    {
                        if(list[Subscript].IsFinish == AchievementsData.RewardState.REWARD_TYPE_NOT_FINISH)
                        {
                            m_SortList.Add(list[Subscript]);
                        }
                        else if (list[Subscript].IsFinish == AchievementsData.RewardState.REWARD_TYPE_RECEIVE)
                        {
                            m_SortListReceive.Add(list[Subscript]);
                        }
                        else if (list[Subscript].IsFinish == AchievementsData.RewardState.REWARD_TYPE_FINISH)
                        {
                            m_SortListFinish.Add(list[Subscript]);
                        }
                    }
                }
            }

            // Inserts and deletes from both passes are handed over together in one call.
            LocalDataBaseHandle.HandleAchievementsInsert(AchievementsDBCommond);
        }
        else
        {
            // With no configured achievements, all records are dropped from memory and no delete
            // commands are queued for them.
            m_AchievementData.Clear();
        }
    }
}
