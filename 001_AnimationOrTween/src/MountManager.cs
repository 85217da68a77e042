/*
 * Keeps the mount templates and attribute configs loaded from MountConfigDatabase, plus the
 * player's MountInstance records from the local database, writing level and debris changes back
 * through SaveInstanceData. Start loads templates, releases the asset, loads instances, then
 * creates and inserts an instance for each template that has none. Level 0 means the mount is not
 * owned. Compound or BuyMount take it to level 1, and MountLevelUp or MountNotDebrisLevelUp raise
 * it one level at a time up to the template's iMaxLevel. The remaining methods derive attribute
 * values and counts of owned and upgradable mounts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A player's state for one mount id. Level 0 means not owned, and the debris count pays for
/// unlocks and upgrades. Both are SafeInt values whose ints are read through Value.
/// </summary>
public class MountInstance
{
    public int iMountID;
    public SafeInt currentLevel;    //当前等级
    public SafeInt debrisNum;   //碎片数量
    public System.String sName = "123";
    public MountInstance()
    {
        currentLevel = new SafeInt(0);
        debrisNum = new SafeInt(0);
    }
}

public class MountManager : MonoBehaviour {

    private static MountManager s_Instance = null;
    private bool m_bIsInitialized = false;
    //仅仅包含配表内坐骑数据
    private List<MountConfig_EX> m_mountSafeTemplates = new List<MountConfig_EX>();

    private List<MountAttributeConfig> m_mountAttributes = new List<MountAttributeConfig>();

    //1、仅仅包含本地数据库查询到坐骑实例数据
    private List<MountInstance> m_mountInstances = new List<MountInstance>();

    public static MountManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = KernelManager.Instance().AddKernel<MountManager>();
        }
        return s_Instance;
    }
    // Use this for initialization
    void Start() {

        // 2、坐骑配置表
        if (!m_bIsInitialized)
        {
            MountConfigDatabase database = LoadAssetManager.Instance().GetDataBaseObj("MountConfigDatabase") as MountConfigDatabase;

            LoadTempData(database);

            LoadAssetManager.Instance().ReleaseDBObj("MountConfigDatabase");

            // 先加载本地DB，然后再对比数据
            LoadInstanceData();

            // Must follow LoadInstanceData, because it compares the templates against the loaded
            // instances.
            UpdateInstanceList();
        }
    }

    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }


    /// <summary>
    /// Stores the attribute list, then copies each mount config into a MountConfig_EX template. A
    /// null or empty list logs an error and no templates are added.
    /// </summary>
    private void LoadTempData(MountConfigDatabase database )
    {
        List<MountConfig> tempList = database.mounts;
        m_mountAttributes = database.mountAttributes;
        if (tempList == null)
        {
            Debug.LogError("tempList is null");
            return;
        }
        if (m_mountAttributes == null)
        {
            Debug.LogError("m_mountAttributes is null");
            return;
        }
        if (tempList.Count == 0)
        {
            Debug.LogError("tempList.count is 0");
            return;
        }
        if (m_mountAttributes.Count == 0)
        {
            Debug.LogError("m_mountAttributes.count is 0");
            return;
        }
        for (int i = 0; i < tempList.Count; i++)
        {
            MountConfig_EX newMount = new MountConfig_EX();
            newMount.CopyFormMountConfig(tempList[i]);
            m_mountSafeTemplates.Add(newMount);
        }
    }

    private void LoadInstanceData()
    {
        // Replaces the instance list with the stored rows and marks the manager initialised.
        m_mountInstances = LocalDataBaseHandle.LoadMountDataFromDB();

        m_bIsInitialized = true;
    }

    //新类型添加后，遍历表格，检测当前列表，若为新列表，则创建
    private void UpdateInstanceList()
    {
        if (m_mountSafeTemplates == null)
        {
            return;
        }
        // Creates a default instance for each template id that has none. For example, templates 1,
        // 2, 3 with stored instances 1, 2 create and insert instance 3.
        for (int i = 0; i < m_mountSafeTemplates.Count; i++)
        {
            int id = m_mountSafeTemplates[i].iMountID;
            if (GetInstance(id) == null)
            {
                CreateInstance(id);
            }
        }
        // The counts differ when stored instances have no template or CreateInstance gave up. The
        // mismatch is only logged.
        if (m_mountSafeTemplates.Count != m_mountInstances.Count)
        {
            Debug.LogError(string.Format("after UpdateInstanceList, templatelist[{0}] and instancelist[{1}]", m_mountSafeTemplates.Count, m_mountInstances.Count));
            return;
        }
    }

    private void SaveInstanceData(MountInstance instance, SQLHandle handle)
    {
        if (instance == null)
        {
            Debug.LogError("save mount the input instance is null");
        }
        LocalDataBaseHandle.HanderMountDataItem(instance, handle);
    }

    // 根据模板ID创建实例并保存
    private MountInstance CreateInstance(int id)
    {
        // Creates an instance only when the template and both attribute configs exist. The new
        // instance starts at level 0 with no debris and is inserted into the database.
        MountConfig_EX mce = GetTemplate(id);
        if (mce == null)
        {
            Debug.LogError("get template  fail");
            return null;
        }
        MountAttributeConfig attconfig1 = GetAttributeTemplate(mce.iAttributeOneID);
        if (attconfig1 == null)
        {
            Debug.LogError("get attribute1 in attributeList fail");
            return null;
        }
        MountAttributeConfig attconfig2 = GetAttributeTemplate(mce.iAttributeTwoID);
        if (attconfig2 == null)
        {
            Debug.LogError("get attribute2 in attributeList fail");
            return null;
        }
        MountInstance mountInstance;
        mountInstance = new MountInstance();
        mountInstance.iMountID = mce.iMountID;
        mountInstance.currentLevel.Value = 0;
        m_mountInstances.Add(mountInstance);
        SaveInstanceData(mountInstance, SQLHandle.Insert);
        return mountInstance;
    }

    public List<MountInstance> GetMountInstanceList()
    {
        return m_mountInstances;
    }

    public MountInstance GetInstance(int id)
    {
        // Linear search by id; returns null when nothing matches.
        return m_mountInstances.Find(delegate(MountInstance a)
        {
            return a.iMountID == id;
        });
    }

    public MountConfig_EX GetTemplate(int id)
    {
        return m_mountSafeTemplates.Find(delegate(MountConfig_EX a)
        {
            return a.iMountID == id;
        });
    }

    public MountAttributeConfig GetAttributeTemplate(int id)
    {
        return m_mountAttributes.Find(delegate(MountAttributeConfig a)
        {
            return a.iAttributeID == id;
        });
    }

    public void DelDebris(int id)
    {

    }

    //坐骑增加碎片
    public int AddDebris(int id, int num)
    {
        // Rejects zero or negative amounts and unknown ids with -1. Otherwise returns the new
        // debris count; for example, 3 debris plus 5 returns 8.
        if (num <= 0)
        {
            Debug.LogError("the input num is <0 at AddDebris()");
            return -1;
        }
        MountInstance mi = GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("can not find instance at AddDebris()");
            return -1;
        }
        mi.debrisNum.Value += num;
        SaveInstanceData(mi, SQLHandle.Update);
        return mi.debrisNum.Value;
    }

    //碎片合成升级
    public MountInstance Compound(int id)
    {
        // Only unlocks an unowned mount, which needs level 0 and at least upLevelNeedDebris[0]
        // debris. For example, 12 debris against a need of 10 gives level 1 with 2 left. Returns
        // null when the unlock is not possible.
        MountInstance mi = GetInstance(id);
        MountConfig_EX mc = GetTemplate(id);
        if (mi == null || mc == null)
        {
            return null;
        }
        if (mi.currentLevel.Value != 0)
        {
            return null;
        }
        int weHaveNum = mi.debrisNum.Value;
        int weneedNum = mc.upLevelNeedDebris[mi.currentLevel.Value].Value;
        if (weHaveNum < weneedNum)
        {
            return null;
        }
        mi.currentLevel.Value++;
        mi.debrisNum -= weneedNum;
        SaveInstanceData(mi, SQLHandle.Update);

        // An unlock completes the vehicle quest and pushes the owned-mount count to achievements.
        Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_VEHICLE, id, 0);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_HORSE, GetMountNum());
        return mi;
    }

    //直接购买
    public MountInstance BuyMount(int id)
    {
        // Sets an unowned mount to level 1 without any debris cost. An already owned mount is only
        // logged and keeps its level.
        MountInstance mi = GetInstance(id);
        if (mi != null)
        {
            if (mi.currentLevel.Value == 0)
            {
                mi.currentLevel.Value = 1;
            }
            else
            {
                Debug.LogError("when buy mount, mount.level is =  " + mi.currentLevel.Value);
            }
        }
        SaveInstanceData(mi, SQLHandle.Update);

        Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_VEHICLE, id, 0);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_HORSE, GetMountNum());
        return mi;  
    }

    //不检查碎片直接升级，碎片清零
    public MountInstance MountNotDebrisLevelUp(int id)
    {
        // Raises an owned mount one level and zeroes its debris, whatever the count; the mount
        // screen calls this after taking diamonds. At max level it returns the instance unchanged.
        // Unowned or unknown ids return null.
        MountInstance mi = GetInstance(id);
        MountConfig_EX mc = GetTemplate(id);
        if (mi == null || mc == null)
        {
            return null;
        }
        if (mi.currentLevel.Value == 0)
        {
            return null;
        }
        if (mi.currentLevel.Value == mc.iMaxLevel.Value)
        {
            return mi;
        }
        mi.currentLevel.Value ++;
        mi.debrisNum.Value  = 0;
        SaveInstanceData(mi, SQLHandle.Update);
        Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_VEHICLE_LEVEL, id, mi.currentLevel.Value);
        return mi;
    }

    //使用碎片升级
    public MountInstance MountLevelUp(int id)
    {
        // Spends upLevelNeedDebris[currentLevel] debris to rise one level. For example, level 2
        // with 7 debris and a need of 5 ends at level 3 with 2 left. At max level or with too few
        // debris, the unchanged instance is returned, so callers must compare the level to see
        // whether it rose.
        MountInstance mi = GetInstance(id);
        MountConfig_EX mc = GetTemplate(id);
        if (mi == null || mc == null)
        {
            return null;
        }
        if (mi.currentLevel.Value == 0)
        {
            return null;
        }
        if (mi.currentLevel.Value == mc.iMaxLevel.Value)
        {
            return mi;
        }
        int weHaveNum = mi.debrisNum.Value;
        int weneedNum = mc.upLevelNeedDebris[mi.currentLevel.Value].Value;
        if (weHaveNum < weneedNum)
        {
            //碎片不足
            return mi;
        }
        mi.currentLevel.Value++;
        mi.debrisNum -= weneedNum;
        SaveInstanceData(mi, SQLHandle.Update);
        Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_VEHICLE_LEVEL, id, mi.currentLevel.Value);
        return mi;
    }

    //选择坐骑
    public MountInstance SetCurrentMount(int id)
    {
        // CurKartID is set only when an instance exists for id.
        MountInstance mi = GetInstance(id);
        if (mi != null)
        {
            Master.Instance().GetPerpetualQuality().CurKartID = id;
        }
        return mi;
    }

    //取消选择
    public void CancelCurrentMount()
    {
        // 0 is the no-mount value that GetCurrentMount and the mount screen test for.
        Master.Instance().GetPerpetualQuality().CurKartID = 0;
    }

    //获取当前坐骑ID
    public int GetCurrentMountID()
    {
        return Master.Instance().GetPerpetualQuality().CurKartID;
    }

    //获取当前骑乘坐骑
    public MountInstance GetCurrentMount()
    {
        if (Master.Instance().GetPerpetualQuality().CurKartID == 0)
        {
            return null;
        }
        return GetInstance(Master.Instance().GetPerpetualQuality().CurKartID);
    }


    /// <summary>
    /// The attribute getters require an instance for id, but the values come from the template and
    /// attribute configs. Any missing piece logs an error and returns MOUNT_ATTRIBUTE_NULL or 0.
    /// </summary>
    public MountAttributeType GetMountAttributeOneType(int id)
    {
        MountInstance mi = MountManager.Instance().GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("can not find mountInstance");
            return MountAttributeType.MOUNT_ATTRIBUTE_NULL;
        }
        MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
        if (mc == null)
        {
            Debug.LogError("can not find mountConfig");
            return MountAttributeType.MOUNT_ATTRIBUTE_NULL;
        }
        MountAttributeConfig attconfig1 = MountManager.Instance().GetAttributeTemplate(mc.iAttributeOneID);
        if (attconfig1 == null)
        {
            Debug.LogError("can not find attribute1");
            return MountAttributeType.MOUNT_ATTRIBUTE_NULL;
        }

        return attconfig1.eType;
    }

    public float GetMountAttributeOneValue(int id)
    {
        MountInstance mi = MountManager.Instance().GetInstance(id);
        if (mi == null)
        {
            Debug.LogError(string.Format("can not find ID[{0}] mountInstance", id));
            return 0;
        }
        MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
        if (mc == null)
        {
            Debug.LogError(string.Format("can not find ID[{0}] mountConfig", id));
            return 0;
        }
        MountAttributeConfig attconfig1 = MountManager.Instance().GetAttributeTemplate(mc.iAttributeOneID);
        if (attconfig1 == null)
        {
            Debug.LogError(string.Format("can not find [{0}] MountAttributeConfig", mc.iAttributeOneID));
            return 0;
        }
        return attconfig1.fBaseValue;
    }

    public MountAttributeType GetMountAttributeTwoType(int id)
    {
        MountInstance mi = MountManager.Instance().GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("can not find mountInstance");
            return MountAttributeType.MOUNT_ATTRIBUTE_NULL;
        }
        MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
        if (mc == null)
        {
            Debug.LogError("can not find mountConfig");
            return MountAttributeType.MOUNT_ATTRIBUTE_NULL;
        }
        MountAttributeConfig attconfig2 = MountManager.Instance().GetAttributeTemplate(mc.iAttributeTwoID);
        if (attconfig2 == null)
        {
            Debug.LogError("can not find attribute2");
            return MountAttributeType.MOUNT_ATTRIBUTE_NULL;
        }

        return attconfig2.eType;
    }

    public float GetMountAttributeTwoValue(int id)
    {
        MountInstance mi = MountManager.Instance().GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("can not find mountInstance");
            return 0;
        }
        MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
        if (mc == null)
        {
            Debug.LogError("can not find mountConfig");
            return 0;
        }
        MountAttributeConfig attconfig2 = MountManager.Instance().GetAttributeTemplate(mc.iAttributeTwoID);
        if (attconfig2 == null)
        {
            Debug.LogError("can not find attribute2");
            return 0;
        }

        // Only this second attribute can scale with level, as base plus level times step. For
        // example, base 10 and step 2 at level 3 give 16.
        if (attconfig2.canLevelUp)
        {
            return attconfig2.fBaseValue + mi.currentLevel.Value * attconfig2.fValue;
        }
        else
        {
            return attconfig2.fBaseValue;
        }
    }

    //获取可升级的坐骑个数
    public int GetCanUpMountNum()
    {
        // Counts instances below max level whose debris meets the need for their current level.
        // For a level-0 mount that need is the unlock cost, so unowned mounts ready to compound
        // are counted too.
        int num = 0;
        for (int i = 0; i < m_mountInstances.Count; i++)
        {
            MountConfig_EX mc = GetTemplate(m_mountInstances[i].iMountID);
            if (mc == null)
            {
                continue;
            }
            if (m_mountInstances[i].currentLevel.Value >= mc.iMaxLevel.Value)
            {
                continue;
            }
            int existNum = m_mountInstances[i].debrisNum.Value;
            int needNum = mc.upLevelNeedDebris[m_mountInstances[i].currentLevel.Value].Value;
            if (existNum >= needNum)
            {
                num++;
            }
        }
        return num;
    }

    //获取已获得坐骑的个数
    public int GetMountNum()
    {
        // A mount counts as owned when its level is above 0.
        int num = 0;
        for (int i = 0; i < m_mountInstances.Count; i++)
        {
            if (m_mountInstances[i].currentLevel.Value > 0)
            {
                num++;
            }
        }
        return num;
    }

    public bool IsHaveMount(int id)
    {
        // Unknown ids log an error and count as not owned.
        MountInstance mi = GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("get instance fail");
            return false;
        }
        if (mi.currentLevel.Value > 0)
            return true;
        else
            return false;
    }
}
