/*
 * Holds the mission configuration list and the per-mission one-key unlock entries in a singleton
 * component that is created on first use. Instance adds the component through KernelManager the
 * first time it is called. Start loads the MissionDatabase asset, copies it in through
 * LoadMissionConfig and releases the asset, unless LoadMissionConfig was already called.
 * GetMissionConfig indexes missions by their position in the list.
 */
using UnityEngine;

using System.Collections.Generic;

public class MissionManager : MonoBehaviour
{
    // 单例模式
    private static MissionManager s_Instance;

    private bool m_bIsInitialized = false;
    //描述关卡占领或关卡解锁信心
    private List<MissionConfig> m_MissionConfigs = new List<MissionConfig>();
    
    //是否用魅力值可以一键解锁
    private List<MissionOnekeyUnlock_EX> m_MissionOnekeyUnlocks = new List<MissionOnekeyUnlock_EX>();

    public static MissionManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = KernelManager.Instance().AddKernel<MissionManager>();       
        }
        return s_Instance;
    }

    public MissionOnekeyUnlock_EX GetMissionOnekeyUnlock( int iMissionIndex )
    {
        // Linear search on iMissionID; returns null when no entry exists for that mission.
        return m_MissionOnekeyUnlocks.Find(a=>a.iMissionID==iMissionIndex);
    }

    // 返回关卡信息
    public List<MissionConfig> GetMissionConfigs() { return m_MissionConfigs; }

    // 读取关卡是否是大地图信息
    public List<int> GetLargeMissions()
    {
        // Returns list positions of missions that need more than zero stars to unlock. For
        // example, configs with iUnlockStars 0, 3, 5 yield [1, 2].
        List<int> largeMissions = new List<int>();
        for (int i = 0; i < m_MissionConfigs.Count; ++i)
        {
            if (m_MissionConfigs[i].iUnlockStars > 0)
            {
                largeMissions.Add(i);
            }
        }
        return largeMissions;
    }

    // 是否初始化完成
    public bool IsInitialized() { return m_bIsInitialized; }

    // 初始化
    public void LoadMissionConfig(MissionConfigDatabase database) 
    {
        m_MissionConfigs = database.Copy();
        // Clearing first means a repeated load replaces the unlock entries rather than appending
        // to them.
        m_MissionOnekeyUnlocks.Clear();
        for( int i =0;i< database.mMissionOnekeyUnlocks.Count;i++)
        {
            MissionOnekeyUnlock_EX mmoex = new MissionOnekeyUnlock_EX();
            mmoex.iMissionID =  database.mMissionOnekeyUnlocks[i].iMissionID;
            mmoex.iUnlockItemID.Value = database.mMissionOnekeyUnlocks[i].iUnlockItemID;
            mmoex.iUnlockItemNM.Value = database.mMissionOnekeyUnlocks[i].iUnlockItemNM;
            m_MissionOnekeyUnlocks.Add(mmoex);
        }
        m_bIsInitialized = true;
    }

    public MissionConfig GetMissionConfig(int iMissionIndex)
    {
        // Out-of-range indexes, negative ones included, get a log and null instead of an index
        // exception.
        if (iMissionIndex < 0 || iMissionIndex >= m_MissionConfigs.Count)
        {
            Debug.LogError("Can't find mission config [mission index = " + iMissionIndex + "]!");
            return null;
        }
        return m_MissionConfigs[iMissionIndex];
    }
	// Use this for initialization
	void Start () 
    {
        if (m_bIsInitialized == false)
        {
            MissionConfigDatabase db = LoadAssetManager.Instance().GetDataBaseObj("MissionDatabase") as MissionConfigDatabase;
            LoadMissionConfig(db);
            LoadAssetManager.Instance().ReleaseDBObj("MissionDatabase");
        }
	}
}
