/*
 * Singleton that holds the skill data list and looks entries up by skill type. Instance creates it
 * through KernelManager. Start loads the "SkillDatabase" asset unless LoadSkillDataBase was
 * already called, and IsInitialized reports when the data is ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillManger : MonoBehaviour
{
	static private SkillManger s_Instance = null;

     bool m_bIsInitialized = false;

     private List<SkillData> mSkillDatas = new List<SkillData>();

     public static SkillManger Instance()
     {
         if (s_Instance == null)
         {
             s_Instance = KernelManager.Instance().AddKernel<SkillManger>();
         }
			
         return s_Instance;
     }

    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

     public SkillData GetSkillData(SkillType skill)
     {
         // Returns the first match, or null when no entry has that type.
         return mSkillDatas.Find(a => a.mSkillType == skill);
     }

    public void LoadSkillDataBase(SkillDatabase db)
    {
        mSkillDatas = db.mSkillData;
        // Startup waits for this flag before leaving the boot scene.
        m_bIsInitialized = true;
    }

    void Start()
    {
        if (!m_bIsInitialized)
        {
            SkillDatabase db = LoadAssetManager.Instance().GetDataBaseObj("SkillDatabase") as SkillDatabase;
            LoadSkillDataBase(db);
            LoadAssetManager.Instance().ReleaseDBObj("SkillDatabase");
        }
    }
}
