/*
 * Serializable data records. MissionConfig describes a mission: its name, roads and skybox names,
 * the star cost to unlock it, three task IDs, fog and ambient lighting, a music ID and the boss
 * appearance assets. MissionOnekeyUnlock pairs a mission with the item and count needed to unlock
 * it directly. The _EX variant holds the item and count in SafeInt fields.
 */
using UnityEngine;


    [System.Serializable]
    public class MissionConfig
    {
        public string  strMissionName = "";
        public int     iMissionID;
        /// <summary>
        /// Read by MissionRecords.UpdateRecord. Zero unlocks this mission once the last unlocked
        /// one has any stars. A positive value requires at least that many stars in total across
        /// unlocked missions.
        /// </summary>
        public int     iUnlockStars;
        public string  strRoadsName = "";
        public string  strSkyboxName = "";
        public int     iFirstTaskID;
        public int     iSecondTaskID;
        public int     iThirdTaskID;
        public bool    bIsUseFog = false;       // 是否使用雾
        public Color   FogColor = Color.black;  // 雾色
        public FogMode eFogMode = FogMode.Linear;// 雾效模式
        public float   fFogDensity = 0.0f;      // 雾密度
        public float   fLineFogStart = 0.0f;    // 线性雾开始
        public float   fLineFogEnd = 0.0f;      // 线性雾结束
        public Color   AmbientLight = Color.white; // 环境光
        public int     iMusicID;                // 城市的背景音乐ID
        public string  strBossIconName = "";
        public string  strAppearPropName = "";
        public string  strAppearAnimationName = "";
        public float   fAppearTime = 1.0f;
    }
    [System.Serializable]
    public class MissionOnekeyUnlock
    {
        public int iMissionID;    //城市ID
        public int iUnlockItemID; // 关卡解锁物品ID
        public int iUnlockItemNM; // 关卡解锁物品数量
    }

    /// <summary>
    /// 支持修改解锁物品数量
    /// </summary>
    public class MissionOnekeyUnlock_EX
    {
        public int iMissionID;    //城市ID
        public SafeInt iUnlockItemID = new SafeInt(0); // 关卡解锁物品ID
        public SafeInt iUnlockItemNM = new SafeInt(0); // 关卡解锁物品数量
    }
