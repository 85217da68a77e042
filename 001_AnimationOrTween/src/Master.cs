/*
 * Keeps the player's per-run counters and saved profile data behind one Master component, and
 * loads the role card tables from a database asset. Master.Instance() creates the component lazily
 * through KernelManager. Awake loads server data, and Start reads "MasterDatabase" into the common
 * and per-role attribute tables unless that has already been done. TemporaryQuality holds one
 * run's values and is cleared when the game ends; PerpetualQuality's property setters write each
 * change to LocalDataBaseHandle under a string key. Master's properties wrap both objects, clamp
 * some values and raise change events, and a run is bracketed by BeginGameInitTemporaryQuality and
 * EndGameResetTemporaryQuality.
 */
using UnityEngine;
using System.Collections.Generic;

//主角属性读取、卡牌初始化
public class Master : MonoBehaviour
{

    //玩家非持久化数据
    public class TemporaryQuality
    {
        /// <summary>
        /// Values for the current run only. Each field is read and written through .Value on its
        /// SafeFloat or SafeInt wrapper rather than directly.
        /// </summary>
        public SafeFloat fCurDistance = new SafeFloat(0);       //记录行走的距离
        public SafeInt iCurLife = new SafeInt(0);   //记录行走条数
        /// <summary>
        /// Filled from the current kart's attribute at run start and added into the starting life
        /// total.
        /// </summary>
        public SafeInt iKartAddLife = new SafeInt(0);  //坐骑加成星星条数
        public SafeInt iPetAddLife = new SafeInt(0);  //宠物附加的点数
        /// <summary>
        /// Starts at 1, not 0, because it multiplies the treasure box score; Reset and the
        /// CurPetScoreMultiple setter both keep it at 1 or more.
        /// </summary>
        public SafeInt iPetScoreMultiple = new SafeInt(1);  //宠物附加的分数倍数
        public SafeInt iCurGold = new SafeInt(0);   //记录金币
        public SafeInt nTreasureBoxNum = new SafeInt(0);   //宝箱数量
        public SafeInt iCurScore = new SafeInt(0);   //记录分数
        public SafeInt iCurDoor = new SafeInt(0);   //记录第几扇门

        public SafeInt iCurMangetGold = new SafeInt(0);   //记录磁铁吸取的金币数

        public SafeInt iCurTreadAddSpeed = new SafeInt(0);   //记录踩道具加速次数
        public SafeInt iCurBeatBossNum = new SafeInt(0);   //记录击打Boss次数
        public SafeInt iCurTreadSpring = new SafeInt(0);   //记录踩弹簧次数
        public SafeInt iCurAbnormalCollideNum = new SafeInt(0);   //记录异常碰撞次数
        public SafeInt iCurCollideMonster = new SafeInt(0);   //记录碰撞怪物数量
        public SafeFloat fCurRunTimeSpace = new SafeFloat(0);   //记录单次跑动时间

        //计算统计数据
        public RoleSkill mRoleSkill = new RoleSkill();

        //任务目标
        public TaskProgress mTaskProgress = new TaskProgress();

        public SafeInt iRideTimes = new SafeInt(0);
        public SafeInt iStars = new SafeInt(0);
        public SafeInt iUseBUF_DOUBLEGOLD = new SafeInt(0);
        public SafeInt iUseBUF_SHIELD = new SafeInt(0);
        public SafeInt iUseBUF_MAGNET = new SafeInt(0);

        /// <summary>
        /// Reset leaves these two untouched, so the chosen mission and game mode carry over from
        /// one run to the next.
        /// </summary>
        public int iCurMissionID;
        public GameMode emGameMode;

        public float fCurSpeed;
        public bool bIsDead;

        public bool bHasDoubleGoldBuff;
        public bool bHasMagnetBuff;


        public bool isKillBoss = false;

        public bool isRmbRelive;

        /// <summary>
        /// Returns every per-run value to its start state: counters to 0, flags to false, the pet
        /// score multiple to 1, and the skill and task objects through their own Reset. Fields are
        /// written directly, so no change events fire here.
        /// </summary>
        public void Reset()
        {
            fCurDistance.Value = 0;
            fCurSpeed = 0;
            iCurLife.Value = 0;
            bIsDead = false;
            iPetAddLife.Value = 0;
            iPetScoreMultiple.Value = 1; ;
            iCurGold.Value = 0;
            bHasDoubleGoldBuff = false;
            bHasMagnetBuff = false;
            nTreasureBoxNum.Value = 0;
            iCurScore.Value = 0;
            iCurDoor.Value = 0;
            iCurMangetGold.Value = 0;
            iCurTreadAddSpeed.Value = 0;
            iCurBeatBossNum.Value = 0;
            iCurTreadSpring.Value = 0;
            iCurAbnormalCollideNum.Value = 0;
            iCurCollideMonster.Value = 0;
            mRoleSkill.Reset();
            fCurRunTimeSpace.Value = 0;
            mTaskProgress.Reset();
            isKillBoss = false;
            isRmbRelive = false;
            iRideTimes.Value = 0;
            iStars.Value = 0;
            iUseBUF_DOUBLEGOLD.Value = 0;
            iUseBUF_SHIELD.Value = 0;
            iUseBUF_MAGNET.Value = 0;
            iKartAddLife.Value = 0;
        }

    }

