/*
 * MountConfig is the serializable form of a mount's data with plain ints, kept together with
 * MountAttributeConfig entries in the lists of the MountConfigDatabase asset. MountConfig_EX is a
 * runtime copy in which the prices, the maximum level and the per-level debris counts are held in
 * SafeInt objects, filled from a MountConfig through CopyFormMountConfig. Both config classes copy
 * through Clone methods that write into a caller's instance passed by ref and create one when it
 * is null. MountConfig sorts by iMountID through IComparable.
 */
using UnityEngine;
using System.Collections.Generic;


// 坐骑,配置
public class MountConfig_EX
{
    public int iMountID;                    // 坐骑ID需与XML文档对应
    public string sName;                    // 坐骑名称              
    public string sPrefabName;              // 坐骑的预设Prefab名称，用于把数据库对象关联到场景中的游戏对象上
    public SafeInt iDebrisPrice;            // 碎片单价
    public SafeInt iBuyPrice;               // 坐骑碎片批量购买价格
    public List<SafeInt> upLevelNeedDebris;     // 坐骑每个等级所需要碎片
    public SafeInt iMaxLevel;                // 坐骑最大等级
    public bool canCompoundByDebris;            // 能否碎片合成坐骑
    public int iAttributeOneID;                          // 属性1
    public int iAttributeTwoID;                       // 属性2


    public RenderTexture modelView;

    /// <summary>
    /// Creates the SafeInt holders so that CopyFormMountConfig can set their Value. The list starts
    /// empty even though iMaxLevel is 50, unlike MountConfig, which fills 50 entries. The ids,
    /// strings and modelView keep their defaults.
    /// </summary>
    public MountConfig_EX() 
    {        
        iDebrisPrice = new SafeInt(10);
        iBuyPrice = new SafeInt(10);
        upLevelNeedDebris = new List<SafeInt>();        
        iMaxLevel = new SafeInt(50);
    }

    /// <summary>
    /// The SafeInt fields are updated in place, so code that kept a reference to iDebrisPrice,
    /// iBuyPrice or iMaxLevel sees the new numbers. modelView is left as it was, and a null config
    /// throws a NullReferenceException at the first read.
    /// </summary>
    public void CopyFormMountConfig( MountConfig config )
    {
        this.iMountID = config.iMountID;                    // 坐骑ID需与XML文档对应
        this.sName = config.sName;                    // 坐骑名称              
        this.sPrefabName = config.sPrefabName;              // 坐骑的预设Prefab名称，用于把数据库对象关联到场景中的游戏对象上
        this.iDebrisPrice.Value = config.iDebrisPrice;            // 碎片单价
        this.iBuyPrice.Value = config.iBuyPrice;               // 坐骑碎片批量购买价格
        this.iMaxLevel.Value = config.iMaxLevel;                // 坐骑最大等级
        this.canCompoundByDebris = config.canCompoundByDebris;            // 能否碎片合成坐骑
        this.iAttributeOneID = config.iAttributeOneID;                          // 属性1
        this.iAttributeTwoID = config.iAttributeTwoID;                       // 属性2

        // Clearing first makes the list match the source's length. For example, 3 source entries
        // give 3 here, whatever the list held before.
        this.upLevelNeedDebris.Clear();
        SafeInt valueOne;
        for (int i = 0;i < config.upLevelNeedDebris.Count; ++i)
        {
            // Each level gets its own holder, so changing one entry's Value never changes
            // another's.
            valueOne = new SafeInt(0);
            valueOne.Value = config.upLevelNeedDebris[i];
            upLevelNeedDebris.Add( valueOne);     // 坐骑每个等级所需要碎片
        }
    }
}

[System.Serializable]
public class MountConfig : System.IComparable
{
    public int iMountID;                    // 坐骑ID需与XML文档对应
    public string sName;                    // 坐骑名称              
    public string sPrefabName;              // 坐骑的预设Prefab名称，用于把数据库对象关联到场景中的游戏对象上
    public int iDebrisPrice;            // 碎片单价
    public int iBuyPrice;               // 坐骑碎片批量购买价格
    public List<int> upLevelNeedDebris;     // 坐骑每个等级所需要碎片
    public int iMaxLevel;                // 坐骑最大等级
    public bool canCompoundByDebris;            // 能否碎片合成坐骑
    public int iAttributeOneID;                          // 属性1
    public int iAttributeTwoID;                       // 属性2

