/*
 * Builds and animates the end-of-run report screen. InitData reads the run's results from Master.
 * It works out the final score, gold and experience with level, star and pet bonuses, applies and
 * saves the level-up, credits the gold and records the mission result. Start then finds the
 * widgets by path, hooks the buttons and starts coroutines that count the score up, fill the level
 * bar, open the chest and reveal the stars, all reading fields InitData filled, so InitData has to
 * run before Start. Update keeps the top-bar diamond and gold totals in step with the package
 * every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLevelReportUI : MonoBehaviour {
	private GameObject			mBtnUpgrade						= null;
	private GameObject			mBtnPlayAgain					= null;
	private GameObject 			mBtnStageSelect					= null;
	private GameObject			mBtnPet							= null;

	private GameObject			mBtnAddDiamond					= null;
	private GameObject			mBtnAddGold						= null;

	private UILabel				mULDiamond						= null;
	private UILabel				mULGold							= null;

	private UILabel			 	mULScore						= null;
	private UILabel				mULPetAward						= null;
	private UILabel				mULLvAward						= null;
	private UILabel				mULStarAward					= null;

	private UILabel				mULGoldScore					= null;
	private UILabel				mULGoldScoreAdd					= null;

	private UILabel				mULLevel						= null;
	private UIProgressBar		mProBarLv						= null;

	private GameObject			mChestObj						= null;
	private GameObject			mObjItem1						= null;
	private GameObject			mObjItem2						= null;
	private GameObject			mObjItem3						= null;

	private GameObject			mStar1							= null;
	private GameObject			mStar2							= null;
	private GameObject			mStar3							= null;

	private GameObject			mResultSucc						= null;
	private GameObject			mResultFail						= null;

	private Game				mGameScene						= null;
	private GameSceneUIMgr		mUIMgr							= null;

	private Master				mMaster							= null;

	string						strDistanceDesc					= null;

    /// <summary>
    /// Rewards from the chests opened this run, keyed by the value handed to the package as the
    /// item; filled by BoxRewardShow and read again by DelayShowBoxReward and ShowBoxRewardItem.
    /// </summary>
    Dictionary<int, RewardData> mBoxRewardList;

	/// <summary>
	/// Final score after bonuses, set in InitData; DelayShowScore counts the label up to it and
	/// UpdateMission reports it.
	/// </summary>
	private int					nScore							= 0;
	/// <summary>
	/// Gold picked up in the run, the bonus part shown as "+n", and the total credited to the
	/// package, all set in InitData.
	/// </summary>
	private int					nCurGold						= 0;
	private int					nAddGold						= 0;
	private int					nGold							= 0;
	
	private int					nDistance						= 0;

	private int					nPetAddScore					= 0;
	private int					nPetAddGold						= 0;
	
	private int					nLevelAddScore					= 0;

	private int					nStarAddGold					= 0;

	/// <summary>
	/// Level and experience before and after UpgradeLevel applies this run's experience gain
	/// (nAddExp).
	/// </summary>
	private int					nCurLevel						= 0;
	private int					nCurExp							= 0;
	private int					nNewLevel						= 0;
	private int					nNewExp							= 0;
	private int					nAddExp							= 0;

	/// <summary>
	/// Level bar positions: the whole part counts levels gained and the fraction is experience over
	/// the level's maximum, e.g. 30 of 100 gives 0.3.
	/// </summary>
	private float				fOldLevel						= 0;
	private float				fNewLevel						= 0;

	/// <summary>
	/// Stars earned, filled by UpdateMission; it stays 0 when the mission has no config, which
	/// makes Start show the failure panel.
	/// </summary>
	private int					iStars							= 0;
	/// <summary>
	/// Mission ID as it stood when the report opened, put back by OnBtnPlayAgain.
	/// </summary>
	private int					iOldMissionID					= 0;

    //数据统计
    private StatisticManager    m_StatisticManager              = null;

	public void InitData(Game scene, GameSceneUIMgr uimgr) {
        mGameScene = scene;
        mUIMgr = uimgr;

		// The old level, experience and gold are read before UpgradeLevel overwrites the level and
		// experience in Master below, so the report can show both.
		nCurLevel = Master.Instance().CurLevel;
		nDistance = (int)Master.Instance().CurDistance;
		nCurExp = Master.Instance().CurExp;
		nCurGold = Master.Instance().CurGold;
		nCurExp = Master.Instance().CurExp;

		mMaster = Master.Instance();
		int nTmp = Master.Instance().CurScore;
		RoleLevelData roleLvData = Master.Instance().RoleLevelData(Master.Instance().CurLevel);
		if(roleLvData != null) {
			nLevelAddScore += roleLvData.iScoreAdd;
			// A non-positive maximum is clamped to 1 on the level data object itself, so the ratio
			// below never divides by zero.
			if(roleLvData.iMaxExp <= 0) {
				roleLvData.iMaxExp = 1;
			}
			fOldLevel = nCurExp * 1f / (roleLvData.iMaxExp * 1f);
		}

		StarData starData = Master.Instance().RoleCurStarData();
		if(starData != null) {
			nStarAddGold = starData.iAddGold;
		}
		PetLevelData petLvData = Master.Instance().GetPetList().GetCurrentPetAddData();
		if(petLvData != null) {
			nPetAddScore = petLvData.m_nScoreAdd;
			nPetAddGold = petLvData.m_nGoldAdd;
		} else {
			nPetAddScore = 0;
			nPetAddGold = 0;
		}	
		// The score is computed before the experience because GetFinalExp takes the final score as
		// one of its inputs.
		nScore = Master.Instance().GetFinalScore(nTmp, nCurLevel, nPetAddScore, nLevelAddScore);
		nAddGold = Master.Instance().GetFinalExtraGold(nCurGold, nPetAddGold, nStarAddGold);
		nGold = Master.Instance().GetFinalGold(nCurGold, nPetAddGold, nStarAddGold);
		nAddExp = Master.Instance().GetFinalExp(nDistance, Master.Instance().GetCommonAttribute().iExpValue1, nScore, Master.Instance().GetCommonAttribute().iExpValue2);
		Debug.Log(string.Format("-----Result Score[{0}] Dis[{1}] Exp[{2}] Gold[{3}]", nScore, nDistance, nAddExp, nGold));
		// UpgradeLevel returns the resulting level and leftover experience through the ref
		// arguments, which are then written back to Master and saved.
		Master.Instance().GetCommonAttribute().UpgradeLevel(nCurLevel, nCurExp, nAddExp, ref nNewLevel, ref nNewExp);
		Master.Instance().CurLevel = nNewLevel;
		Master.Instance().CurExp = nNewExp;
		Master.Instance().SaveRoleLevelData();

		// Only the total nGold goes into the package; nAddGold is used just for the "+n" label.
		mMaster.GetPackage().UpdateItemCount(EItemType.IT_MONEY_GOLD, nGold);
		RoleLevelData newRoleLvData = Master.Instance().RoleLevelData(Master.Instance().CurLevel);
		if(newRoleLvData != null) {
			if(newRoleLvData.iMaxExp <= 0) {
				newRoleLvData.iMaxExp = 1;
			}
			fNewLevel = nNewExp * 1f / (newRoleLvData.iMaxExp * 1f);
		}
		// Each level gained adds one whole unit, so the bar wraps once per level: level 2 at
		// 30/100 (0.3) rising to level 3 with 20/200 gives 0.1 + 1 = 1.1.
		if(nCurLevel < nNewLevel) {
			fNewLevel += nNewLevel * 1f - nCurLevel * 1f;
		}

        // The run's music and effects are silenced before the report sound plays so they don't
        // overlap.
        AudioMgr.Instance().StopBackGroundMusic();
        AudioMgr.Instance().StopAllSoundEffect();
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BACKGROUND_OVER);

		// Reports one play to PetManager under the FromPlayNum type.
		PetManager.Instance().CollectPetOfType(EPetGetType.FromPlayNum, 1);

        // update mission
        UpdateMission();
	}

    private void UpdateMission()
    {
        // The ID is saved before the early return, so replay can restore it even when the mission
        // has no config.
        iOldMissionID = Master.Instance().CurMissionID;

        MissionConfig missionConfig = MissionManager.Instance().GetMissionConfig(Master.Instance().CurMissionID);

        // With no config nothing is reported or recorded and iStars keeps its value of 0.
        if (missionConfig == null)
        {
            return;
        }

        int iCurValue = 0;

        float fProgress = 0f;

        // Fills the star count, the current task value and a progress fraction through the ref
        // arguments.
        Master.Instance().GetTaskProgress().GetCurTaskProgress(ref iStars,ref iCurValue,ref fProgress);

        // Sends the old and new level and experience, so this has to run after InitData's
        // level-up.
        StatisticManager.Instance().ReportGameEvent_GameReport(EStatGetWay.StageReport,
                                                               Master.Instance().CurRoleID,
                                                               Master.Instance().CurMissionID,
                                                               Master.Instance().CurrentPetID,
                                                               iStars, 
                                                               nGold, 
                                                               nAddExp,
                                                               nCurExp,
                                                               nNewExp,
                                                               nNewLevel,
                                                               nCurLevel,nScore);
        // All three task checks use the same iCurValue, so each task is judged against one shared
        // progress value.
        Master.Instance().GetMissionRecords().UpdateRecord(Master.Instance().CurMissionID, 
                                                            iStars, 
                                                            (int)Master.Instance().CurDistance, 
                                                            TaskManager.Instance().IsCompleteTask(missionConfig.iFirstTaskID,iCurValue),                                                            
                                                            TaskManager.Instance().IsCompleteTask(missionConfig.iSecondTaskID,iCurValue),
                                                            TaskManager.Instance().IsCompleteTask(missionConfig.iThirdTaskID,iCurValue));
    }

	private void OnBtnUpgrade(GameObject obj) {
		if(null != mUIMgr) {
			mUIMgr.OpenUpCharUI();
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the calls after it still run and can read
	/// this object's fields.
	/// </summary>
	private void OnBtnPlayAgain(GameObject obj) {
		Destroy(gameObject);
		if(mGameScene != null) {
			mGameScene.EndGame("Game");
		}

        // Puts back the mission ID captured in UpdateMission if it has changed since, so the
        // replay uses the mission just reported.
        if (Master.Instance().CurMissionID != iOldMissionID)
        {
            Master.Instance().CurMissionID = iOldMissionID;
        }

		GameSceneUIMgr.ShowLoadingUI(GameSceneUIMgr.LoadingUIShowType.LOADUI_SHOW_STAGE);
	}

	/// <summary>
	/// Tells the hall to wait on stage selection, ends the game without a scene argument and shows
	/// the normal loading screen instead of the stage one.
	/// </summary>
	private void OnBtnStageSelect(GameObject obj) {
        Hall.HallShowType(Hall.HallWaitState.HALL_WAIT_STAGE);

		Destroy(gameObject);
		if(mGameScene != null) {
			mGameScene.EndGame();
        }
        
        GameSceneUIMgr.ShowLoadingUI(GameSceneUIMgr.LoadingUIShowType.LOADUI_SHOW_NORMAL);
	}

	private void OnBtnPet(GameObject obj) {

		if (mUIMgr != null)
		{
			mUIMgr.OpenUpPetUI();
		}

	}

	/// <summary>
	/// Public entry that behaves exactly like pressing the replay button.
	/// </summary>
	public void OnCollectPet() 
	{

		OnBtnPlayAgain(gameObject);

	}	
	private void OnBtnAddDiamond(GameObject obj) {
		Debug.Log("-----4------");
	}
	
	private void OnBtnAddGold(GameObject obj) {
		Debug.Log("-----5------");
	}

	/// <summary>
	/// These setters each do nothing when their label was not found by Start.
	/// </summary>
	private void UpdateDiamond(int nValue) {
		if(null != mULDiamond) {
			mULDiamond.text = nValue.ToString();
		}
	}

	private void UpdateGold(int nValue) {
		if(null != mULGold) {
			mULGold.text = nValue.ToString();
		}
	}

	private void UpdateCurGold(int nValue) {
		if(null != mULGoldScore) {
			mULGoldScore.text = nValue.ToString();
		}
	}

	private void UpdateCurGoldAdd(int nValue) {
		if(null != mULGoldScoreAdd) {
			// Shown with a leading plus, e.g. 25 becomes "+25".
			mULGoldScoreAdd.text = string.Format("+{0}", nValue);
		}
	}

	private void PetAddScorePercent(int nValue) {
		if(null != mULPetAward) {
			mULPetAward.text = string.Format("{0}%", nValue);
		}
	}

	private void StarAddScorePercent(int nValue) {
		if(null != mULStarAward) {
			mULStarAward.text = string.Format("{0}%", nValue);
		}
	}

	private void LevelAddScorePercent(int nValue) {
		if(null != mULLvAward) {
			mULLvAward.text = string.Format("{0}%", nValue);
		}
	}

	private void LevelShow(int nValue) {
		if(null != mULLevel) {
			mULLevel.text = nValue.ToString();
		}
	}

	private void LevelProgress() {
		// Animates from the old bar position to the new one computed in InitData.
		StartCoroutine(DelayShowLevelProgress(fOldLevel, fNewLevel));
	}

	/// <summary>
	/// Advances the value one unit per second of scaled time and shows only its fractional part.
	/// From 0.3 to 1.1 the bar fills to the end, wraps to empty and stops near 0.1, possibly one
	/// frame's step past the end value.
	/// </summary>
	IEnumerator DelayShowLevelProgress(float fSartValue, float fEndValue) {
		bool bTag = true;
		if(null != mProBarLv) {
			mProBarLv.value = fSartValue;
		}
		while(bTag) {
			fSartValue += Time.deltaTime / 1f;
			yield return 0;
			if(null != mProBarLv) {
				// Subtracting the floor keeps the bar between 0 and 1, e.g. 1.05 shows as 0.05.
				mProBarLv.value = fSartValue - Mathf.FloorToInt(fSartValue);
			}
			if(fSartValue >= fEndValue) {
				bTag = false;
			}
		}
	}

	/// <summary>
	/// Every chest reward is credited to the package and reported before anything is shown, then
	/// the chest animation starts.
	/// </summary>
	private void BoxRewardShow() {
		mBoxRewardList = mMaster.GetBoxAward().GetBoxRewardList(mMaster.CurTreasureBoxNum);

        foreach (KeyValuePair<int,RewardData> kvp in mBoxRewardList)
        {
            mMaster.GetPackage().UpdateItemCount(kvp.Key, kvp.Value.nNO);

            StatisticManager.Instance().ReportEvent_items(kvp.Key, kvp.Value.nNO, EStatGetWay.EOpenBox);
        }

		StartCoroutine("DelayShowBoxReward");
	}

	/// <summary>
	/// With no rewards the chest stays hidden; otherwise it shows for 2.2 seconds before the item
	/// icons replace it. Either way it ends hidden and detached from this UI.
	/// </summary>
	IEnumerator DelayShowBoxReward() {
		if(mBoxRewardList.Count == 0) {
			mChestObj.SetActive(false);
			mChestObj.transform.parent = null;
		} else {
			mChestObj.SetActive(true);
		}
		yield return new WaitForSeconds(2.2f);
		ShowBoxRewardItem();
		mChestObj.SetActive(false);
		mChestObj.transform.parent = null;
	}

	private void ShowBoxRewardItem() {
        // Copied into a list so the rewards can be indexed by slot.
        List<RewardData> list = new List<RewardData>();
        foreach (KeyValuePair<int,RewardData> kvp in mBoxRewardList)
        {
            list.Add(kvp.Value);
        }

        // One reward uses the first slot, two use the second and third slots and three use all;
        // any other count shows no items. Each shown slot gets a new GameReportAwardItem, given
        // its data at once so its Start finds the tweens ready.
        if (list.Count == 1)
        {
			mObjItem1.SetActive(true);
			GameReportAwardItem tmpItem1 = mObjItem1.AddComponent<GameReportAwardItem>();
			tmpItem1.InitData(list[0]);
        }
        else if (list.Count == 2)
        {
			mObjItem2.SetActive(true);
			mObjItem3.SetActive(true);
			GameReportAwardItem tmpItem2 = mObjItem2.AddComponent<GameReportAwardItem>();
			tmpItem2.InitData(list[0]);
			GameReportAwardItem tmpItem3 = mObjItem3.AddComponent<GameReportAwardItem>();
			tmpItem3.InitData(list[1]);
        }
        else if (list.Count == 3)
        {
			mObjItem1.SetActive(true);
			mObjItem2.SetActive(true);
			mObjItem3.SetActive(true);

			GameReportAwardItem tmpItem1 = mObjItem1.AddComponent<GameReportAwardItem>();
			tmpItem1.InitData(list[0]);
			GameReportAwardItem tmpItem2 = mObjItem2.AddComponent<GameReportAwardItem>();
			tmpItem2.InitData(list[1]);
			GameReportAwardItem tmpItem3 = mObjItem3.AddComponent<GameReportAwardItem>();
			tmpItem3.InitData(list[2]);
        }
	}

	/// <summary>
	/// Counts the label up linearly over two seconds, e.g. a score of 1000 reads about 500 after
	/// one second, then sets the exact score so truncation never leaves it short.
	/// </summary>
	IEnumerator DelayShowScore() {
		bool bTag = true;
		float fPassTime = 0f;
		while(bTag) {
			fPassTime += Time.smoothDeltaTime;
			int nValue = (int)(fPassTime / 2f * nScore);
			mULScore.text = nValue.ToString();
			yield return 0;
			if(fPassTime >= 2f) {
				bTag = false;
			}
		}
		mULScore.text = nScore.ToString();
	}

	/// <summary>
	/// Reveals the stars one at a time, 0.6 seconds apart, with a sound for each; a count outside 1
	/// to 3 shows none.
	/// </summary>
	IEnumerator DelayShowStars() {
		if(iStars == 0) {
			yield break;
		} else if(iStars == 1) {
			mStar1.SetActive(true);
			AudioMgr.Instance().PlaySoundEffect(AudioType.AD_REPORT_STAR);
		} else if(iStars == 2) {
			mStar1.SetActive(true);
			AudioMgr.Instance().PlaySoundEffect(AudioType.AD_REPORT_STAR);
			yield return new WaitForSeconds(0.6f);
			AudioMgr.Instance().PlaySoundEffect(AudioType.AD_REPORT_STAR);
			mStar2.SetActive(true);
		} else if(iStars == 3) {
			mStar1.SetActive(true);
			AudioMgr.Instance().PlaySoundEffect(AudioType.AD_REPORT_STAR);
			yield return new WaitForSeconds(0.6f);
			mStar2.SetActive(true);
			AudioMgr.Instance().PlaySoundEffect(AudioType.AD_REPORT_STAR);
			yield return new WaitForSeconds(0.6f);
			mStar3.SetActive(true);
			AudioMgr.Instance().PlaySoundEffect(AudioType.AD_REPORT_STAR);
		}
	}
	// Use this for initialization
	void Start () {
		// Every widget is looked up by path under this object, and all of them must be found
		// before anything is shown or hooked.
		Utility.InitGameObject("Camera/Panel/UpgradeButton", transform, ref mBtnUpgrade);

		Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/RMB/AddButton", transform, ref mBtnAddDiamond);
		Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopLeft/RMB/Text", transform, ref mULDiamond);

		Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Gold/AddButton", transform, ref mBtnAddGold);
		Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopLeft/Gold/Text", transform, ref mULGold);

		Utility.InitComponent<UILabel>("Camera/Panel/Score", transform, ref mULScore);

		Utility.InitComponent<UILabel>("Camera/Panel/PetReward/Label", transform, ref mULPetAward);
		Utility.InitComponent<UILabel>("Camera/Panel/LevelReward/Label", transform, ref mULLvAward);
		Utility.InitComponent<UILabel>("Camera/Panel/StarReward/Label", transform, ref mULStarAward);

		Utility.InitComponent<UILabel>("Camera/Panel/Gold/Text", transform, ref mULGoldScore);
		Utility.InitComponent<UILabel>("Camera/Panel/Gold/AddText", transform, ref mULGoldScoreAdd);

		Utility.InitComponent<UILabel>("Camera/Panel/Level/Text", transform, ref mULLevel);
		Utility.InitComponent<UIProgressBar>("Camera/Panel/Level/ProgressBar", transform, ref mProBarLv);
		
		Utility.InitGameObject("Camera/Panel/RetryButton", transform, ref mBtnPlayAgain);
		Utility.InitGameObject("Camera/Panel/PlayAgainButton", transform, ref mBtnStageSelect);
		Utility.InitGameObject("Camera/Panel/UpPetButton", transform, ref mBtnPet);

		Utility.InitGameObject("Camera/Chest", transform, ref mChestObj);

		Utility.InitGameObject("Camera/Panel/Item1", transform, ref mObjItem1);
		Utility.InitGameObject("Camera/Panel/Item2", transform, ref mObjItem2);
		Utility.InitGameObject("Camera/Panel/Item3", transform, ref mObjItem3);

		Utility.InitGameObject("Camera/Panel/Star/Star1/Star1", transform, ref mStar1);
		Utility.InitGameObject("Camera/Panel/Star/Star2/Star2", transform, ref mStar2);
		Utility.InitGameObject("Camera/Panel/Star/Star3/Star3", transform, ref mStar3);
		
		Utility.InitGameObject("Camera/Panel/Result/Success", transform, ref mResultSucc);
		Utility.InitGameObject("Camera/Panel/Result/Failed", transform, ref mResultFail);

		// If any widget is missing the screen stays as laid out: nothing is hidden, no button is
		// hooked and no animation starts.
		if(null == mBtnUpgrade ||
			null == mBtnAddDiamond || null == mULDiamond ||
			null == mBtnAddGold || null == mULGold ||
			null == mULScore ||
			null == mULPetAward || null == mULLvAward || null == mULStarAward ||
			null == mULGoldScore || null == mULGoldScoreAdd ||
			null == mULLevel || null == mProBarLv ||
			null == mBtnPlayAgain || null == mBtnPet ||
			null == mChestObj || null == mObjItem1 || null == mObjItem2 || null == mObjItem3 ||
			null == mStar1 || null == mStar2 || null == mStar3 ||
			null == mResultSucc || null == mResultFail ||
			null == mBtnStageSelect) {
			Debug.LogError(string.Format("-----GameReportUI init obj fail, obj is null"));
			return;
		}

		transform.position = new Vector3(0f, 15f, -5f);

		mULScore.text = string.Empty;

		mObjItem1.SetActive(false);
		mObjItem2.SetActive(false);
		mObjItem3.SetActive(false);
		mStar1.SetActive(false);
		mStar2.SetActive(false);
		mStar3.SetActive(false);
		// Success is the default here and is corrected below once the star count is checked.
		mResultSucc.SetActive(true);
		mResultFail.SetActive(false);
		mChestObj.SetActive(false);
		mBtnPet.SetActive(false);

		UIEventListener.Get(mBtnUpgrade).onClick += OnBtnUpgrade;
		UIEventListener.Get(mBtnPlayAgain).onClick += OnBtnPlayAgain;
		UIEventListener.Get(mBtnStageSelect).onClick += OnBtnStageSelect;
		UIEventListener.Get(mBtnPet).onClick += OnBtnPet;
		UIEventListener.Get(mBtnAddDiamond).onClick += OnBtnAddDiamond;
		UIEventListener.Get(mBtnAddGold).onClick += OnBtnAddGold;

		mMaster = Master.Instance();
		// The coroutines started here and below read nScore, the level values and iStars as
		// InitData and UpdateMission left them.
		StartCoroutine("DelayShowScore");

		UpdateCurGold(nCurGold);
		UpdateCurGoldAdd(nAddGold);

		PetAddScorePercent(nPetAddScore);
		// The star label is given the star gold bonus, shown with a percent sign like the other
		// two bonuses.
		StarAddScorePercent(nStarAddGold);
		LevelAddScorePercent(nLevelAddScore);
		LevelShow(nNewLevel);
		LevelProgress();
		BoxRewardShow();
		StartCoroutine("DelayShowStars");

		// Any star counts as success; zero stars shows the failure panel.
		if(iStars > 0) {
			mResultSucc.SetActive(true);
			mResultFail.SetActive(false);
		} else {
			mResultSucc.SetActive(false);
			mResultFail.SetActive(true);
		}
		// Reports the distance run to PetManager under the FromRunLength type.
		PetManager.Instance().CollectPetOfType(EPetGetType.FromRunLength, (int)mMaster.CurDistance);

        //数据统计
        m_StatisticManager = StatisticManager.Instance();

        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.StageReport);
        }
	}

	/// <summary>
	/// Reads the totals from the package every frame, so they include the gold and chest rewards
	/// credited earlier.
	/// </summary>
	void Update() {
		if(mMaster != null) {
			UpdateDiamond(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
			UpdateGold(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD));
		}
	}

    /// <summary>
    /// Pairs with the enter-page event at the end of Start; if Start returned early the manager was
    /// never fetched, so no exit event is sent either.
    /// </summary>
    private void OnDestroy()
    {
        //数据统计
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.StageReport);
        }
    }
}
