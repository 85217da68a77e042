/*
 * Holds pet configuration records loaded from a database asset, indexed by ID and also grouped by
 * how each pet is obtained, and tracks egg collection progress. Start loads the "PetDatabase"
 * asset once through LoadDatabase, which fills both dictionaries and sets the initialized flag.
 * Collection requests flow from CollectPetOfTypeLogin or other callers into CollectPetOfType. That
 * method calls CollectPet for every pet ID of the given type. CollectPet raises the per-pet
 * counter, saves it, and on completion cascades into FromOwnPetNum pets, records mGetEggData,
 * fires OnPetCollected and reports a quest. The skill queries all read the pet currently selected
 * in Master.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region class PetManager

// Pet【宠物】 属性数据基
public class PetManager : MonoBehaviour
{
	
	// Pet属性数据管理器
	private static PetManager   s_Instance;
	
	// Pet列表 - 宠物属性
	private Dictionary<int,PetData> m_PetDataList = new Dictionary<int, PetData>();

    //key 为 category　，value 为 该category下宠物的id
    private Dictionary<EPetGetType, List<int>> m_PetGetTypeListDic = new Dictionary<EPetGetType, List<int>>();
	
	// 是否初始化数据表
	private bool				m_bIsInitialized;

    public event PetCollectedEvent OnPetCollected;
	
	
	/// <summary>
	/// Lazily creates the singleton through KernelManager on the first call; later calls return the
	/// cached instance.
	/// </summary>
	public static PetManager Instance()
	{
		if( s_Instance == null )
		{	
			s_Instance = KernelManager.Instance().AddKernel<PetManager>();
		}
		
		return s_Instance;
	}

    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }
	
    /// <summary>
    /// 最后一个获得蛋的宠物数据
    /// </summary>
    public PetData mGetEggData { get; set;}

    private int _MasterMaxOrigin = 0;
    /// <summary>
    /// 用户解锁的最大星级台阶
    /// </summary>
    public int m_MasterMaxOrigin 
    {
        get
        {
            // A value of zero or below counts as not yet read, so every get retries the current
            // role's star value until a positive one is cached.
            if(_MasterMaxOrigin <= 0)
            {
                Master master = Master.Instance();
                int roleId = master.CurRoleID;
                RoleData rd = master.GetRoleList().GetRoleData(roleId);
                if(rd != null)
                {
                    _MasterMaxOrigin = rd.iStar.Value;
                }
            }
            if(_MasterMaxOrigin > 0)
            {
                return _MasterMaxOrigin;
            }
            else
            {
                // Falls back to 5 when neither the setter nor the role data supplied a positive
                // value, for example when no role data is found.
                return 5;
            }
        }
        set
        {
            _MasterMaxOrigin = value;
        }
    }


	// Use this for initialization
	void Start () 
	{
		// 读数据
		if( m_bIsInitialized == false )
		{	
			// Reads the asset only if LoadDatabase has not already run; the asset is released
			// right after, since LoadDatabase has copied the record references into the
			// dictionaries.
			PetDataBase database = LoadAssetManager.Instance().GetDataBaseObj("PetDatabase") as PetDataBase;
			LoadDatabase(database);
			
			// 释放数据
			LoadAssetManager.Instance().ReleaseDBObj("PetDatabase");

            mGetEggData = null;
		}
	}
	
	// 加载数据表
	public void LoadDatabase(PetDataBase petDB)
	{
		m_PetDataList.Clear();
		
		foreach(PetData itemData in petDB.m_PetDataList)
		{
            // Dictionary.Add throws on a repeated m_nID, so pet IDs in the database must be
            // unique.
            m_PetDataList.Add(itemData.m_nID, itemData);

            // The first pet of each type creates its list; later ones append, so each list keeps
            // database order.
            if (m_PetGetTypeListDic.ContainsKey(itemData.m_eGetType))
            {
                m_PetGetTypeListDic[itemData.m_eGetType].Add(itemData.m_nID);
            }
            else
            {
                List<int> list = new List<int>();
                list.Add(itemData.m_nID);
                m_PetGetTypeListDic[itemData.m_eGetType] = list;
            }

		}	
		
		m_bIsInitialized = true;
	}
	
	
	
	// 获得指定ID的宠物数据
	public PetData GetPetData( int nID )
	{
		if( m_PetDataList.ContainsKey(nID) == true )
		{			
			return m_PetDataList[nID];
		}
		
        // An ID of 0 returns null without logging; any other unknown ID logs an error before
        // returning null.
        if(nID != 0)
        {
            Debug.LogError(string.Format("---Not find ID[{0}] Pet Data!", nID));
        }
	
		return null;
	}
	
	// 返回当前的宠物列表
	public Dictionary<int,PetData>  GetPetDataDic()
	{
		// Returns the live dictionary rather than a copy, and null if LoadDatabase has not run
		// yet.
		if( m_bIsInitialized )
		{			
			return m_PetDataList;
		}
	
		Debug.LogError("PetDataBase not init");
		return null;
	}

    //登陆宠物收集
    public void CollectPetOfTypeLogin()
    {
        // Compares the stored login day with today's value; only a strictly later day grants a
        // collection, so several logins on the same day give one point. The new day is saved in
        // memory and to local storage before collecting.
        int lastTimeStamp = Master.Instance().GetPerpetualQuality().CurrentLoginDay;
        int todayTimeStamp = Utility.GetUnixTimeStampOfDays();
        if(todayTimeStamp > lastTimeStamp)
        {
            Master.Instance().GetPerpetualQuality().CurrentLoginDay = todayTimeStamp;
            LocalDataBaseHandle.HandleMasterItem("CurrentLoginDay", todayTimeStamp.ToString());
            CollectPetOfType(EPetGetType.FromLogin,1);
        }
    }
    //统一接口收集对应类型的宠物
    public void CollectPetOfType(EPetGetType type, int collectNum)
    {
        // An unknown type does nothing.
        if (m_PetGetTypeListDic.ContainsKey(type))
        {
            List<int> listPets = m_PetGetTypeListDic[type];
            foreach (int nPetID in listPets)
            {
                CollectPet(nPetID, collectNum);
            }
        }
    }
	
    //Pet 养成度增加方法
    public void CollectPet(int nPetID, int collectNum)
    {
        PetInstanceData petInstanceData = Master.Instance().GetPetList().GetOrCreatePetInstanceData(nPetID);
        // Only pets that are not yet hatched (level 0 and born time 0) gain collection progress;
        // hatched pets ignore it.
        if (petInstanceData.iLevel.Value == 0 && petInstanceData.iBornTime.Value == 0)//未孵出宠物
        {
            PetData petData = GetPetData(nPetID);
            if (petData != null && petInstanceData.iCollect.Value < petData.m_nGetNum)
            {
                // Clamped to the target, e.g. iCollect 8 + collectNum 5 with m_nGetNum 10 gives
                // 10, not 13.
                petInstanceData.iCollect.Value = Mathf.Min(petInstanceData.iCollect.Value + collectNum, petData.m_nGetNum);
				
                LocalDataBaseHandle.HandlePetDataItem(petInstanceData, SQLHandle.Update);

                // Fires only on the call that reaches the target, because the check above rejects
                // pets already at m_nGetNum.
                if (petInstanceData.iCollect.Value == petData.m_nGetNum)
                {
                    Debug.Log("Colletct pet " + nPetID +" over at "+ petInstanceData.iBornTime.Value);

                    // Finishing one pet adds 1 to every FromOwnPetNum pet, which can complete and
                    // cascade further; a pet already at its target is skipped by the check above.
                    CollectPetOfType(EPetGetType.FromOwnPetNum, 1);
                    mGetEggData = petData;
                    if(OnPetCollected != null)
                    {
                        OnPetCollected();
                    }
                    Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_GET_PET_EGG, nPetID, 0);
                }
			}
        }
    }


    /// <summary>
    /// Only an AddOneLife skill grants extra lives; any other skill or a missing pet gives 0.
    /// </summary>
    public int GetPetAddLife(int petId)
    {
        PetData petData = GetPetData(petId);
        if (petData != null && petData.m_eSkillType == EPetSkillType.AddOneLife)
        {
            return petData.m_nSkillNum;
        }
        return 0;
    }

    /// <summary>
    /// Returns the skill's condition value for the two timed skill types, or 0 for any other skill
    /// or when no pet data is found.
    /// </summary>
    public int GetPetSkillTime()
    {
        int petId = Master.Instance().CurrentPetID;
        PetData petData = GetPetData(petId);
        if (petData != null)
        {
            if (petData.m_eSkillType == EPetSkillType.AddLifeEveryTime || petData.m_eSkillType == EPetSkillType.AddScoreEveryTime)
            {
                return petData.m_nSkillConditionNum;
            }
        }
        return 0;
    }
    public bool IsPetGetTimeSkill()
    {
        int petId = Master.Instance().CurrentPetID;
        PetData petData = GetPetData(petId);
        if (petData != null)
        {
            EPetSkillType skillType = petData.m_eSkillType;
            if (skillType == EPetSkillType.AddLifeEveryTime || skillType == EPetSkillType.AddScoreEveryTime)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsPetGetAddLifeEveryTimeSkill()
    {
        int petId = Master.Instance().CurrentPetID;
        PetData petData = GetPetData(petId);
        if (petData != null)
        {
            EPetSkillType skillType = petData.m_eSkillType;
            if (skillType == EPetSkillType.AddLifeEveryTime)
            {
                return true;
            }
        }
        return false;        
    }

    /// <summary>
    /// Only AddScoreEveryTime acts here; an AddLifeEveryTime pet reaching its time does nothing in
    /// this method.
    /// </summary>
    public void OnPetSkillTimeReach(BufferController buffContrl)
    {
        int petId = Master.Instance().CurrentPetID;
        PetData petData = GetPetData(petId);
        if (petData != null)
        {
            EPetSkillType skillType = petData.m_eSkillType;
            // 边加分边加时
            if (skillType == EPetSkillType.AddScoreEveryTime)
            {
                Debug.Log("pet Fire AddScorEveryTime");
                if (buffContrl == null)
                {
                    Debug.LogError("GameObject have not BufferController");
                    return;
                }

                Buffer buffer = buffContrl.AddBuffer(BufferType.BUF_PET_ADD_SCORE);
                if (buffer != null)
                {
                    // Configures the buffer from the pet's skill last-time and skill-number
                    // values; a null buffer from AddBuffer is skipped silently.
                    buffer.InitBuffer(new PetAddScoreBuffer.PetAddScoreInitData(petData.m_nSkillLastTime, petData.m_nSkillNum));
                }
            }
        }
    }
}
#endregion