    //玩家持久化数据
    public class PerpetualQuality
    {
        /// <summary>
        /// UnlockMissionID wraps this field and also saves it; assigning the public field directly
        /// changes only the in-memory value.
        /// </summary>
        public SafeInt iUnlockMissionID = new SafeInt(0);
        /// <summary>
        /// Each private total below is exposed through a property whose setter stores the value
        /// under its own key in LocalDataBaseHandle.
        /// </summary>
        private SafeFloat totalRunDistance = new SafeFloat(0);
        private SafeInt totalGolds = new SafeInt(0);
        private SafeInt totalStars = new SafeInt(0);
        private SafeInt totalRideTimes = new SafeInt(0);
        private SafeInt totalEnterMissionTimes = new SafeInt(0);
        private SafeInt totalEnterWeekBattleTimes = new SafeInt(0);
        private SafeInt totalSpringTimes = new SafeInt(0);
        private SafeInt totalMonsters = new SafeInt(0);
        private SafeInt totalUseItem = new SafeInt(0);
        private SafeInt lastUseRoleID = new SafeInt(0);

        public Package package = new Package();
        public int CurrentUsePetId;
        public BoxAward BoxReward = new BoxAward();
        public RoleList RoleList = new RoleList();
        public PetList petList = new PetList();
        //记录玩家完成的关卡
        public MissionRecords missionRecords = new MissionRecords();

        public int CurrentLoginDay;
        public string LastGetDailyGiftTime;
        public int GetDailyGiftCount;
        public int CycleDailyGiftCount;
        public string NextGetDailyGiftTime;
        public int NextRandQuestFlushTime;
        public byte RandQuestDoingCount;
        public System.DateTime ServerTime;
        public bool IsShowedDailyGiftForm;

        public QuestProgress questRecords = new QuestProgress();

        public string DBAppVersion = null;
        public int GuideStep;

        public int iRenameCount;

        private int iCurKartID;
        /// <summary>
        /// LastWeekBattleRank saves this under the key "WeekBattleRank"; writing the public field
        /// directly does not save it.
        /// </summary>
        public int iWeekBattleRank;
        

        public int LastWeekBattleRank
        {
            get { return iWeekBattleRank; }
            set { iWeekBattleRank = value;
            LocalDataBaseHandle.HandleMasterItem("WeekBattleRank", iWeekBattleRank.ToString()); }
        }
        
        public int UnlockMissionID
        {
            get { return iUnlockMissionID.Value; } set { iUnlockMissionID.Value = value;
            LocalDataBaseHandle.HandleMasterItem("UnlockMission", iUnlockMissionID.Value.ToString());}
        }
        public int CurKartID
        {
            get { return iCurKartID; } set { iCurKartID = value;
            LocalDataBaseHandle.HandleMasterItem("CurKartID", iCurKartID.ToString());}
        }
        /// <summary>
        /// The save runs only when a whole new SafeFloat is assigned; changing .Value on the
        /// returned object updates memory without saving. The SafeInt totals below work the same
        /// way.
        /// </summary>
        public SafeFloat TotalRunDistance
        {
            get { return totalRunDistance; } set { totalRunDistance = value;
            LocalDataBaseHandle.HandleMasterItem("TotalRunDistance", totalRunDistance.Value.ToString());}
        }
        public SafeInt TotalGolds
        {
            get { return totalGolds; } set { totalGolds = value;
            LocalDataBaseHandle.HandleMasterItem("TotalGolds", totalGolds.Value.ToString());}
        }
        public SafeInt TotalStars
        {
            get { return totalStars; } set { totalStars = value;
            LocalDataBaseHandle.HandleMasterItem("TotalStars", totalStars.Value.ToString());}
        }
        public SafeInt TotalRideTimes
        {
            get { return totalRideTimes; } set { totalRideTimes = value;
            LocalDataBaseHandle.HandleMasterItem("TotalRideTimes", totalRideTimes.Value.ToString());}
        }
        public SafeInt TotalEnterMissionTimes
        {
            get { return totalEnterMissionTimes; } set { totalEnterMissionTimes = value;
            LocalDataBaseHandle.HandleMasterItem("TotalEnterMissionTimes", totalEnterMissionTimes.Value.ToString());}
        }