    /// <summary>
    /// Defaults are 50 levels, a debris price of 10, both attribute ids 1 and 50 levels that each
    /// need 1 debris. iBuyPrice stays 0 and canCompoundByDebris stays false.
    /// </summary>
    public MountConfig()
    {
        iMaxLevel = 50;
        iDebrisPrice = 10;

        iAttributeOneID = 1;
        iAttributeTwoID = 1;

        upLevelNeedDebris = new List<int>();
        // The bound reads the iMaxLevel just set, so the list gets exactly 50 entries.
        for ( int i = 0;i < iMaxLevel; ++i)
        {
            upLevelNeedDebris.Add(1);
        }
    }

    /// <summary>
    /// An existing target is overwritten field by field, and its other references see the copy. A
    /// null target is replaced by a new instance, whose constructor defaults are then overwritten.
    /// </summary>
    public void Clone( ref MountConfig config )
    {
        if ( config == null )
        {
            config = new MountConfig();            
        }
        config.iMountID = iMountID;                    // 坐骑ID需与XML文档对应
        config.sName = sName;                    // 坐骑名称              
        config.sPrefabName = sPrefabName;              // 坐骑的预设Prefab名称，用于把数据库对象关联到场景中的游戏对象上
        config.iDebrisPrice = iDebrisPrice;            // 碎片单价
        config.iMaxLevel = iMaxLevel;                // 坐骑最大等级        
        config.iAttributeOneID = iAttributeOneID;                          // 属性1
        config.iAttributeTwoID = iAttributeTwoID;                       // 属性2
        // FindAll builds a new list, so the copy and the source never share one list. It also
        // keeps only entries of 0 or more: [3, -1, 5] becomes [3, 5], shifting the later levels
        // down one place.
        config.upLevelNeedDebris = upLevelNeedDebris.FindAll(a=>a>=0);     // 坐骑每个等级所需要碎片
        config.canCompoundByDebris = canCompoundByDebris;
        config.iBuyPrice = iBuyPrice;
    }

    public int CompareTo(System.Object obj)
    {
        try
        {
            MountConfig other = obj as MountConfig;
            // Orders by iMountID ascending, returning 0 for equal ids.
            // A null or wrong-type obj throws a NullReferenceException,
            // which is then rethrown as a plain Exception with the same message.
            return iMountID.CompareTo(other.iMountID);
        }
        catch (System.Exception ex)
        {
            throw new System.Exception(ex.Message);
        }
    }
}

[System.Serializable]
public class MountAttributeConfig 
{
    public int iAttributeID;                // ID
    public MountAttributeType eType;        // 类型
    public string strDescribe;              // 描述信息当前一
    public string strNextDescribe;          // 描述信息当前二 
    public float fBaseValue;                // 1级所有对应的数值（百分比）
    public float fValue;                    // 每级加成的数值

    public bool canLevelUp;                 // 能否提升坐骑品阶

    public MountAttributeConfig()
    {

    }

    /// <summary>
    /// Every field is a value type or a string, so the copy shares no mutable data with the source.
    /// A null target is replaced by a new instance.
    /// </summary>
    public void Clone(ref MountAttributeConfig config)
    {
        if ( config == null )
        {
            config = new MountAttributeConfig();
        }

        config.iAttributeID = iAttributeID;
        config.eType = eType;
        config.strDescribe = strDescribe;
        config.strNextDescribe = strNextDescribe;
        config.fBaseValue = fBaseValue;
        config.fValue = fValue;
        config.canLevelUp = canLevelUp;        
    }

}

public class MountConfigDatabase : ScriptableObject
{
    public List<MountConfig> mounts;            // 坐骑对象列表
    public List<MountAttributeConfig> mountAttributes;  //坐骑属性对象列表

    /// <summary>
    /// OnEnable runs when the asset is created or loaded. Lists read from the asset are kept, and
    /// only missing ones are replaced with empty lists, so callers can add to them without a null
    /// check.
    /// </summary>
    private void OnEnable()
    {
        if (mounts == null)
        {
            mounts = new List<MountConfig>();
        }
        if ( mountAttributes == null )
        {
            mountAttributes = new List<MountAttributeConfig>();
        }
    }
}
