/*
 * Drives the in-run heads-up display: score, gold and treasure box labels, five heart slots with
 * pop animations, a blood flash, a sprint countdown, star-goal tips and the guide panels. Start
 * resolves every widget by child path under this transform and stops with an error log if any
 * checked one is missing. Otherwise it subscribes to Master's life, gold, score and box events,
 * the role skill's sprint event and TaskUI's star-change event, and OnDestroy removes those
 * handlers. Update turns distance travelled into score each frame. Timed effects run as coroutines
 * started by name, so each trigger stops the running copy before starting a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Widget references filled by Start from fixed child paths; Start aborts before wiring any
    /// event if one of the checked references is null.
    /// </summary>
    private GameObject mBtnPause = null;
    private UILabel mULScore = null;
    private UILabel mULGold = null;
    private GameObject mHeart1 = null;
    private GameObject mHeart2 = null;
    private GameObject mHeart3 = null;
    private GameObject mHeart4 = null;
    private GameObject mHeart5 = null;
    private GameObject mPauseUI = null;
    private GameObject mShopUI = null;
    private GameObject mBlood = null;
    private UILabel mULBoxNum = null;
    private TweenScale mBoxTweenScale = null;
    private GameObject mLockTip = null;
    private UILabel mULLockTip = null;
    private UISprite mIcon = null;
    private GameObject mSkillSpurt = null;
    private UILabel mULSkillSpurt = null;
    private TaskUI mTaskUIModel = null;
    private GameObject mHighscoreProgress = null;
    private UIProgressBar mUPHighProgress = null;
    private GameObject m3StarTips = null;
    private GameObject mEndTips = null;
    private StatisticManager m_StatisticManager = null;

    // 引导
    private GameObject mGuideLeft = null;
    private GameObject mGuideRight = null;
    private GameObject mGuideUp = null;
    private GameObject mGuideDown = null;
    private GameObject mGuideFirstStar = null;
    private UILabel   mULGuidFirstStar = null;
    private GameObject mGuideSecondStar = null;
    private UILabel   mULGuidSecondStar = null;
    private GameObject mGuideThirdStar = null;
    private GameObject mGuideItem = null;
    private GameObject mGuideEnd = null;

    /// <summary>
    /// Seconds GuideMissionStarChanged waits after a star change before showing the matching star
    /// panel.
    /// </summary>
    public float GuideStarChangedStartTime = 0.5f;
    /// <summary>
    /// Seconds a star panel stays up; DelayShow3StarEndTips also uses it as the display time for
    /// the 3-star tip.
    /// </summary>
    public float GuideStarChangedEndTime = 3f;

    private Master mMaster = null;
    /// <summary>
    /// Heart slot objects Heart1..Heart5 in display order, filled in Start before the first
    /// ShowHeart call; the life methods index it 0..4.
    /// </summary>
    private List<GameObject> mHeartList = new List<GameObject>();
    /// <summary>
    /// Last whole distance already converted to score; seeded in Start from Master.CurDistance so
    /// scoring starts from there and not from 0.
    /// </summary>
    private int nOldDistance = 0;
    private int nNewDistance = 0;
    /// <summary>
    /// Life value last drawn; UpdateRoleLife diffs each new value against it to choose between loss
    /// animations and a full redraw.
    /// </summary>
    private int nOldLife = 0;
    /// <summary>
    /// Format taken from the sprint label's initial text in Start; the countdown fills argument 0
    /// with the remaining whole seconds.
    /// </summary>
    private string strSkillSpurtDesc = string.Empty;
    private GameSceneUIMgr mGameSceneUIMgr = null;
    /// <summary>
    /// BufferController on the role object found by tag; if it stays null the sprint countdown
    /// hides itself at once.
    /// </summary>
    private BufferController mBufferCon = null;

    /// <summary>
    /// Resolved from the same child path as m3StarTips, so ShowEndGameUI activates that same
    /// object.
    /// </summary>
    private GameObject mEndGameUI = null;
    private GameObject mThiefTips = null;
	//宠物双倍积分提示
	private TweenWidth mPetAddScoreTips = null;

    /// <summary>
    /// Stores the scene UI manager used by the pause button; until this is called OnBtnPause does
    /// nothing.
    /// </summary>
    public void InitData(GameSceneUIMgr uimgr)
    {
        mGameSceneUIMgr = uimgr;
    }

    public void ShowEndGameUI()
    {
        mEndGameUI.SetActive(true);
    }

    /// <summary>
    /// Each listed case sets all nine guide objects, so after the call exactly one panel is active,
    /// or none for Null. Values not listed fall to default and leave the current panels unchanged.
    /// </summary>
    public void ShowGuide(GuideStepType eType)
    {
        switch (eType)
        {
            case GuideStepType.Null:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                }
                break;
            case GuideStepType.Up:
                {
                    mGuideUp.SetActive(true);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                }
                break;
            case GuideStepType.Down:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(true);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                }
                break;
            case GuideStepType.Left:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(true);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                }
                break;
            case GuideStepType.Right:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(true);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                }
                break;
            case GuideStepType.FirstStart:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(true);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                    // Star 1 shows the text of the mission's second task, that is, the next goal
                    // after the first star is earned.
                    if (mULGuidFirstStar != null)
                    {
                        mULGuidFirstStar.text = GetStardescribe(1);
                    }
                }
                break;
            case GuideStepType.SecondStart:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(true);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                    if (mULGuidSecondStar != null)
                    {
                        mULGuidSecondStar.text = GetStardescribe(2);
                    }
                }
                break;
            case GuideStepType.ThirdStart:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(true);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(false);
                }
                break;
            case GuideStepType.Item:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(true);
                    mGuideEnd.SetActive(false);
                }
                break;
            case GuideStepType.Travel:
                {
                    mGuideUp.SetActive(false);
                    mGuideLeft.SetActive(false);
                    mGuideRight.SetActive(false);
                    mGuideDown.SetActive(false);
                    mGuideFirstStar.SetActive(false);
                    mGuideSecondStar.SetActive(false);
                    mGuideThirdStar.SetActive(false);
                    mGuideItem.SetActive(false);
                    mGuideEnd.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handler for TaskUI's star-change event. It stops any pending guide coroutine and clears the
    /// panels first, so a quick second change restarts the full wait-show-hide cycle instead of
    /// letting the older one hide the newer panel.
    /// </summary>
    void OnMissionStarChanged(int iStar)
    {
        // 开始引导行动
        StopCoroutine("GuideMissionStarChanged");
        ShowGuide(GuideStepType.Null);
        StartCoroutine("GuideMissionStarChanged", iStar);

        // 获取三星数增加，如果是第一关增加末尾跑道
        if (3 == iStar && GameMode.GAME_MODE_GUIDE == Master.Instance().CurGameMode)
        {
            RoadManager.Instance().InsertEndRoad();
        }
    }

    /// <summary>
    /// With the default times a star panel appears 0.5 s after the change and is cleared 3 s later,
    /// 3.5 s after the change. A star value outside 1..3 shows nothing but still waits and then
    /// clears.
    /// </summary>
    IEnumerator GuideMissionStarChanged(int iStar)
    {
        yield return new WaitForSeconds(GuideStarChangedStartTime);
        switch (iStar)
        {
            case 1:
                {
                    ShowGuide(GuideStepType.FirstStart);
                }
                break;
            case 2:
                {
                    ShowGuide(GuideStepType.SecondStart);
                }
                break;
            case 3:
                {
                    ShowGuide(GuideStepType.ThirdStart);
                }
                break;
            default:
                break;
        }

        yield return new WaitForSeconds(GuideStarChangedEndTime);
        ShowGuide(GuideStepType.Null);
    }

    /// <summary>
    /// Registered as the pause button's click handler through UIEventListener in Start.
    /// </summary>
    void OnBtnPause(GameObject obj)
    {
        if (mGameSceneUIMgr != null)
        {
            mGameSceneUIMgr.OpenPauseUI();
        }
    }

    // 刷新技能冲刺倒计时
    void UseSkillSpurtEvent(bool bUseSkillSpurt)
    {
        mSkillSpurt.SetActive(bUseSkillSpurt);
        if (bUseSkillSpurt)
        {
            // 开始倒计时
            StopCoroutine("DelayShouSkillSpurtCD");
            StartCoroutine("DelayShouSkillSpurtCD");
        }
        else
        {
            StopCoroutine("DelayShouSkillSpurtCD");
        }
    }

    // 隐藏技能冲刺倒计时
    IEnumerator DelayShouSkillSpurtCD()
    {
        // 显示计时
        if (null == mBufferCon)
        {
            mSkillSpurt.SetActive(false);
            yield break;
        }

        GodBuffer buff = mBufferCon.GetBuffer(BufferType.BUF_GOD) as GodBuffer;
        if (null == buff)
        {
            mSkillSpurt.SetActive(false);
            yield break;
        }

        // Example: GetTime 2.5 shows 2, then 1 after a second, then 0 after another, and the loop
        // exits at -0.5, hiding the widget after about 3 s.
        float fTime = buff.GetTime();
        while (fTime > 0)
        {
            mULSkillSpurt.text = string.Format(strSkillSpurtDesc, (int)fTime);
            yield return new WaitForSeconds(1f);
            fTime -= 1f;
        }
        mSkillSpurt.SetActive(false);
    }

    /// <summary>
    /// Puts one heart slot into a resting state. Its Heart and PetAddHeart children are shown or
    /// hidden, scale and alpha go back to 1 after a pop tween may have shrunk or faded them, and
    /// their tweens are disabled and rewound. Both children's tweens are reset only when bShowLife1
    /// is true.
    /// </summary>
    void ShowRoleLife(GameObject heart, bool bShowLife1, bool bShowLife2)
    {
        Transform heart_life_1 = heart.transform.FindChild("Heart");
        if (heart_life_1 != null)
        {
            heart_life_1.gameObject.SetActive(bShowLife1);
			heart_life_1.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            UIRect life1 = heart_life_1.GetComponent<UIRect>();
            if (life1 != null)
            {
                life1.alpha = 1.0f;
            }

            if (bShowLife1)
            {
                TweenAlpha life_alpha = heart_life_1.GetComponent<TweenAlpha>();
                TweenScale life_scale = heart_life_1.GetComponent<TweenScale>();
                // Both tween components must be present; if either is missing neither is touched,
                // but the scale and alpha reset above still applies.
                if (life_alpha != null && life_scale != null)
                {
                    life_alpha.enabled = false;
                    life_alpha.ResetToBeginning();
                    life_scale.enabled = false;
                    life_scale.ResetToBeginning();
                }
            }
        }

        Transform heart_life_2 = heart.transform.FindChild("PetAddHeart");
        if (heart_life_2 != null)
        {
            heart_life_2.gameObject.SetActive(bShowLife2);
			heart_life_2.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            UIRect life2 = heart_life_2.GetComponent<UIRect>();
            if (life2 != null)
            {
                life2.alpha = 1.0f;
            }

            if (bShowLife1)
            {
				TweenAlpha life_alpha = heart_life_2.GetComponent<TweenAlpha>();
				TweenScale life_scale = heart_life_2.GetComponent<TweenScale>();
                if (life_alpha != null && life_scale != null)
                {
                    life_alpha.enabled = false;
                    life_alpha.ResetToBeginning();
                    life_scale.enabled = false;
                    life_scale.ResetToBeginning();
                }
            }
        }
    }

    // 显示生活数
    void ShowHeart(int nLife)
    {
        int iNormalLife = 0;
        int iPetAddLife = 0;

        if (nLife > 5)
        {
            iPetAddLife = nLife - 5;
            iNormalLife = 5;
        }
        else
        {
            iNormalLife = nLife;
        }

        // Example: nLife 7 gives 5 normal and 2 pet lives, so all five slots show Heart and slots
        // 0 and 1 also show PetAddHeart. nLife 3 shows slots 0..2 and hides 3 and 4, and nLife 0
        // hides all five.
        for (int i = 0; i < iNormalLife; i++)
        {
            ShowRoleLife(mHeartList[i], true, false);
        }

        for (int i = 0; i < iPetAddLife; i++)
        {
            ShowRoleLife(mHeartList[i], true, true);
        }

        // Above 5 every slot is already shown, so the hiding pass only runs for 5 or fewer.
        if (nLife <= 5)
        {
            int iDisableHeart = 5 - nLife;
            if (iDisableHeart > 0)
            {
                for (int i = nLife; i < 5; i++)
                {
                    ShowRoleLife(mHeartList[i], false, false);
                }
            }
        }
    }

    // 刷新生活数
    void UpdateRoleLife(int life)
    {
        int changeLife = nOldLife - life;
        if (changeLife > 0)
        {
            // Example: old 4 to new 2 rests slots 0 and 1, pops the Heart of slots 2 and 3, and
            // hides slot 4.
            if (nOldLife <= 5)
            {
                // 刷新图标
                for (int i = 0; i < 5; i++)
                {
                    if (i < life)
                    {
                        ShowRoleLife(mHeartList[i], true, false);
                    }
                    else if (i >= life && i < nOldLife)
                    {
                        // 播放爆炸
                        Transform heart_life_1 = mHeartList[i].transform.FindChild("Heart");
                        if (heart_life_1 != null)
                        {
                            heart_life_1.gameObject.SetActive(true);
                            TweenAlpha life_alpha = heart_life_1.GetComponent<TweenAlpha>();
                            TweenScale life_scale = heart_life_1.GetComponent<TweenScale>();
                            if (life_alpha != null && life_scale != null)
                            {
                                // Enabling the tweens and rewinding them restarts the pop from its
                                // start; ShowRoleLife later disables them and restores scale and
                                // alpha.
                                life_alpha.enabled = true;
                                life_alpha.ResetToBeginning();
                                life_scale.enabled = true;
                                life_scale.ResetToBeginning();
                            }
                        }
                    }
                    else
                    {
                        ShowRoleLife(mHeartList[i], false, false);
                    }
                }
            }
            else if (life < 5)
            {
                // 六个生命变成5个
                int nOldPetLife = nOldLife - 5;
                for (int i = 0; i < nOldPetLife; i++)
                {
                    // The slot is first put into resting state with both children showing, so the
                    // pop below starts from a full-size, opaque PetAddHeart.
                    ShowRoleLife(mHeartList[i], true, true);

                    // 播放爆炸
                    Transform heart_life_2 = mHeartList[i].transform.FindChild("PetAddHeart");
                    if (heart_life_2 != null)
                    {
                        heart_life_2.gameObject.SetActive(true);
                        TweenAlpha life_alpha = heart_life_2.GetComponent<TweenAlpha>();
                        TweenScale life_scale = heart_life_2.GetComponent<TweenScale>();
                        if (life_alpha != null && life_scale != null)
                        {
                            life_alpha.enabled = true;
                            life_alpha.ResetToBeginning();
                            life_scale.enabled = true;
                            life_scale.ResetToBeginning();
                        }
                    }
                }

                // Starts at slot life, so slots from life to 4 pop. The tweens fire on the
                // Heart child, which was just set active.
                for (int i = life; i < 5; i++)
                {
                    // 播放爆炸
                    Transform heart_life_1 = mHeartList[i].transform.FindChild("Heart");
                    if (heart_life_1 != null)
                    {
                        heart_life_1.gameObject.SetActive(true);
                        TweenAlpha life_alpha = heart_life_1.GetComponent<TweenAlpha>();
                        TweenScale life_scale = heart_life_1.GetComponent<TweenScale>();
                        if (life_alpha != null && life_scale != null)
                        {
                            life_alpha.enabled = true;
                            life_alpha.ResetToBeginning();
                            life_scale.enabled = true;
                            life_scale.ResetToBeginning();
                        }
                    }
                }
            }
            else
            {
                // 播放额外爆炸生命
                int nTempOldLife = nOldLife - 5;
                int nTempLife = life - 5;
                for (int i = 0; i < 5; ++i)
                {
                    if (i < nTempLife)
                    {
                        ShowRoleLife(mHeartList[i], true, true);
                    }
                    else if (i >= nTempLife && i < nTempOldLife)
                    {
                        // 宠物额外爆炸
                        Transform heart_life_2 = mHeartList[i].transform.FindChild("PetAddHeart");
                        if (heart_life_2 != null)
                        {
                            heart_life_2.gameObject.SetActive(true);
                            TweenAlpha life_alpha = heart_life_2.GetComponent<TweenAlpha>();
                            TweenScale life_scale = heart_life_2.GetComponent<TweenScale>();
                            if (life_alpha != null && life_scale != null)
                            {
                                life_alpha.enabled = true;
                                life_alpha.ResetToBeginning();
                                life_scale.enabled = true;
                                life_scale.ResetToBeginning();
                            }
                        }
                    }
                    else
                    {
                        ShowRoleLife(mHeartList[i], true, false);
                    }
                }
            }

            // Every loss restarts the 1 s blood flash, so a second hit within the second extends
            // the flash instead of being cut short by the first timer.
            if (nOldLife != 0 && changeLife > 0)
            {
                StopCoroutine("DelayShowBlood");
                StartCoroutine("DelayShowBlood");
            }
        }
        else if (changeLife < 0)
        {
            // 吃到宠物道具，重新显示
            ShowHeart(life);
        }
        // Stored after every branch, including no change, so the next event diffs against this
        // value.
        nOldLife = life;
    }

    /// <summary>
    /// Shows the blood overlay for one second; it is always started after a StopCoroutine on the
    /// same name so only one timer controls the overlay.
    /// </summary>
    IEnumerator DelayShowBlood()
    {
        mBlood.SetActive(true);
        yield return new WaitForSeconds(1f);
        mBlood.SetActive(false);
    }

    void ShowPetAddLife(GameObject heart, bool bShow)
    {

    }

    /// <summary>
    /// Handler for Master's gold event; shows the raw integer.
    /// </summary>
    void UpdateRoleGold(int goldValue)
    {
        if (null != mULGold)
        {
            mULGold.text = goldValue.ToString();
        }
    }

    /// <summary>
    /// Handler for Master's score event, which Update can trigger indirectly by adding to
    /// Master.CurScore.
    /// </summary>
    void UpdateCurScore(int nValue)
    {
        if (null != mULScore)
        {
            mULScore.text = nValue.ToString();
        }
    }

    /// <summary>
    /// Every box-count change rewinds and replays the scale tween, so the icon pulses again even if
    /// the previous pulse had not finished.
    /// </summary>
    void OnCurTreasureBoxNumChangeEvent(int nValue)
    {
        if (null != mULBoxNum)
        {
            mULBoxNum.text = nValue.ToString();
            mBoxTweenScale.ResetToBeginning();
            mBoxTweenScale.PlayForward();
        }
    }

    /// <summary>
    /// 显示被偷宝箱提示
    /// </summary>
    public void ShowThiefTips(Thief.ThiefStatus status)
    {
        if (mThiefTips == null)
        {
            return;
        }

        ThiefTipsUI tipsUI = mThiefTips.GetComponent<ThiefTipsUI>();
        if (tipsUI == null)
        {
            return;
        }

        tipsUI.ShowTips(status);
    }

	/// <summary>
	/// Showing rewinds the width tween so each show animates from its start; hiding only
	/// deactivates the object and leaves the tween where it was.
	/// </summary>
	public void ShowPetAddScoreTips(bool isShow)
	{
		if (mPetAddScoreTips != null)
		{
			if (isShow)
			{
				mPetAddScoreTips.gameObject.SetActive(true);
				mPetAddScoreTips.ResetToBeginning();
				mPetAddScoreTips.PlayForward();
			}
			else
			{
				mPetAddScoreTips.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// 获取下一星级任务描述
    /// </summary>
    string GetStardescribe(int iStar)
    {
        string strDescribe = string.Empty;
        MissionConfig missionconfig = MissionManager.Instance().GetMissionConfig(Master.Instance().CurMissionID);
        if (null == missionconfig)
        {
            return strDescribe;
        }

        TaskConfig taskConfig = null;
        // 解锁条件
        if (1 == iStar)
        {
            taskConfig = TaskManager.Instance().GetTaskConfig(missionconfig.iSecondTaskID);
        }
        else if (2 == iStar)
        {
            taskConfig = TaskManager.Instance().GetTaskConfig(missionconfig.iThirdTaskID);
        }

        if (null != taskConfig)
        {
            strDescribe = string.Format(taskConfig.sTaskDescribe, taskConfig.iTaskValue);
        }
        return strDescribe;
    }

    /// <summary>
    /// 关卡挑战进度
    /// </summary>
    void ShowHighScore()
    {
        if (null == mHighscoreProgress || null == mUPHighProgress)
        {
            return;
        }

        if (Master.Instance().CurGameMode == GameMode.GAME_MODE_WEEK)
        {
            mHighscoreProgress.SetActive(false);
            return;
        }

        MissionRecords.Record record = Master.Instance().GetMissionRecords().GetMissionRecord(Master.Instance().CurMissionID);
        if (null == record)
        {
            return;
        }
        // 设置关卡挑战进度
        mUPHighProgress.value = 0.333333f * record.iStars;
    }

    /// <summary>
    /// Restarting by name means a repeated call keeps the tip up for a full GuideStarChangedEndTime
    /// from the latest call.
    /// </summary>
    public void Show3StarEndTips()
    {
        StopCoroutine("DelayShow3StarEndTips");
        StartCoroutine("DelayShow3StarEndTips");
    }

    /// <summary>
    /// If the tip object is missing the coroutine ends at once without waiting.
    /// </summary>
    IEnumerator DelayShow3StarEndTips()
    {
        if (null != m3StarTips)
        {
            m3StarTips.SetActive(true);
        }
        else
        {
            yield break;
        }
        yield return new WaitForSeconds(GuideStarChangedEndTime);
        if (null != m3StarTips)
        {
            m3StarTips.SetActive(false);
        }
    }

    /// <summary>
    /// Nothing in this component hides the end tip again after this call except Start's initial
    /// SetActive(false).
    /// </summary>
    public void ShowEndTips()
    {
        if (null != mEndTips)
        {
            mEndTips.SetActive(true);
        }
    }

    /// <summary>
    /// Order matters here. Widgets are resolved and validated first, the heart list is filled
    /// before ShowHeart draws the current life, and only then are the Master and skill handlers
    /// subscribed and current values painted.
    /// </summary>
    void Start()
    {
        Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/PauseButton", this.transform, ref mBtnPause);
        Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopRight/Score/Text", this.transform, ref mULScore);
        Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopRight/Gold/Text", this.transform, ref mULGold);
        Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Heart/Heart1", this.transform, ref mHeart1);
        Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Heart/Heart2", this.transform, ref mHeart2);
        Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Heart/Heart3", this.transform, ref mHeart3);
        Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Heart/Heart4", this.transform, ref mHeart4);
        Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Heart/Heart5", this.transform, ref mHeart5);
        Utility.InitGameObject("Camera/Panel/Anchor_Center/Blood", this.transform, ref mBlood);
        Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Top/Sprite/Boxcount", this.transform, ref mULBoxNum);
        Utility.InitComponent<TweenScale>("Camera/Panel/Anchor_Top/Sprite", this.transform, ref mBoxTweenScale);
        Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/LockTip/Text", this.transform, ref mULLockTip);
        Utility.InitComponent<UISprite>("Camera/Panel/Anchor_Center/LockTip/Icon", this.transform, ref mIcon);
        Utility.InitGameObject("Camera/Panel/Anchor_Center/LockTip", this.transform, ref mLockTip);
        Utility.InitGameObject("Camera/Panel/Anchor_Center/Skill/Spurt", this.transform, ref mSkillSpurt);
        Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/Skill/Spurt", this.transform, ref mULSkillSpurt);
        Utility.InitComponent<TweenWidth>("Camera/Panel/Anchor_Center/Skill/DoubleScore", this.transform, ref mPetAddScoreTips);
        Utility.InitComponent<TaskUI>("Camera/Panel/StageTarget", this.transform, ref mTaskUIModel);
        Utility.InitGameObject("Camera/Panel/HighscoreProgress", this.transform, ref mHighscoreProgress);
        Utility.InitComponent<UIProgressBar>("Camera/Panel/HighscoreProgress", this.transform, ref mUPHighProgress);
        Utility.InitGameObject("Camera/Panel/3Star/LeftRight", this.transform, ref m3StarTips);
        Utility.InitGameObject("Camera/Panel/End/End", this.transform, ref mEndTips);
        
        Utility.InitGameObject("Camera/Panel/Fish/Left", this.transform, ref mGuideLeft);
        Utility.InitGameObject("Camera/Panel/Fish/Right", this.transform, ref mGuideRight);
        Utility.InitGameObject("Camera/Panel/Fish/Up", this.transform, ref mGuideUp);
        Utility.InitGameObject("Camera/Panel/Fish/Down", this.transform, ref mGuideDown);
        Utility.InitGameObject("Camera/Panel/Fish/1Star", this.transform, ref mGuideFirstStar);
        Utility.InitGameObject("Camera/Panel/Fish/2Star", this.transform, ref mGuideSecondStar);
        Utility.InitGameObject("Camera/Panel/Fish/3Star", this.transform, ref mGuideThirdStar);
        Utility.InitGameObject("Camera/Panel/Fish/Item", this.transform, ref mGuideItem);
        Utility.InitGameObject("Camera/Panel/Fish/End", this.transform, ref mGuideEnd);
       
        Utility.InitGameObject("Camera/Panel/3Star/LeftRight", this.transform, ref mEndGameUI);
        Utility.InitComponent<UILabel>("Camera/Panel/Fish/1Star/TargetLabel", this.transform, ref mULGuidFirstStar);
        Utility.InitComponent<UILabel>("Camera/Panel/Fish/2Star/TargetLabel", this.transform, ref mULGuidSecondStar);
        // 盗贼提示
        Utility.InitGameObject("Camera/Panel/Anchor_Center/Robber", this.transform, ref mThiefTips);

        // An early return here leaves mMaster null, so Update does nothing and OnDestroy skips the
        // Master unsubscriptions.
        if (null == mBtnPause
           || null == mULScore
           || null == mULGold
           || null == mHeart1
           || null == mHeart2
           || null == mHeart3
           || null == mHeart4
           || null == mHeart5
           || null == mBlood
           || null == mULBoxNum
           || null == mBoxTweenScale
           || null == mULLockTip
           || null == mGuideLeft
           || null == mGuideRight
           || null == mGuideUp
           || null == mGuideDown
           || null == mGuideFirstStar
           || null == mGuideSecondStar
           || null == mGuideThirdStar
           || null == mGuideItem
           || null == mGuideEnd
           || null == mSkillSpurt
           || null == mULSkillSpurt
           || null == mThiefTips
		   || null == mPetAddScoreTips
           || null == mLockTip
           || null == mIcon
           || null == mTaskUIModel
           || null == mULGuidFirstStar
           || null == mULGuidSecondStar
           || null == mHighscoreProgress
           || null == mUPHighProgress
           || null == m3StarTips
           || null == mEndTips
           )

        {
            Debug.LogError(string.Format("-----GameUI init data fail,obj is null"));

            return;
        }

        mTaskUIModel.CurMissionStarsChangeEvent += new CurMissionStarsChange(OnMissionStarChanged);
        // 血迹
        mBlood.SetActive(false);
        // 技能冲刺倒计时
        mSkillSpurt.SetActive(false);
        // 关卡锁定提示
        mLockTip.SetActive(true);

        m3StarTips.SetActive(false);
        mEndTips.SetActive(false);

        // Captured before any countdown writes to the label, so the format survives being
        // overwritten by the countdown numbers.
        strSkillSpurtDesc = mULSkillSpurt.text;
        mULBoxNum.text = string.Empty;

        // Must hold all five slots before ShowHeart and UpdateRoleLife run, since both index 0..4.
        mHeartList.Clear();
        mHeartList.Add(mHeart1);
        mHeartList.Add(mHeart2);
        mHeartList.Add(mHeart3);
        mHeartList.Add(mHeart4);
        mHeartList.Add(mHeart5);

        // 暂停按钮
        UIEventListener.Get(mBtnPause).onClick += OnBtnPause;

        // 生活数
        mMaster = Master.Instance();

        // Seeding nOldLife from Master makes the first life event diff against the real current
        // life instead of 0.
        nOldLife = mMaster.CurLife;
        ShowHeart(nOldLife);
        mMaster.OnCurLifeChangeEvent += UpdateRoleLife;

        // 金币
        mMaster.OnCurGoldChangeEvent += UpdateRoleGold;

        // 积分
        mMaster.OnCurScoreChangeEvent += UpdateCurScore;

        // 宝箱
        mMaster.OnCurTreasureBoxNumChangeEvent += OnCurTreasureBoxNumChangeEvent;

        // The handlers only run when their events fire, so the current gold and score are painted
        // here once.
        UpdateRoleGold(mMaster.CurGold);
        UpdateCurScore(mMaster.CurScore);

        mULBoxNum.text = mMaster.CurTreasureBoxNum.ToString();

        nOldDistance = (int)mMaster.CurDistance;

        // Week mode takes the lock tip text from StringManager. Other modes first show the first
        // task's icon and text. A mission record then replaces the text with its next goal: 0, 1
        // or 2 stars pick the first, second or third task, and 3 or more hides the tip and clears
        // its text.
        if (Master.Instance().GetTemporaryQuality().emGameMode == GameMode.GAME_MODE_WEEK)
        {
            mULLockTip.text = StringManager.Instance().GetStringData(22);
        }
        else
        {
            // 锁定目标
            MissionConfig missionconfig = MissionManager.Instance().GetMissionConfig(mMaster.CurMissionID);
            if (null != missionconfig)
            {
                TaskConfig config = TaskManager.Instance().GetTaskConfig(missionconfig.iFirstTaskID);
                if (null != config)
                {
                    mIcon.spriteName = config.sTaskIcon;
                    mULLockTip.text = string.Format(config.sTaskDescribe, config.iTaskValue);
                }

                string strDescribe = string.Empty;
                MissionRecords.Record record = Master.Instance().GetMissionRecords().GetMissionRecord(mMaster.CurMissionID);
                if (null != record)
                {
                    TaskConfig taskConfig = null;
                    // 解锁条件
                    if (record.iStars == 0)
                    {
                        taskConfig = TaskManager.Instance().GetTaskConfig(missionconfig.iFirstTaskID);
                    }
                    else if (record.iStars == 1)
                    {
                        taskConfig = TaskManager.Instance().GetTaskConfig(missionconfig.iSecondTaskID);
                    }
                    else if (record.iStars == 2)
                    {
                        taskConfig = TaskManager.Instance().GetTaskConfig(missionconfig.iThirdTaskID);
                    }
                    else
                    {
                        mLockTip.SetActive(false);
                    }

                    if (null != taskConfig)
                    {
                        strDescribe = string.Format(taskConfig.sTaskDescribe, taskConfig.iTaskValue);
                    }
                    mULLockTip.text = strDescribe;
                }
            }
        }

        // Buffer
        GameObject roleObject = GameObject.FindGameObjectWithTag(mMaster.MasterTag);
        if (null != roleObject)
        {
            mBufferCon = roleObject.GetComponent<BufferController>();
        }

        if (null == mBufferCon)
        {
            Debug.LogError(string.Format("GameUI find BufferController fail!"));
        }

        #region 技能接口
        mMaster.GetRoleSkill().UseSkillSpurtEvent += UseSkillSpurtEvent;
        #endregion
        #region 关卡挑战界面接口
        // 关卡挑战进度
        ShowHighScore();
        #endregion
        #region 统计接口--进入页面
        // The page-enter report pairs with the page-exit report in OnDestroy, which is sent only
        // if the manager was obtained here.
        m_StatisticManager = StatisticManager.Instance();
        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.Game);
        }
        #endregion
    }

    /// <summary>
    /// Distance is cut to whole units, so score is added once each time a unit boundary is crossed.
    /// Example: 10.9 to 11.2 gives old 10 and new 11, which adds Score(10, 11) times
    /// CurPetScoreMultiple. Several units crossed in one frame go into one call covering the whole
    /// range.
    /// </summary>
    void Update()
    {
        if (null == mMaster)
        {
            return;
        }
        nNewDistance = (int)mMaster.CurDistance;
        if (nOldDistance != nNewDistance)
        {
			mMaster.CurScore += mMaster.GetCommonAttribute().Score(nOldDistance, nNewDistance) * mMaster.CurPetScoreMultiple;
            nOldDistance = nNewDistance;
        }
    }

    /// <summary>
    /// Removes every handler added in Start so Master, the role skill and TaskUI no longer call
    /// into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (null != mMaster)
        {
            mMaster.OnCurLifeChangeEvent -= UpdateRoleLife;
            mMaster.OnCurGoldChangeEvent -= UpdateRoleGold;
            mMaster.OnCurScoreChangeEvent -= UpdateCurScore;
            mMaster.OnCurTreasureBoxNumChangeEvent -= OnCurTreasureBoxNumChangeEvent;
            mMaster.GetRoleSkill().UseSkillSpurtEvent -= UseSkillSpurtEvent;
        }

        if (null != mTaskUIModel)
        {
            mTaskUIModel.CurMissionStarsChangeEvent -= OnMissionStarChanged;
        }

        #region 统计接口--退出页面
        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.Game);
        }
        #endregion
    }
}