        public SafeInt TotalEnterWeekBattleTimes
        {
            get { return totalEnterWeekBattleTimes; }
            set { totalEnterWeekBattleTimes = value; LocalDataBaseHandle.HandleMasterItem("TotalEnterWeekBattleTimes", totalEnterWeekBattleTimes.Value.ToString()); 
            }
        }

        public SafeInt TotalSpringTimes
        {
            get { return totalSpringTimes; } set { totalSpringTimes = value;
            LocalDataBaseHandle.HandleMasterItem("TotalSpringTimes", totalSpringTimes.Value.ToString());}
        }
        public SafeInt TotalMonsters
        {
            get { return totalMonsters; } set { totalMonsters = value; 
            LocalDataBaseHandle.HandleMasterItem("TotalMonsters", totalMonsters.Value.ToString());}
        }
        public SafeInt TotalUseItem
        {
            get { return totalUseItem; } set { totalUseItem = value;
            LocalDataBaseHandle.HandleMasterItem("TotalUseItem", totalUseItem.Value.ToString());}
        }
        public SafeInt LastUseRoleID
        {
            get { return lastUseRoleID; } set { lastUseRoleID = value;
            LocalDataBaseHandle.HandleMasterItem("LastUseItem", lastUseRoleID.Value.ToString());}
        }
    }



    //判断游戏是否开始加载
    bool m_bIsInitialized = false;


    //玩家主角信息---------------------------------
    static public Master Instance()
    {

        // Created on first call by adding the component through KernelManager. s_Instance is set
        // only here, so later calls return that same component.
        if (s_Instance == null)
        {
            s_Instance = KernelManager.Instance().AddKernel<Master>();
        }
        return s_Instance;
    }

	/// <summary>
	/// Fixed tag strings; each getter returns the same literal on every call.
	/// </summary>
	public string MasterTag {
		get { return "Master"; }
	}

	public string AvatarTag {
		get { return "Avatar"; }
	}

	public string HorseTag {
		get { return "Horse"; }
	}

	public string KartTag {
		get { return "Kart"; }
	}

	public string PetTag {
		get { return "Pet"; }
	}

	/// <summary>
	/// Becomes true only after LoadMasterDataBase has passed all of its data checks.
	/// </summary>
	public bool IsInitialized()
	{
		return m_bIsInitialized;
	}
    //玩家卡牌CommonAttribute表属性
    private MasterCommonAttribute m_MasterCommonAttribute = new MasterCommonAttribute();

    //玩家卡牌Attribute表属性
    private List<MasterUniqueAttribute> m_MasterUniqueAttributeList = new List<MasterUniqueAttribute>();
    /// <summary>
    /// Backing field for CurRoleID. Setting it through the property also reinitializes skill data,
    /// which writing the field does not do.
    /// </summary>
    private int m_iRoleID;
    /// <summary>
    /// Backing field for CurLevel, which is also copied into the current role's saved data when
    /// that role exists.
    /// </summary>
    private int m_iLevel;
    /// <summary>
    /// Builds a new list of role UIDs in the order the database listed them. It is empty before the
    /// database is loaded.
    /// </summary>
    public List<int> GetAllRoleIDList()
    {
        List<int> allRoleIDList = new List<int>();
        for (int i = 0; i < m_MasterUniqueAttributeList.Count; i++)
            allRoleIDList.Add(m_MasterUniqueAttributeList[i].iUID);

        return allRoleIDList;
    }

    //玩家持久化数据
    private PerpetualQuality m_PerpQuality = new PerpetualQuality();
    public PerpetualQuality GetPerpetualQuality()
    {
        return m_PerpQuality;
    }

    //玩家非持久化数据
    private TemporaryQuality m_TempQuality = new TemporaryQuality();
    public TemporaryQuality GetTemporaryQuality()
    {
        return m_TempQuality;
    }
    /// <summary>
    /// Builds the starting life total from three parts: role stars, kart bonus and pet bonus. The
    /// boss health bar maximum takes only the role stars. For example, 3 stars, a kart worth 2 and
    /// a pet worth 1 give CurLife 6, while m_MasterMaxOrigin is 3. When no role data is found,
    /// iCurLife keeps its previous value.
    /// </summary>
    public void BeginGameInitTemporaryQuality()
    {
        RoleData RD = m_PerpQuality.RoleList.GetRoleData(CurRoleID);
        if (RD != null)
        {
            m_TempQuality.iCurLife.Value = RD.iStar.Value;

            //设置Boss血条的血量
            PetManager.Instance().m_MasterMaxOrigin = CurLife;

        }
        // Kart ID 0 means no kart, so no kart bonus is added. A fractional mount value is
        // truncated by the int cast.
        if (m_PerpQuality.CurKartID != 0)
        {
            m_TempQuality.iKartAddLife.Value = (int)MountManager.Instance().GetMountAttributeOneValue(m_PerpQuality.CurKartID);
        }
        m_TempQuality.iPetAddLife.Value = PetManager.Instance().GetPetAddLife(CurrentPetID);

        // Assigned through CurLife, so the total is clamped at 0 and OnCurLifeChangeEvent fires
        // once with the combined value.
        CurLife = m_TempQuality.iCurLife.Value + m_TempQuality.iKartAddLife.Value + m_TempQuality.iPetAddLife.Value;

        // Assigning the current mission ID back to itself re-runs the CurMissionID setter, which
        // reinitializes task progress for the current game mode.
        int missionID = CurMissionID;
        CurMissionID = missionID;
    }

