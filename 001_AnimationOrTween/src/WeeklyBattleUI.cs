/*
 * Weekly battle lobby panel. InitData switches Master to the weekly game mode and mission and
 * stops the hall from listening to finger swipes; closing turns swipes back on. The start button
 * loads the level through the Hall component. Start binds the widgets, shows the map name and the
 * player's rank and score, and rebuilds the world rank list from WeekBattleMgr. It also opens the
 * naming popup when the stored name is unusable. All three buttons share one 0.2-second click
 * lock, and the rules popup is loaded asynchronously and kept by reference so only one exists at a
 * time.
 */
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class WeeklyBattleUI : MonoBehaviour
{
	private GameObject mBtnClose;
    private GameObject mBtnStart;
    private GameObject mBtnRule;
    private UILabel mULMapName;
    private UILabel mULRank;
    private UILabel mULScore;
    private GameObject mRankItem;
    private GameObject mGridObj;
    private UIGrid mUIGrid;

    private GameObject mWeeklyBattleRuleUI = null;

    private Hall mHall = null;

    private bool mCanClick = true;

    /// <summary>
    /// Click lock: each button handler returns early while mCanClick is false, then restarts this
    /// coroutine. For example, a second tap 0.1 s after the first is ignored.
    /// </summary>
    IEnumerator DelayCanClik()
    {
        mCanClick = false;
        yield return new WaitForSeconds(0.2f);
        mCanClick = true;
    }

    public void InitData(HallUI ui)
    {
        Master.Instance().CurGameMode = GameMode.GAME_MODE_WEEK;
        Master.Instance().CurMissionID = WeekBattleMgr.Instance().CurWeekBattleMissionID;
        HallUI.ISListenerFingerSwipe(false);
    }

    void OnBtnClose(GameObject obj)
    {
        if (false == mCanClick)
        {
            return;
        }
        StopCoroutine("DelayCanClik");
        StartCoroutine("DelayCanClik");
        HallUI.ISListenerFingerSwipe(true);
		Destroy(this.gameObject);
    }

    void OnBtnStart(GameObject obj)
    {
        if (false == mCanClick)
        {
            return;
        }
        StopCoroutine("DelayCanClik");
        StartCoroutine("DelayCanClik");
        mHall.LoadGameLevel();
		Destroy(this.gameObject);
    }

    void OnBtnRule(GameObject obj)
    {
        if (false == mCanClick)
        {
            return;
        }
        StopCoroutine("DelayCanClik");
        StartCoroutine("DelayCanClik");
        // Unity reports a destroyed object as null, so once the rules popup closes itself the
        // reference tests null and a new one can be loaded.
        if (null == mWeeklyBattleRuleUI)
        {
            StopCoroutine("DelayShowRuleUI");
            StartCoroutine("DelayShowRuleUI");
        }
    }

    IEnumerator DelayShowRuleUI()
    {
        // Covers the case where the popup already exists by the time the coroutine starts.
        if (null != mWeeklyBattleRuleUI)
        {
            yield break;
        }
        // Waits for the asset to finish loading before fetching the instance. A failed fetch
        // leaves the reference null, so the next press tries again.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("WeeklyBattleRuleUI"));
        mWeeklyBattleRuleUI = LoadAssetManager.Instance().GetGameObj("WeeklyBattleRuleUI");
        if (null != mWeeklyBattleRuleUI)
        {
            mWeeklyBattleRuleUI.transform.position = new Vector3(0.0f, 40.0f, -5.0f);
        }
    }

    void ShowWorldRankMessage(List<WorldRankData> datas)
    {
        if (null == mUIGrid || null == mGridObj || null == mRankItem)
        {
            Debug.LogError(string.Format("-----ShowWorldRankMessage fail, obj is null!"));
            return;   
        }
        // Old rows are gathered first and then destroyed. Unity destroys objects at the end of the
        // frame, so the final layout comes from repositionNow below.
        List<Transform> items = new List<Transform>();
        for (int i = 0; i < mGridObj.transform.childCount; i++)
        {
            items.Add(mGridObj.transform.GetChild(i));
        }

        for (int i = 0; i < items.Count; i++)
        {
            Destroy(items[i].gameObject);
        }
        mUIGrid.Reposition();

        for (int i = 0; i < datas.Count; i++)
        {
			// Clones come from the hidden template row, so they start inactive. InitData is called
			// before SetActive(true), so WeeklyBattleItem.Start runs with its data already set.
			GameObject objItem = MonoBehaviour.Instantiate(mRankItem) as GameObject;
			if (objItem == null)
            {
                Debug.LogError(string.Format("-----ShowWorldRankMessage GameObject.Instantiate obj fail"));
                continue;
            }

            // After parenting, position and scale are reset so each row takes the grid's layout
            // and its own scale.
            objItem.transform.parent = mGridObj.transform;
			objItem.transform.localPosition = Vector3.zero;
			objItem.transform.localScale = new Vector3(1f, 1f, 1f);

            WeeklyBattleItem handler = objItem.AddComponent<WeeklyBattleItem>();
            if (handler != null)
            {
                handler.InitData(datas[i]);
            }
            objItem.SetActive(true);
        }
        // Asks the grid to lay out again on a later update, once the new rows are in place.
        mUIGrid.repositionNow = true;
    }

    void UpdateWeekBattleWorldRankEvent(List<WorldRankData> datas)
    {
        ShowWorldRankMessage(datas);
    }
      
    // Use this for initialization
    void Start()
    {
        Utility.InitGameObject("Camera/Panel/CloseButton", this.transform, ref mBtnClose);
        Utility.InitGameObject("Camera/Panel/StartButton", this.transform, ref mBtnStart);
        Utility.InitGameObject("Camera/Panel/RuleButton", this.transform, ref mBtnRule);
        Utility.InitComponent<UILabel>("Camera/Panel/CurrentMap/MapName", this.transform, ref mULMapName);
        Utility.InitComponent<UILabel>("Camera/Panel/MyRank/Rank", this.transform, ref mULRank);
        Utility.InitComponent<UILabel>("Camera/Panel/MyRank/Score", this.transform, ref mULScore);
        Utility.InitComponent<UIGrid>("Camera/ScrollView/Grid", this.transform, ref mUIGrid);

        Utility.InitGameObject("Camera/ScrollView/WeeklyBattleItems", this.transform, ref mRankItem);
        Utility.InitGameObject("Camera/ScrollView/Grid", this.transform, ref mGridObj);

        if (null == mBtnClose || null == mBtnStart || null == mBtnRule || null == mULMapName || null == mULRank || null == mULScore || null == mRankItem || null == mGridObj || null == mUIGrid)
        {
            Debug.LogError(string.Format("-----WeeklyBattleUI Init Data fail, obj is null!"));
            return;
        }
        mRankItem.SetActive(false);
        UIEventListener.Get(mBtnClose).onClick += OnBtnClose;
        UIEventListener.Get(mBtnStart).onClick += OnBtnStart;
        UIEventListener.Get(mBtnRule).onClick += OnBtnRule;
        MissionConfig cfg = MissionManager.Instance().GetMissionConfig(WeekBattleMgr.Instance().CurWeekBattleMissionID);
        if (cfg != null)
        {
            mULMapName.text = cfg.strMissionName;
        }
        WorldRankData rank = WeekBattleMgr.Instance().RoleWorldRankData();
        if (rank != null)
        {
            // A negative rank shows as 0, the same as having no rank data.
            if (rank.iRank < 0)
            {
                mULRank.text = "0";
            }
            else
            {
                mULRank.text = rank.iRank.ToString();
            }
            
            mULScore.text = rank.iScore.ToString();
        }
        else
        {
            mULRank.text = "0";
            mULScore.text = "0";
        }

        ShowWorldRankMessage(WeekBattleMgr.Instance().GetWorldRankDatas());

        // Without a Hall node setup stops here, so mHall stays null and the naming check below is
        // skipped.
        GameObject hall = GameObject.Find("Hall");
        if (hall == null)
        {
            Debug.LogError(string.Format("WeeklyBattleUI - Can't find 'Hall' node!"));
            return;
        }

        mHall = hall.GetComponent<Hall>();

		string strUserName = WeekBattleMgr.Instance().RoleName;
		string strDefaultUserName = string.Format("name_null");
        Debug.Log(string.Format("----Name[{0}]", strUserName));
		// A name that is empty, holds a space or newline, or equals the placeholder name_null
		// opens the naming popup.
		if (string.IsNullOrEmpty(strUserName) ||
			strUserName.Equals(null) || 
			strUserName.Contains(" ") ||
			strUserName.Contains("\n") ||
			strUserName.Equals(strDefaultUserName))
        {
            // The click lock is started so the buttons ignore taps for 0.2 s while the naming
            // popup loads.
            StartCoroutine("DelayCanClik");
            StopCoroutine("DelayShowWeeklyBattleNoNameUI");
            StartCoroutine("DelayShowWeeklyBattleNoNameUI");
        }
    }

    IEnumerator DelayShowWeeklyBattleNoNameUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("WeeklyBattleNoName"));
        GameObject nonameui = LoadAssetManager.Instance().GetGameObj("WeeklyBattleNoName");
        if (nonameui != null)
        {
            nonameui.transform.position = new Vector3(0.0f, 30.0f, 0.0f);
        }
    }
}
