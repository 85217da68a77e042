/*
 * Boot sequence. Start sets the frame rate, creates the kernel, validates the local database,
 * hooks the asset manager's metadata-complete event and passes the asset manager to the loading
 * UI. When the event fires, the handler creates the manager singletons. Update then polls until
 * the listed managers report initialized, shows a first-run text if the saved app version differs
 * from the configured one, and loads the "Hall" scene once.
 */
using UnityEngine;

public class Startup : MonoBehaviour
{
	private bool m_bAssetsDone = false;
	private LoadAssetManager m_LoadAssetManager;
	private StartLoadingUI m_StartLoadingUI;

	void Start ()
    {
		Application.targetFrameRate = 45;
        KernelManager.Instance();
        LocalDataBaseHandle.ValidDataBase();

		m_LoadAssetManager = LoadAssetManager.Instance();
		if(m_LoadAssetManager != null)
		{
			m_LoadAssetManager.OnLoadLoadMetaDatabaseComplete += HandleOnLoadLoadMetaDatabaseComplete;
		}

		GameObject startLoadingUI = GameObject.Find("StartLoadingUI");
		if(startLoadingUI != null)
		{
			startLoadingUI.transform.position = new Vector3(0, 100, 1);

			// Kept alive across the scene change to Hall.
			DontDestroyOnLoad(startLoadingUI);
			m_StartLoadingUI = startLoadingUI.GetComponent<StartLoadingUI>();
			if(m_StartLoadingUI != null)
			{
				m_StartLoadingUI.Init(m_LoadAssetManager);
			}
		}
	}

	void HandleOnLoadLoadMetaDatabaseComplete()
	{
		Debug.Log("HandleOnLoadLoadMetaDatabaseComplete");
		// These calls only create the singletons; Update polls each listed manager's IsInitialized
		// before moving on.
		ItemMgr.Instance();
		Master.Instance();
		StringManager.Instance();
		PetManager.Instance();
		AudioMgr.Instance();
		MissionManager.Instance();
		GiftDataManager.Instance();
		TaskManager.Instance();
		SkillManger.Instance();
		WeekBattleMgr.Instance();
		RoadCreater.Instance();
		RoadManager.Instance();
        StatisticManager.Instance();
		CommunMgr.Instance();
		AchievementsMgr.Instance();
		MountManager.Instance();
		PayMgr.Instance();
		QuestManager.Instance();
		MessageBox.Instance();

		m_bAssetsDone = true;
	}

	void Update ()
    {
		// Every condition must hold in the same frame. RoadCreater, StatisticManager, CommunMgr,
		// AchievementsMgr and PayMgr are created above but not checked here.
		if(m_bAssetsDone
			&& LoadAssetManager.Instance().IsInitialized()
			&& RoadManager.Instance().IsRoadTemplateConfigLoaded()
			&& Master.Instance().IsInitialized()
			&& ItemMgr.Instance().IsInitialized()
            && AudioMgr.Instance().IsInitialized()
            && LocalDataBaseHandle.IsDataBaseOK
			&& SkillManger.Instance().IsInitialized()
			&& StringManager.Instance().IsInitialized()
			&& PetManager.Instance().IsInitialized()
			&& MissionManager.Instance().IsInitialized()
			&& GiftDataManager.Instance().IsInitialized()
			&& TaskManager.Instance().IsInitialized()
			&& WeekBattleMgr.Instance().IsInitialized()
			&& QuestManager.Instance().IsInitialized()
			&& MountManager.Instance().IsInitialized()
				&& MessageBox.Instance().IsInitialized()
		)
		{
			// PlatformIOManager初始化
			PlatformIOManager.Instance();

			Master master = Master.Instance();

			// Cleared first so the scene load is requested only once.
			m_bAssetsDone = false;
			if(Master.Instance().GetPerpetualQuality().DBAppVersion != Master.Instance().GetCommonAttribute().strVersion && m_StartLoadingUI != null)
			{
				m_StartLoadingUI.ShowFirstRunText();
			}
			Application.LoadLevelAsync("Hall");
		}
	}

	void OnDestroy ()
    {
		if(m_LoadAssetManager != null)
		{
			// Detaches the handler so the asset manager no longer calls into this destroyed
			// component.
			m_LoadAssetManager.OnLoadLoadMetaDatabaseComplete -= HandleOnLoadLoadMetaDatabaseComplete;
		}
	}
}