    /// <summary>
    /// Clears all run counters, then restores CurLife to the role's base stars only, without kart
    /// or pet bonuses. If the role is not found, life stays at the 0 written by Reset and no life
    /// event fires, because Reset bypasses the property.
    /// </summary>
    public void EndGameResetTemporaryQuality()
    {
        m_TempQuality.Reset();
        RoleData RD = m_PerpQuality.RoleList.GetRoleData(CurRoleID);
        if (RD != null)
        {
            CurLife = RD.iStar.Value;
            //走路的时候将修改PetManager.Instance().m_MasterMaxOrigin变量为Master.Instance().CurLife
            //同时修改PetManager里的MasterMaxOrigin属性的目的就是为了第三阶段的星星表示Boss的血量
            //设置Boss血条的血量
            PetManager.Instance().m_MasterMaxOrigin = CurLife;
        }
    }

    /// <summary>
    /// Recomputes the same stars + kart + pet total as BeginGameInitTemporaryQuality, but in a
    /// local variable. It assigns CurLife once and leaves iKartAddLife, iPetAddLife and the mission
    /// and task state untouched.
    /// </summary>
    public void ResetLife()
    {
        int curLife = 0;
        RoleData RD = m_PerpQuality.RoleList.GetRoleData(CurRoleID);
        if (RD != null)
        {
            curLife += RD.iStar.Value;
            //设置Boss血条的血量
            PetManager.Instance().m_MasterMaxOrigin = curLife;
        }
        if (m_PerpQuality.CurKartID != 0)
        {
            curLife += (int)MountManager.Instance().GetMountAttributeOneValue(m_PerpQuality.CurKartID);
        }
        curLife += PetManager.Instance().GetPetAddLife(CurrentPetID);

        CurLife = curLife;
    }


    //玩家卡牌信息获取
    public MasterCommonAttribute GetCommonAttribute()
    {
        return m_MasterCommonAttribute;
    }


    //玩家卡牌信息获取
    public MasterUniqueAttribute GetUniqueAttribute()
    {
        // Looks up the role stored in m_iRoleID.
        return GetUniqueAttribute(m_iRoleID);
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching iUID. When none matches it logs
    /// an error and returns null, so callers must check for null.
    /// </summary>
    public MasterUniqueAttribute GetUniqueAttribute(int nRoleID)
    {
        foreach (var TempMasterUniqueAttribute in m_MasterUniqueAttributeList)
        {
            if (TempMasterUniqueAttribute.iUID == nRoleID)
                return TempMasterUniqueAttribute;
        }
        Debug.LogError("Can't find ID ='" + nRoleID + "' unique attribute!");

        return null;
    }

    /// <summary>
    /// Returns the sound effect ID for the given role action. It returns 0 when the role cannot be
    /// found or when the audio type is not one of the listed cases.
    /// </summary>
    public int GetRoleSoundEffectID(AudioType soundType)
    {
        MasterUniqueAttribute muaTmp = GetUniqueAttribute(CurRoleID);
        // While the relay skill is active and was used successfully, the sounds of the role with
        // UID 1 are used instead of the current role's.
        if (m_TempQuality.mRoleSkill.CurSkillIsTagSkill(SkillType.SKILL_RELAY) && m_TempQuality.mRoleSkill.ISSuccessUsingSkill)
            muaTmp = GetUniqueAttribute(1);
        if (muaTmp == null)
            return 0;
        int nSoundEffectID = 0; ;
        switch (soundType)
        {
            case AudioType.AD_ROLE_SELECT:
                nSoundEffectID = muaTmp.mRoleSoundEffect.iRoleSelect;
                break;
            case AudioType.AD_ROLE_ADDSPEED:
                nSoundEffectID = muaTmp.mRoleSoundEffect.iRoleAddSpeed;
                break;
            case AudioType.AD_ROLE_BOSS_COMMON:
                nSoundEffectID = muaTmp.mRoleSoundEffect.iRoleBossCommon;
                break;
            case AudioType.AD_ROLE_STAGE3STARS:
                nSoundEffectID = muaTmp.mRoleSoundEffect.iRoleStage3Stars;
                break;
            case AudioType.AD_ROLE_USE_SKILL:
                nSoundEffectID = muaTmp.mRoleSoundEffect.iRoleUseSkill;
                break;
            case AudioType.AD_ROLE_ROLLERCAR:
                nSoundEffectID = muaTmp.mRoleSoundEffect.iRoleRollerCar;
                break;
            case AudioType.AD_ROLE_JUMP_BALLON:
                nSoundEffectID = muaTmp.mRoleSoundEffect.iRoleJumpBallon;
                break;
            default:
                break;
        }
        return nSoundEffectID;
    }

    public Package GetPackage()
    {
        return m_PerpQuality.package;
    }

    /// <summary>
    /// Changes the item count in the saved package. OnGoldOrDiamondNumChange is raised only for
    /// gold or diamond, so other item types do not refresh that display.
    /// </summary>
    public void UpdateItemCount(EItemType itemType, int nAddValue)
    {
        m_PerpQuality.package.UpdateItemCount(itemType, nAddValue);
        if (itemType == EItemType.IT_MONEY_GOLD || itemType == EItemType.IT_MONEY_DIAMOND)
        {
            if (OnGoldOrDiamondNumChange != null)
            {
                OnGoldOrDiamondNumChange();
            }
        }
    }

    public BoxAward GetBoxAward()
    {
        return m_PerpQuality.BoxReward;
    }

    public RoleList GetRoleList()
    {
        return m_PerpQuality.RoleList;
    }

    public PetList GetPetList()
    {
        return m_PerpQuality.petList;
    }

    public MissionRecords GetMissionRecords()
    {
        return m_PerpQuality.missionRecords;
    }

    public QuestProgress GetQuestProgress()
    {
        return m_PerpQuality.questRecords;
    }

    public RoleSkill GetRoleSkill()
    {
        return m_TempQuality.mRoleSkill;
    }

    public TaskProgress GetTaskProgress()
    {
        return m_TempQuality.mTaskProgress;
    }

    /// <summary>
    /// Steps left or right through the role list in database order and wraps at both ends. With
    /// roles [10, 20, 30], 10 moving left gives 30, and 30 moving right gives 10. The parameter
    /// hides the CurRoleID property, so the passed value is what the search uses.
    /// </summary>
    public int GetNextRoleID(int CurRoleID, SelectType direction)
    {
        int index = 0;
        int nextRoleID = CurRoleID;
        foreach (var tempUniqueAttr in m_MasterUniqueAttributeList)
        {
            if (tempUniqueAttr.iUID == CurRoleID)
            {
                break;
            }
            ++index;
        }
        if (direction == SelectType.SELECT_LEFT)
        {
            if (index != 0)
                --index;
            else
                index = m_MasterUniqueAttributeList.Count - 1;
        }
        else if (index != m_MasterUniqueAttributeList.Count - 1)
            ++index;
        else
            index = 0;

        nextRoleID = m_MasterUniqueAttributeList[index].iUID;
        return nextRoleID;
    }

    //玩家持久化数据
    //记录玩家是否完成新手教学
    public int GuideStep
    {
        // Backed by PerpetualQuality.GuideStep. The setter saves it under "GuideStep".
        get { return m_PerpQuality.GuideStep; }
        set
        {
            m_PerpQuality.GuideStep = value;
            LocalDataBaseHandle.HandleMasterItem("GuideStep", m_PerpQuality.GuideStep.ToString());
        }
    }

    /// <summary>
    /// The setter does not save the pet choice. It raises OnCurrentPetIDChangeEvent with the new ID
    /// and sets mCurrentPetIDChangeFlag.
    /// </summary>
    public int CurrentPetID
    {
        get { return m_PerpQuality.CurrentUsePetId; }
        set
        { 
            m_PerpQuality.CurrentUsePetId = value;
            if (OnCurrentPetIDChangeEvent != null)
            {
                OnCurrentPetIDChangeEvent(value);
            }
            mCurrentPetIDChangeFlag = true;
        }
    }
    /// <summary>
    /// Set to true on every pet change. Nothing in this class sets it back to false.
    /// </summary>
    public bool mCurrentPetIDChangeFlag
    {
        get;
        set;
    }

    /// <summary>
    /// The setter reinitializes task progress. It uses stage data when the mode is GAME_MODE_STAGE
    /// and week battle data for any other mode, so CurGameMode must be set before CurMissionID.
    /// </summary>
    public int CurMissionID
    {
        get { return m_TempQuality.iCurMissionID; }
        set { m_TempQuality.iCurMissionID = value; 
            if(m_TempQuality.emGameMode == GameMode.GAME_MODE_STAGE)
            {
                m_TempQuality.mTaskProgress.InitData(value);
            }
            else
            {
                m_TempQuality.mTaskProgress.WeekBattleInitData(value);
            }
        }
    }

    public GameMode CurGameMode
    {
        get { return m_TempQuality.emGameMode; }
        set { m_TempQuality.emGameMode = value;}
    }

    public float CurDistance
    {
        get { return m_TempQuality.fCurDistance.Value; }
        set { m_TempQuality.fCurDistance.Value = value; }
    }
    public int CurDoor
    {
        get { return m_TempQuality.iCurDoor.Value; }
        set { m_TempQuality.iCurDoor.Value = value; }
    }
    public int CurTreadAddSpeed
    {
        get { return m_TempQuality.iCurTreadAddSpeed.Value; }
        set { m_TempQuality.iCurTreadAddSpeed.Value = value; }
    }
    public int CurBeatBoss
    {
        get { return m_TempQuality.iCurBeatBossNum.Value; }
        set { m_TempQuality.iCurBeatBossNum.Value = value; }
    }
    public bool IsKillBoss
    {
        get { return m_TempQuality.isKillBoss; }
        set { m_TempQuality.isKillBoss = value; }
    }
    public int CurTreadSpring
    {
        get { return m_TempQuality.iCurTreadSpring.Value; }
        set { m_TempQuality.iCurTreadSpring.Value = value; }
    }
    public int CurAbnormalCollideNum
    {
        get { return m_TempQuality.iCurAbnormalCollideNum.Value; }
        set { m_TempQuality.iCurAbnormalCollideNum.Value = value; }
    }
    public int CurCollideMonster
    {
        get { return m_TempQuality.iCurCollideMonster.Value; }
        set { m_TempQuality.iCurCollideMonster.Value = value; }
    }
    public float CurRunTimeSpace
    {
        get { return m_TempQuality.fCurRunTimeSpace.Value; }
        set { m_TempQuality.fCurRunTimeSpace.Value = value; }
    }
    public int CurStarNum
    {
        get { return m_TempQuality.iStars.Value; }
        set { m_TempQuality.iStars.Value = value; }
    }

    //当前Role ID, 行走时 CurRoleID = GetRoleID();
    public int CurRoleID
    {
        // The setter reloads skill data for the new role. For an unknown ID, GetUniqueAttribute
        // logs an error and the previous skill data is left in place.
        get { return m_iRoleID; }
        set
        {
            m_iRoleID = value;
            MasterUniqueAttribute muaTmp = GetUniqueAttribute();
            if (muaTmp != null)
            {
                m_TempQuality.mRoleSkill.InitSkillData(muaTmp.mSkillType,m_iRoleID);
            }
        }
    }
    //玩家当前星星数量
    public int CurLife
    {
        // The setter clamps negative values to 0, so assigning -2 stores 0, and the event receives
        // the stored, clamped value.
        get { return m_TempQuality.iCurLife.Value; }
        set { 
            m_TempQuality.iCurLife.Value = Mathf.Max(0, value);
            if (OnCurLifeChangeEvent != null)
            {
                OnCurLifeChangeEvent(m_TempQuality.iCurLife.Value);
            }
        }
    }
    public int CurMangetGold
    {
        get { return m_TempQuality.iCurMangetGold.Value; }
        set { m_TempQuality.iCurMangetGold.Value = value; }
    }
    public int CurPetScoreMultiple
    {
        get { return m_TempQuality.iPetScoreMultiple.Value; }
        set
        {
            // The setter clamps the multiple to at least 1, so 0 or a negative value becomes 1.
            m_TempQuality.iPetScoreMultiple.Value = Mathf.Max(1, value);
        }
    }
    public int CurLevel
    {
        get 
        {
            return m_iLevel;
        }
        set 
        {
            // m_iLevel is always updated. The role's saved level changes only when the current
            // role has data, and the getter reads m_iLevel, not the role data.
            m_iLevel = value;
            if (m_PerpQuality.RoleList.GetRoleData(CurRoleID) != null)
            {
                m_PerpQuality.RoleList.GetRoleData(CurRoleID).iLevel.Value = m_iLevel;
            }
        }
    }

    public int CurExp
    {
        // Reads 0 for a role the player doesn't own, and the setter ignores writes in that case.
        get { return m_PerpQuality.RoleList.HasRole(CurRoleID) == true ? m_PerpQuality.RoleList.GetRoleData(CurRoleID).iExp.Value : 0; }
        set { 
                if(m_PerpQuality.RoleList.HasRole(CurRoleID) == true)
                {
                     m_PerpQuality.RoleList.GetRoleData(CurRoleID).iExp.Value = value;
                }
        }
    }

    /// <summary>
    /// Saves the current role's data through RoleList.
    /// </summary>
    public void SaveRoleLevelData()
    {
        m_PerpQuality.RoleList.SaveData(CurRoleID);
    }

    public RoleLevelData RoleLevelData(int nLevel)
    {
        return m_MasterCommonAttribute.GetRoleLevelData(nLevel);
    }

    public StarData RoleCurStarData()
    {
        return m_PerpQuality.RoleList.GetRoleCurStarData(CurRoleID);
    }

    public StarData RoleNextStarData()
    {
        return m_PerpQuality.RoleList.GetRoleNextStarData(CurRoleID);
    }

    /// <summary>
    /// Updates the role's star data, then sets CurLife to the raw star level, which drops any kart
    /// and pet bonuses, and passes the new level to the skill object.
    /// </summary>
    public void UpdataRoleStarLevel(int nStarLevel)
    {
        m_PerpQuality.RoleList.UpdateRoleStarData(CurRoleID, nStarLevel);
        CurLife = nStarLevel;
        m_TempQuality.mRoleSkill.UpdateRollStar(nStarLevel);
    }
    

    //玩家当前行走速度
    public float CurSpeed
    {
        get { return m_TempQuality.fCurSpeed; }
        set { m_TempQuality.fCurSpeed = value; }
    }

    //玩家当前金币
    public int CurGold
    {
        get { return m_TempQuality.iCurGold.Value; }
        set {
            m_TempQuality.iCurGold.Value = value;
            if (OnCurGoldChangeEvent != null)
            {
                OnCurGoldChangeEvent(m_TempQuality.iCurGold.Value);
            }
        }
    }

    public bool HasDoubleGoldBuff
    {
        get { return m_TempQuality.bHasDoubleGoldBuff; }
        set { m_TempQuality.bHasDoubleGoldBuff = value; }
    }

    public bool HasMagnetBuff
    {
        get { return m_TempQuality.bHasMagnetBuff; }
        set { m_TempQuality.bHasMagnetBuff = value; }
    }

    //管理宝箱的数量。
    public int CurTreasureBoxNum
    {
        get { return m_TempQuality.nTreasureBoxNum.Value; }
        // Every assignment adds iTreasureBoxScore times the pet multiple to CurScore, whether the
        // count went up or down. With a box score of 100 and a multiple of 2, one assignment adds
        // 200, and the score event fires after the box event. Reset writes the field directly, so
        // it adds no score.
        set { 
            m_TempQuality.nTreasureBoxNum.Value = value; 
            if (OnCurTreasureBoxNumChangeEvent != null)
            {
                OnCurTreasureBoxNumChangeEvent(m_TempQuality.nTreasureBoxNum.Value);
            }

            CurScore += m_MasterCommonAttribute.iTreasureBoxScore * CurPetScoreMultiple;
        }
    }

    //玩家当前分数
    public int CurScore
    {
        get { return m_TempQuality.iCurScore.Value; }
        set { 
                m_TempQuality.iCurScore.Value = value;
                if (OnCurScoreChangeEvent != null)
                {
                    OnCurScoreChangeEvent(m_TempQuality.iCurScore.Value);
                }
        }
    }

    //计算最终分值
    public int GetFinalScore(int nGameScore, int nLevel, int nPetAdd, int nRoleAttributeAdd)
    {
        // The base score is scaled by 1 plus 1% per level, plus the pet and role percentages, then
        // truncated to int. For example, 1000 with level 0, pet 50 and role 50 gives 1000 × 2 =
        // 2000.
        return (int)(nGameScore * (1 + nLevel * 0.01f + nPetAdd * 1.0f / 100 + nRoleAttributeAdd * 1.0f / 100));
    }

    //计算最终金币
    public int GetFinalGold(int nGameGold, int nPetAdd, int nRoleAttributeAdd)
    {
        // The same percentage scaling as the score, without the level term. For example, 200 with
        // pet 25 and role 25 gives 300.
        return (int)(nGameGold * (1 + nPetAdd * 1.0f / 100 + nRoleAttributeAdd * 1.0f / 100));
    }

    public int GetFinalExtraGold(int nGameGold, int nPetAdd, int nRoleAttributeAdd)
    {
        // Returns only the bonus part of GetFinalGold. For example, 200 with pet 25 and role 25
        // gives 100.
        return (int)(nGameGold * (nPetAdd * 1.0f / 100 + nRoleAttributeAdd * 1.0f / 100));
    }

    //计算最终经验
    public int GetFinalExp(int nDistance, int expParam1, int nScore, int expParam2)
    {
        // A zero divisor is replaced with 50 for distance and 500 for score, which avoids dividing
        // by zero; negative values are used as given. Both divisions are integer divisions, so
        // 1234 distance and 5600 score with zero parameters give 24 + 11 = 35.
        if (expParam1 == 0)
        {
            expParam1 = 50;
        }
        if (expParam2 == 0)
        {
            expParam2 = 500;
        }
        return nDistance / expParam1 + nScore / expParam2;
    }

    public int GetRoleCount()
    {
        return m_MasterUniqueAttributeList.Count;
    }

    /// <summary>
    /// Returns the position of CurRoleID in the role list, or the list count when the ID is not
    /// present.
    /// </summary>
    public int GetRoleCurIndex()
    {
        int curIndex = 0;
        foreach (var TempMasterUniqueAttribute in m_MasterUniqueAttributeList)
        {
            if (TempMasterUniqueAttribute.iUID == CurRoleID)
                break;
            ++curIndex;
        }
        return curIndex;
    }

    //加载数据库
    public void LoadMasterDataBase(MasterDataBase db)
    {
        // db is read before any check, so it must not be null. AddRange appends, so each further
        // call adds the role entries again. Any failed check returns before the package and box
        // setup and leaves m_bIsInitialized false.
        m_MasterCommonAttribute = db.mCommonAttribute;
        m_MasterUniqueAttributeList.AddRange(db.mUniqueAttribute);

        //检测加载的数据是否有效
        if (m_MasterCommonAttribute == null
            || m_MasterCommonAttribute.defaultBoxAwardData.Count == 0
            || m_MasterCommonAttribute.defaultPackageData.Count == 0)
        {
            Debug.LogError("MasterCommonAttribute data err!");
            return;
        }
        if (m_MasterUniqueAttributeList.Count == 0)
        {
            Debug.LogError("MasterUniqueAttribute data err!");
            return;
        }
        //初始化背包
        m_PerpQuality.package.MaxPackageItemCount = m_MasterCommonAttribute.iMaxItemCount;
        m_PerpQuality.package.DefaultPackageDataList = m_MasterCommonAttribute.defaultPackageData;

        //初始化宝箱奖励
        m_PerpQuality.BoxReward.InitBoxAwardCfgData(m_MasterCommonAttribute.defaultBoxAwardData);

        // An hour outside 0..23 is only logged; loading continues.
        if (m_MasterCommonAttribute.iRandQueueHour < 0 || m_MasterCommonAttribute.iRandQueueHour > 23)
        {
            Debug.LogError("任务每日更新时间不在有效时间段内!");
        }
        //检测一下资源里是否有角色对应的音效存在
        for (int i = 0; i < m_MasterUniqueAttributeList.Count; ++i)
        {
            // Looks up each role's select sound so that missing clips show up at load time; the
            // returned clip is not used.
            AudioMgr.Instance().GetAudioClip(m_MasterUniqueAttributeList[i].mRoleSoundEffect.iRoleSelect);
        }
        m_bIsInitialized = true;
    }

    private void Awake()
    {
        // Loads server data during Awake, before Start reads the master database.
        LocalDataBaseHandle.LoadServerData();
    }

    private void Start()
    {
        // Skipped when the database has already been loaded. The "as" cast hands
        // LoadMasterDataBase null if the asset is not a MasterDataBase.
        if (!m_bIsInitialized)
        {
            MasterDataBase db = LoadAssetManager.Instance().GetDataBaseObj("MasterDatabase") as MasterDataBase;
            LoadMasterDataBase(db);
            LoadAssetManager.Instance().ReleaseDBObj("MasterDatabase");
        }
    }

    //用于回调更新任务UI事件
    public event QuestFlushUIEventHandle OnQuestFlushEvent;
    /// <summary>
    /// Raises OnQuestFlushEvent only when it has subscribers.
    /// </summary>
    public void OnQuestFlush()
    {
        if (OnQuestFlushEvent != null)
        {
            OnQuestFlushEvent();
        }
    }

    //回调更新UI元宝，金币数量
    public event QuestFlushUIEventHandle OnGoldOrDiamondNumChange;

    //用于回调MasterValueChange<int>事件
    public event MasterValueChange<int> OnCurGoldChangeEvent;
    /// <summary>
    /// Each of these events passes the value as stored after the property's setter has run,
    /// including any clamping.
    /// </summary>
    public event MasterValueChange<int> OnCurLifeChangeEvent;
    public event MasterValueChange<int> OnCurScoreChangeEvent;
    public event MasterValueChange<int> OnCurTreasureBoxNumChangeEvent;
    public event MasterValueChange<int> OnCurrentPetIDChangeEvent;

    /// <summary>
    /// Set only by Instance().
    /// </summary>
    static private Master s_Instance;
}
