/*
 * Shows the end-of-run report for a weekly battle, settles the run into the player's saved
 * progress, and submits the score to the weekly ranking. InitData reads the run from the Master
 * singleton and computes the final score, gold and experience. It also applies any level-up, saves
 * it and adds the gold to the package. Start shows the values InitData stored, so InitData has to
 * run before Start's first frame. Start binds the UI nodes, runs the count-up, level-bar and chest
 * coroutines and sends the score automatically. The network callbacks share the wait overlay, the
 * 10-second DelayedHideWaitUI fallback and the button visibility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;

/// <summary>
/// Holds the results of one finished run; the buttons leave through Destroy on the same object, and
/// OnDestroy undoes the network and statistics hooks.
/// </summary>
public class GameReportUI : MonoBehaviour
{
    /// <summary>
    /// Upgrade, play-again and return-hall buttons are hidden in Start and are shown again only by
    /// SubmitScore or the submit callbacks, so the player cannot leave while a submission is
    /// pending.
    /// </summary>
    private GameObject mBtnUpgrade;
    private GameObject mBtnPlayAgain;
    private GameObject mBtnReturnHall;
    private GameObject mBtnUpPet;
    private GameObject mBtnAddDiamond;
    private GameObject mBtnAddGold;

    private UILabel mULDiamond;
    private UILabel mULGold;
    private UILabel mULScore;
    private UILabel mULPetAward;
    private UILabel mULLvAward;
    private UILabel mULStarAward;
    
    private UILabel mULGoldScore;
    private UILabel mULGoldScoreAdd;
    
    private UILabel mULLevel;
    private UIProgressBar mProBarLv;
    
    /// <summary>
    /// Chest node; it is detached to the scene root when hidden, so later lookups under this
    /// transform no longer find it.
    /// </summary>
    private GameObject mChestObj;
    private GameObject mObjItem1;
    private GameObject mObjItem2;
    private GameObject mObjItem3;
    
    private UILabel mScoreInEarth;
    
    /// <summary>
    /// Panel shown when a score submission fails; it holds the manual submit button, and mTWAlpha
    /// is replayed from the start on each failure.
    /// </summary>
    private GameObject mNoNetwork;
    private GameObject mSubmitButton;
    private TweenAlpha mTWAlpha;
    
    //周赛
    private GameObject mAwardObj;               //奖励信息根节点
    private UISprite mUSAwardIcon;              //奖励icon
    private UILabel mULAwardNum;                //奖励数量
    private GameObject mAwardSatr1;             //奖励星星1
    private GameObject mAwardSatr2;             //奖励星星2
    private GameObject mAwardSatr3;             //奖励星星3

    /// <summary>
    /// Set by InitData and null-checked before each use, so the buttons still work if InitData was
    /// given nulls.
    /// </summary>
    private Game mGameScene = null;
    private GameSceneUIMgr mUIMgr = null;
    /// <summary>
    /// Assigned in Start; Update skips the currency labels until then, and BoxRewardShow
    /// dereferences it without a check.
    /// </summary>
    private Master mMaster = null;
    /// <summary>
    /// True for the submission Start makes itself; the manual submit button sets it false. It
    /// decides whether the callbacks hide the wait overlay early and whether they re-show the exit
    /// buttons.
    /// </summary>
    private bool mIsAutoSubmitScore = true;
    private string strDistanceDesc = null;

    /// <summary>
    /// Maps item id to reward; filled by BoxRewardShow and then read by DelayShowBoxReward and
    /// ShowBoxRewardItem.
    /// </summary>
    private Dictionary<int, RewardData> mBoxRewardList = null;               //宝箱奖励列表
    /// <summary>
    /// Cleared by OnBtnPlayAgain. The first send and receive callbacks set these flags, and any
    /// repeat is logged and ignored, so the reload runs once per request.
    /// </summary>
    private bool mSendCallBackTag = false;                     //回掉标志位
    private bool mReceiveCallBackTag = false;                   //回掉标志位

    /// <summary>
    /// All n-values are computed once in InitData and only displayed or reported afterwards.
    /// </summary>
    private int nScore = 0;                         //分数
    private int nCurGold = 0;                       //总获得金币
    private int nAddGold = 0;                       //额外获得金币
    private int nGold = 0;                          //最终获得金币
    private int nDistance = 0;                      //结算距离
    private int nPetAddScore = 0;                   //宠物分数加成
    private int nPetAddGold = 0;                    //宠物金币加成
    private int nLevelAddScore = 0;                 //等级分数加成
    private int nStarAddGold = 0;                   //星级金币加成

    private int nCurLevel = 0;                      //结算前的角色等级
    private int nCurExp = 0;                        //结算前的角色经验
    private int nNewLevel = 0;                      //结算后的角色等级
    private int nNewExp = 0;                        //结算后的角色经验
    private int nAddExp = 0;                        //增加的总经验

    /// <summary>
    /// Fractions of the level bar before and after the run; fNewLevel also adds the whole levels
    /// gained, so it can exceed 1 and DelayShowLevelProgress can wrap the bar.
    /// </summary>
    private float fOldLevel;                        //角色等级增长的百分比
    private float fNewLevel;                        //角色等级增长的百分比
    //周赛
    private int iStars = 0;                            //本次赛季星星

    public void InitData(Game scene, GameSceneUIMgr uimgr)
    {
        mGameScene = scene;
        mUIMgr = uimgr;

        // Snapshot of the run and of the role's state before settlement; later steps compare old
        // and new level against these.
        nCurLevel = Master.Instance().CurLevel;
        nDistance = (int)Master.Instance().CurDistance;
        nCurExp = Master.Instance().CurExp;
        nCurGold = Master.Instance().CurGold;

        // Uses the pre-run level's data for the level score bonus and for the starting bar
        // fraction.
        RoleLevelData roleLevelData = Master.Instance().RoleLevelData(Master.Instance().CurLevel);
        if (null != roleLevelData)
        {
            nLevelAddScore += roleLevelData.iScoreAdd;
            
            // A maximum of 0 or less is forced to 1 to avoid dividing by zero; this writes into
            // the returned data object itself.
            if (roleLevelData.iMaxExp <= 0)
            {
                roleLevelData.iMaxExp = 1;
            }
            
            // Example: 30 exp of a 100-exp level gives fOldLevel = 0.3.
            fOldLevel = nCurExp*1.0f/(roleLevelData.iMaxExp*1.0f);
        }

        StarData starData = Master.Instance().RoleCurStarData();
        if (null != starData)
        {
            nStarAddGold = starData.iAddGold;
        }

        // Without current pet data both pet bonuses are 0, so the final values use only the level
        // and star bonuses.
        PetLevelData petLevelData = Master.Instance().GetPetList().GetCurrentPetAddData();
        if (null != petLevelData)
        {
            nPetAddScore = petLevelData.m_nScoreAdd;
            nPetAddGold = petLevelData.m_nGoldAdd;
        }
        else
        {
            nPetAddScore = 0;
            nPetAddGold = 0;
        }
        // Score uses the pet and level bonuses, gold uses the pet and star bonuses, and exp comes
        // from the distance and the final score, each weighted by a common-attribute value.
        nScore = Master.Instance().GetFinalScore(Master.Instance().CurScore, nCurLevel, nPetAddScore, nLevelAddScore);
        nAddGold = Master.Instance().GetFinalExtraGold(nCurGold, nPetAddGold, nStarAddGold);
        nGold = Master.Instance().GetFinalGold(nCurGold, nPetAddGold, nStarAddGold);
        nAddExp = Master.Instance().GetFinalExp(nDistance, Master.Instance().GetCommonAttribute().iExpValue1, nScore, Master.Instance().GetCommonAttribute().iExpValue2);

        Debug.Log(string.Format("-----Result Score[{0}] Dis[{1}] Exp[{2}] Gold[{3}]", nScore, nDistance, nAddExp, nGold));

        // UpgradeLevel writes the settled level and remaining exp back into nNewLevel and nNewExp
        // through ref.
        Master.Instance().GetCommonAttribute().UpgradeLevel(nCurLevel, nCurExp, nAddExp, ref nNewLevel, ref nNewExp);

        // Settlement is saved and the gold credited here, before the screen shows anything, so the
        // gold label read in Update already includes this run.
        Master.Instance().CurLevel = nNewLevel;
        Master.Instance().CurExp = nNewExp;
        Master.Instance().SaveRoleLevelData();

        Master.Instance().GetPackage().UpdateItemCount(EItemType.IT_MONEY_GOLD, nGold);

        // CurLevel now holds nNewLevel, so this looks up the level reached after settlement.
        RoleLevelData nextRoleLevelData = Master.Instance().RoleLevelData(Master.Instance().CurLevel);
        if (null != nextRoleLevelData)
        {
            if (nextRoleLevelData.iMaxExp <= 0)
            {
                nextRoleLevelData.iMaxExp = 1;
            }

            fNewLevel = nNewExp * 1.0f / (nextRoleLevelData.iMaxExp * 1.0f);
        }
        
        // Each level gained adds 1. Example: from level 5 at 0.3 to level 6 with 20 of 200 exp
        // gives 0.1 + 6 - 5 = 1.1, so the bar fills once and then stops at 0.1.
        if(nCurLevel < nNewLevel)
        {
            fNewLevel = fNewLevel + nNewLevel * 1.0f - nCurLevel * 1.0f;
        }
        
        // Feeds the final score, with its bonuses, into the weekly activity quest.
        Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_SCORE, nScore, 0);

        // Stops the run's music and effects before playing the game-over sound, so the sounds do
        // not overlap.
        AudioMgr.Instance().StopBackGroundMusic();                   //增加停止结算音乐
        AudioMgr.Instance().StopAllSoundEffect();
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BACKGROUND_OVER);
        
        // Counts one finished play towards pets unlocked by number of plays; run length is counted
        // separately in Start.
        PetManager.Instance().CollectPetOfType(EPetGetType.FromPlayNum, 1);
    }

    /// <summary>
    /// 升级回调
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnUpgrade(GameObject obj)
    {
        if (null != mUIMgr)
        {
            mUIMgr.OpenUpCharUI();
        }
    }
    
    /// <summary>
    /// 返回回调
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnReturnHall(GameObject obj)
    {
        // Sets the hall's wait state before leaving. Destroy takes effect at the end of the frame,
        // so the calls after it still run.
        Hall.HallShowType(Hall.HallWaitState.HALL_WAIT_SHOW);
        Destroy(gameObject);
        if (mGameScene != null)
        {
            mGameScene.EndGame();
        }
        GameSceneUIMgr.ShowLoadingUI(GameSceneUIMgr.LoadingUIShowType.LOADUI_SHOW_NORMAL);
    }

    /// <summary>
    /// 升级宠物回调
    /// </summary>
    void OnBtnUpPet(GameObject obj)
    {
        if (null != mUIMgr)
        {
            mUIMgr.OpenUpPetUI();
        }
    }

    //收集宠物界面关闭回调
    public void OnCollectPet()
    {
        // Closing the pet collection screen leads to the hall, the same way as the return button.
        OnBtnReturnHall(gameObject);
    }

    /// <summary>
    /// 再次开始回调
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnPlayAgain(GameObject obj)
    {
        // Asks the server for weekly battle info; the receive callback reloads the game only if
        // the reply succeeds.
        SocketMessageSendCenter.SendCS_SC_WEEKBATTLE_INFO(SendCallBack_CS_SC_WEEKBATTLE_INFO, ReceiveCallBack_CS_SC_WEEKBATTLE_INFO);
        mSendCallBackTag = false;
        mReceiveCallBackTag = false;

        // Restarts the 10-second fallback by name, so an unanswered request cannot leave the wait
        // overlay up.
        StopCoroutine("DelayedHideWaitUI");
        StartCoroutine("DelayedHideWaitUI");
        ShowWaitUI.Instance().ShowUI(true);
    }

    private void SendCallBack_CS_SC_WEEKBATTLE_INFO(object sender, SendCallBackEventArgs e)
    {
        // Guards against the network layer calling the send callback more than once for one
        // request.
        if (mSendCallBackTag)
        {
            Debug.LogError(string.Format("SendCallBack_CS_SC_WEEKBATTLE_INFO Repeated CallBack!"));
            return;
        }

        if (!mSendCallBackTag)
        {
            mSendCallBackTag = true;
        }

        // If sending fails, no reply will come, so the fallback is cancelled, error text 9 is
        // shown and the overlay is hidden at once. On success the overlay stays up until the reply
        // arrives.
        if (SocketError.Success != e.SocketError)
        {
            StopCoroutine("DelayedHideWaitUI");
            MessageBox.Instance().Show(StringManager.Instance().GetStringData(9));
            ShowWaitUI.Instance().ShowUI(false);
        }
        else
        {
            ShowWaitUI.Instance().ShowUI(true);
        }
    }

    private void ReceiveCallBack_CS_SC_WEEKBATTLE_INFO(object sender, ReceiveCallBackEventArgs e)
    {
        Debug.Log(string.Format("-----End WeekBattleInfo [{0}] Reason[{1}]", Time.time, e.SocketError));
        // Cancelled before the repeat check, so even a repeated callback stops the fallback timer.
        StopCoroutine("DelayedHideWaitUI");

        if (mReceiveCallBackTag)
        {
            Debug.LogError(string.Format("ReceiveCallBack_CS_SC_WEEKBATTLE_INFO Repeated CallBack!"));
            return;
        }

        if (!mReceiveCallBackTag)
        {
            mReceiveCallBackTag = true;
        }

        ShowWaitUI.Instance().ShowUI(false);

        // Only a successful reply switches to week mode with the current week mission; failures
        // show error text 9 and leave this screen open.
        if (SocketError.Success != e.SocketError)
        {
            MessageBox.Instance().Show(StringManager.Instance().GetStringData(9));
        }
        else
        {
            Debug.Log(string.Format("-----再次进入游戏"));
            Master.Instance().CurGameMode = GameMode.GAME_MODE_WEEK;
            Master.Instance().CurMissionID = WeekBattleMgr.Instance().CurWeekBattleMissionID;
            Destroy(gameObject);
            if (mGameScene != null)
            {
                // Passes "Game" to EndGame, unlike the no-argument call used when returning to the
                // hall.
                mGameScene.EndGame("Game");
            }
            GameSceneUIMgr.ShowLoadingUI(GameSceneUIMgr.LoadingUIShowType.LOADUI_SHOW_NORMAL);
        }
    }

    /// <summary>
    /// 增加钻石按钮回调
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnAddDiamond(GameObject obj)
    {
        Debug.Log("-----4------");
    }

    /// <summary>
    /// 增加金币要回调
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnAddGold(GameObject obj)
    {
        Debug.Log("-----5------");
    }

    
    /// <summary>
    /// 提交周赛分数按钮
    /// </summary>
    /// <param name="obj"></param>
    void OnmSubmitButton(GameObject obj)
    {
        CheckSubmitWeekBattleScore();
    }

    /// <summary>
    /// 更新钻石 
    /// </summary>
    /// <param name="nValue"></param>
    void UpdateDiamond(int nValue)
    {
        if (null != mULDiamond)
        {
            mULDiamond.text = nValue.ToString();
        }
    }

    /// <summary>
    /// 更新金币
    /// </summary>
    /// <param name="nValue"></param>
    void UpdateGold(int nValue)
    {
        if (null != mULGold)
        {
            mULGold.text = nValue.ToString();
        }
    }

    /// <summary>
    /// 更新当前局金币
    /// </summary>
    /// <param name="nValue"></param>
    void UpdateCurGold(int nValue)
    {
        if (null != mULGoldScore)
        {
            mULGoldScore.text = nValue.ToString();
        }
    }

    /// <summary>
    /// 更新当前局额外金币
    /// </summary>
    /// <param name="nValue"></param>
    void UpdateCurGoldAdd(int nValue)
    {
        if (null != mULGoldScoreAdd)
        {
            // Shows the extra gold with a plus sign, e.g. 15 becomes "+15".
            mULGoldScoreAdd.text = string.Format("+{0}",nValue);
        }
    }

    /// <summary>
    /// 更新宠物加成分数
    /// </summary>
    /// <param name="nValue"></param>
    void PetAddScorePercent(int nValue)
    {
        if (null != mULPetAward)
        {
            // Appends a percent sign, e.g. 20 becomes "20%".
            mULPetAward.text = string.Format("{0}%", nValue);
        }
    }

    /// <summary>
    /// 更新星级加成分数
    /// </summary>
    /// <param name="nValue"></param>
    void StarAddScorePercent(int nValue)
    {
        if (null != mULStarAward)
        {
            mULStarAward.text = string.Format("{0}%", nValue);
        }
    }

    /// <summary>
    /// 更新等级加成分数
    /// </summary>
    /// <param name="nValue"></param>
    void LevelAddScorePercent(int nValue)
    {
        if (null != mULLvAward)
        {
            mULLvAward.text = string.Format("{0}%", nValue);
        }
    }

    /// <summary>
    /// 更新角色等级
    /// </summary>
    /// <param name="nValue"></param>
    void LevelShow(int nValue)
    {
        if (null != mULLevel)
        {
            mULLevel.text = nValue.ToString();
        }
    }

    /// <summary>
    /// 更新角色等级增长进度条
    /// </summary>
    /// <param name="fValue"></param>
    void LevelProgress(float fValue)
    {
        // Animates from the fractions stored in InitData, fOldLevel to fNewLevel.
        StartCoroutine(DelayShowLevelProgress(fOldLevel, fNewLevel));
    }

    /// <summary>
    /// 角色等级展示等待
    /// </summary>
    /// <param name="fSartValue"></param>
    /// <param name="fEndValue"></param>
    /// <returns></returns>
    IEnumerator DelayShowLevelProgress(float fSartValue, float fEndValue)
    {
        bool bTag = true;
        if (null != mProBarLv)
        {
            mProBarLv.value = fSartValue;
        }
        while (bTag)
        {
            // Advances one bar unit per second of frame time.
            fSartValue = fSartValue + Time.deltaTime / 1.0f;
            yield return null;
            if (null != mProBarLv)
            {
                // Only the fractional part is shown, so the bar wraps to empty at each level
                // boundary. Example: 0.3 to 1.1 takes about 0.8 s and passes 1.0, shown as 0.
                mProBarLv.value = fSartValue - Mathf.FloorToInt(fSartValue);
            }
            
            // Checked after the value is shown, so the last frame can overshoot fEndValue
            // slightly. If the end is at or below the start, the loop stops after one frame.
            if (fSartValue >= fEndValue)
            {
                bTag = false;
            }
        }
    }

    /// <summary>
    /// 显示开宝箱奖励
    /// </summary>
    void BoxRewardShow()
    {
        // Fetches the rewards for the chests collected in the run and credits each to the package,
        // with a statistics event per item, before any animation plays.
        mBoxRewardList = mMaster.GetBoxAward().GetBoxRewardList(mMaster.CurTreasureBoxNum);

        foreach (KeyValuePair<int, RewardData> kvp in mBoxRewardList)
        {
            mMaster.GetPackage().UpdateItemCount(kvp.Key, kvp.Value.nNO);
            //统计打开宝箱
            StatisticManager.Instance().ReportEvent_items(kvp.Key, kvp.Value.nNO, EStatGetWay.EOpenBox);
        }
        // Started by name, like the other coroutines in this class.
        StartCoroutine("DelayShowBoxReward");
        
    }

    /// <summary>
    /// 宝箱等待
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayShowBoxReward()
    {
        //如果没有宝箱, 则消失
        if (mBoxRewardList.Count <= 0)
        {
            // With no rewards the chest is hidden and detached at once, and later only
            // ShowBoxRewardItem and the same hiding run.
            mChestObj.SetActive(false);
            mChestObj.transform.parent = null;
        }
        else
        {
            mChestObj.SetActive(true);
        }
        // Gives the chest 2.2 seconds on screen before the reward items replace it.
        yield return new WaitForSeconds(2.2f);
        ShowBoxRewardItem();
        mChestObj.SetActive(false);
        mChestObj.transform.parent = null;
    }

    void ShowBoxRewardItem()
    {
        List<RewardData> pList = new List<RewardData>();
        
        // Slot order follows the dictionary's enumeration order.
        foreach (KeyValuePair<int, RewardData> kvp in mBoxRewardList)
        {
            pList.Add(kvp.Value);
        }
        
        // One reward uses Item1, two use Item2 and Item3, three use all slots; any other count
        // shows no item. Each call adds a new GameReportAwardItem to the slot.
        if (pList.Count == 1)
        {
            mObjItem1.SetActive(true);
            GameReportAwardItem gameReportAwardItem = mObjItem1.AddComponent<GameReportAwardItem>();
            gameReportAwardItem.InitData(pList[0]);
        }
        else if(pList.Count == 2)
        {
            mObjItem2.SetActive(true);
            mObjItem3.SetActive(true);
            GameReportAwardItem gameReportAwardItem2 = mObjItem2.AddComponent<GameReportAwardItem>();
            gameReportAwardItem2.InitData(pList[0]);
            
            GameReportAwardItem gameReportAwardItem3 = mObjItem3.AddComponent<GameReportAwardItem>();
            gameReportAwardItem3.InitData(pList[1]);
        }
        else if(pList.Count == 3)
        {
            mObjItem1.SetActive(true);
            mObjItem2.SetActive(true);
            mObjItem3.SetActive(true);
            
            GameReportAwardItem gameReportAwardItem1 = mObjItem1.AddComponent<GameReportAwardItem>();
            gameReportAwardItem1.InitData(pList[0]);
            
            GameReportAwardItem gameReportAwardItem2 = mObjItem2.AddComponent<GameReportAwardItem>();
            gameReportAwardItem2.InitData(pList[1]);
            
            GameReportAwardItem gameReportAwardItem3 = mObjItem3.AddComponent<GameReportAwardItem>();
            gameReportAwardItem3.InitData(pList[2]);
        }
    }

    /// <summary>
    /// 延时显示分数以增加动画效果
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayShowScore()
    {
        bool bTag = true;
        float fPassTime = 0.0f;
        while (bTag)
        {
            // Counts the label up over 2 seconds of smoothed frame time. Example: a score of 1000
            // shows 250 after 0.5 s.
            fPassTime = fPassTime + Time.smoothDeltaTime;
            int nValue = (int)(fPassTime / 2.0f * nScore);

            mULScore.text = nValue.ToString();
   
            yield return null;
            if (fPassTime >= 2.0f)
            {
                bTag = false;
            }
        }
        // Sets the exact score after the loop, since the last frame's scaled and truncated value
        // can differ from it.
        mULScore.text = nScore.ToString();
    }

    /// <summary>
    /// 显示该局冠军奖励
    /// </summary>
    void WeekBattleRewardShow()
    {
        int iCurValue = 0;
        float fPercent = 0.0f;
        // The current task progress supplies the season stars through ref; the other two outputs
        // are not used here.
        Master.Instance().GetTaskProgress().GetCurTaskProgress(ref iStars, ref iCurValue, ref fPercent);

        // Passes the stars to the week battle manager before they are shown.
        WeekBattleMgr.Instance().WeekBattleReport(iStars);

        int iItemID = 0;
        int iItemNum = 0;
        // No stars hides the whole award block. One to three stars show that many star icons and
        // pick the matching reward id and amount.
        if (iStars == 0)
        {
            mAwardObj.SetActive(false);
        }
        else if (iStars == 1)
        {
            mAwardSatr1.SetActive(true);
            iItemID = WeekBattleMgr.Instance().GetWeekBattleRewardData().iOneStarRewardID;
            iItemNum = WeekBattleMgr.Instance().GetWeekBattleRewardData().iOneStarRewardNM;
        }
        else if (iStars == 2)
        {
            mAwardSatr1.SetActive(true);
            mAwardSatr2.SetActive(true);
            iItemID = WeekBattleMgr.Instance().GetWeekBattleRewardData().iTwoStarRewardID;
            iItemNum = WeekBattleMgr.Instance().GetWeekBattleRewardData().iTwoStarRewardNM;
        }
        else if (iStars == 3)
        {
            mAwardSatr1.SetActive(true);
            mAwardSatr2.SetActive(true);
            mAwardSatr3.SetActive(true);
            iItemID = WeekBattleMgr.Instance().GetWeekBattleRewardData().iThreeStarRewardID;
            iItemNum = WeekBattleMgr.Instance().GetWeekBattleRewardData().iThreeStarRewardNM;
        }

        if (iStars != 0)
        {
            TemplateData templateData = ItemMgr.Instance().GetItemTemplateData(iItemID);
            if (null != templateData)
            {
                mUSAwardIcon.spriteName = templateData.m_strImgID;
            }
            mULAwardNum.text = string.Format("x{0}", iItemNum);
        }

        // The world rank percent for this score is formatted into text 20.
        int nWeekValue = WeekBattleMgr.Instance().GetWorldRankPercent(nScore);
        mScoreInEarth.text = string.Format(StringManager.Instance().GetStringData(20), nWeekValue);
    }

    /// <summary>
    /// 检测是否进入排行榜联网
    /// </summary>
    private void CheckSubmitWeekBattleScore()
    {
        ShowWaitUI.Instance().ShowUI(true);
        // Marks the submission as manual, so the callbacks hide the overlay themselves and leave
        // the buttons as they are.
        mIsAutoSubmitScore = false;
        SubmitScore();
    }
    /// <summary>
    /// 提交分数
    /// </summary>
    private void SubmitScore()
    {
        Debug.Log("---------------Want to Submit");
        // If the stored world rank score already reaches this score, nothing is sent and the exit
        // buttons come back at once.
        if (null != WeekBattleMgr.Instance().RoleWorldRankData() && WeekBattleMgr.Instance().RoleWorldRankData().iScore >= nScore)
        {
            ShowWaitUI.Instance().ShowUI(false);

            mBtnUpgrade.SetActive(true);
            mBtnPlayAgain.SetActive(true);
            mBtnReturnHall.SetActive(true);
            Debug.Log("---------------Can't Submit");
            return;
        }

        Debug.Log(string.Format("-----Submit [{0}] Time[{1}]",1,Time.time));
        Debug.Log(string.Format(string.Format("-----CurScore [{0}] WorldScore[{1}]", nScore, null != WeekBattleMgr.Instance().RoleWorldRankData() ? WeekBattleMgr.Instance().RoleWorldRankData().iScore : 0)));

        // Submits the score with the current week id; the two callbacks below handle the send
        // result and the reply.
        SocketMessageSendCenter.SendCS_SUBMIT_WEEKSCORE(nScore, WeekBattleMgr.Instance().WeekID, SendCallBack_SendCS_SUBMIT_WEEKSCORE, ReciveCallBack_SendCS_SUBMIT_WEEKSCORE);
      
        // Arms the 10-second fallback in case neither callback hides the overlay.
        StopCoroutine("DelayedHideWaitUI");
        StartCoroutine("DelayedHideWaitUI");
    }
    private void SendCallBack_SendCS_SUBMIT_WEEKSCORE(object sender, SendCallBackEventArgs e)
    {
        // A manual submit hides the overlay first; on a successful send it is shown again until
        // the reply comes.
        if (!mIsAutoSubmitScore)
        {
            ShowWaitUI.Instance().ShowUI(false);
        }
        
        if (SocketError.Success != e.SocketError)
        {
            // On a failed send the no-network panel fades in again and the fallback is cancelled;
            // only an automatic submit re-shows the exit buttons here.
            if (null != mNoNetwork && null != mTWAlpha)
            {
                mNoNetwork.SetActive(true);
                mTWAlpha.ResetToBeginning();
                mTWAlpha.PlayForward();
                StopCoroutine("DelayedHideWaitUI");
            }
            if (mIsAutoSubmitScore && null != mBtnUpgrade && null != mBtnPlayAgain && null != mBtnReturnHall)
            {
                mBtnUpgrade.SetActive(true);
                mBtnPlayAgain.SetActive(true);
                mBtnReturnHall.SetActive(true);
            }
            
            
        }
        else
        {
            if (null != mNoNetwork && !mIsAutoSubmitScore)
            {
                ShowWaitUI.Instance().ShowUI(true);
            }
        }

        Debug.Log(string.Format("-----Send [{0}]",e.SocketError));
        Debug.Log(string.Format("-----Submit [{0}] Time[{1}]",2,Time.time));
    }

    private void ReciveCallBack_SendCS_SUBMIT_WEEKSCORE(object sender, ReceiveCallBackEventArgs e)
    {
        Debug.Log(string.Format("-----Recive [{0}]", e.SocketError));
        
        if (!mIsAutoSubmitScore)
        {
            ShowWaitUI.Instance().ShowUI(false);
        }
        
        // A successful reply hides the no-network panel, which also hides its manual submit
        // button; a failure shows it again with the fade.
        if (SocketError.Success == e.SocketError)
        {
            if (null != mNoNetwork)
            {
                mNoNetwork.SetActive(false);
            }
        }
        else
        {
            if (null != mNoNetwork && null != mTWAlpha)
            {
                mNoNetwork.SetActive(true);
                mTWAlpha.ResetToBeginning();
                mTWAlpha.PlayForward();
            }
        }
        
        // After an automatic submit the reply, successful or not, re-shows the exit buttons and
        // cancels the fallback.
        if (mIsAutoSubmitScore && null != mBtnUpgrade && null != mBtnPlayAgain && null != mBtnReturnHall)
        {
            mBtnUpgrade.SetActive(true);
            mBtnPlayAgain.SetActive(true);
            mBtnReturnHall.SetActive(true);
            StopCoroutine("DelayedHideWaitUI");
            
        }
        // The overlay is hidden on every reply, whatever the mode.
        ShowWaitUI.Instance().ShowUI(false);

        Debug.Log(string.Format("-----Submit [{0}] Time[{1}]",3,Time.time));
    }

    /// <summary>
    /// 延时隐藏等待界面
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayedHideWaitUI()
    {
        // Started and stopped by name so any method here can cancel the pending hide.
        yield return new WaitForSeconds(10);
        ShowWaitUI.Instance().ShowUI(false);
    }

    // Use this for initialization
    void Start()
    {
        // Each node is looked up by path under this object and written into the field through ref;
        // a missing node leaves its field null.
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
        Utility.InitGameObject("Camera/Panel/PlayAgainButton", transform, ref mBtnPlayAgain);
        Utility.InitGameObject("Camera/Panel/QuitButton", transform, ref mBtnReturnHall);
        Utility.InitGameObject("Camera/Panel/UpPetButton", transform, ref mBtnUpPet);
        
        Utility.InitGameObject("Camera/Chest", transform, ref mChestObj);
        Utility.InitGameObject("Camera/Panel/Item1", transform, ref mObjItem1);
        Utility.InitGameObject("Camera/Panel/Item2", transform, ref mObjItem2);
        Utility.InitGameObject("Camera/Panel/Item3", transform, ref mObjItem3);
        
        Utility.InitComponent<UILabel>("Camera/Panel/ScoreInEarth", transform, ref mScoreInEarth);
        
        Utility.InitGameObject("Camera/Panel/NoNetwork", transform, ref mNoNetwork);
        Utility.InitGameObject("Camera/Panel/NoNetwork/SubmitButton", transform, ref mSubmitButton);
        Utility.InitComponent<TweenAlpha>("Camera/Panel/NoNetwork/Sprite", transform, ref mTWAlpha);     
        
        Utility.InitComponent<UISprite>("Camera/Panel/Award/Icon", transform, ref mUSAwardIcon);
        Utility.InitComponent<UILabel>("Camera/Panel/Award/Text", transform, ref mULAwardNum);
        Utility.InitGameObject("Camera/Panel/Award/Star/Star1", transform, ref mAwardSatr1);
        Utility.InitGameObject("Camera/Panel/Award/Star/Star2", transform, ref mAwardSatr2);
        Utility.InitGameObject("Camera/Panel/Award/Star/Star3", transform, ref mAwardSatr3);
        Utility.InitGameObject("Camera/Panel/Award", transform, ref mAwardObj);

        // If any node is missing, Start logs an error and stops. No handlers are wired, no
        // animation runs and no score is submitted.
        if (null == mBtnUpgrade || null == mBtnAddDiamond || null == mULDiamond || null == mBtnAddGold || null == mULGold ||
            null == mULScore || null == mULPetAward || null == mULLvAward || null == mULStarAward ||
            null == mULGoldScore || null == mULGoldScoreAdd || null == mULLevel || null == mProBarLv || null == mBtnPlayAgain || null == mBtnUpPet ||
            null == mChestObj || null == mObjItem1 || null == mObjItem2 || null == mObjItem3 ||
             null == mScoreInEarth || null == mNoNetwork || null == mSubmitButton ||
            null == mUSAwardIcon || null == mULAwardNum || null == mAwardSatr1 || null == mAwardSatr2 || null == mAwardSatr3 || 
            null == mAwardObj || null == mTWAlpha || null == mBtnReturnHall)
        {
            Debug.LogError(string.Format("-----GameReportUI init obj fail, obj is null"));
            return;
        }

        // Clears the score label and hides every reward, star, button and panel until the
        // animations and the submission reveal them.
        mULScore.text = string.Empty;
        mObjItem1.SetActive(false);
        mObjItem2.SetActive(false);
        mObjItem3.SetActive(false);

        mAwardSatr1.SetActive(false);
        mAwardSatr2.SetActive(false);
        mAwardSatr3.SetActive(false);

        mBtnUpgrade.SetActive(false);
        mBtnPlayAgain.SetActive(false);
        mBtnUpPet.SetActive(false);
        mBtnReturnHall.SetActive(false);

        mNoNetwork.SetActive(false);
        mChestObj.SetActive(false);


        // Click handlers are added after the null checks, so each listener target exists.
        UIEventListener.Get(mBtnUpgrade).onClick += OnBtnUpgrade;
        UIEventListener.Get(mBtnPlayAgain).onClick += OnBtnPlayAgain;
        UIEventListener.Get(mBtnReturnHall).onClick += OnBtnReturnHall;
        UIEventListener.Get(mBtnUpPet).onClick += OnBtnUpPet;
        UIEventListener.Get(mBtnAddDiamond).onClick += OnBtnAddDiamond;
        UIEventListener.Get(mBtnAddGold).onClick += OnBtnAddGold;
        UIEventListener.Get(mSubmitButton).onClick += OnmSubmitButton;

        // Assigned here because BoxRewardShow and Update depend on it.
        mMaster = Master.Instance();
      
        StartCoroutine("DelayShowScore");
        UpdateCurGold(nCurGold);
        UpdateCurGoldAdd(nAddGold);
        
        PetAddScorePercent(nPetAddScore);
        StarAddScorePercent(nStarAddGold);
        LevelAddScorePercent(nLevelAddScore);
        LevelShow(nNewLevel);
        // The passed value is not read; the bar uses fOldLevel and fNewLevel.
        LevelProgress(0.25f);
        
        BoxRewardShow();  
        // Runs before the statistics report because it fills iStars.
        WeekBattleRewardShow();

        PetManager.Instance().CollectPetOfType(EPetGetType.FromRunLength, (int)Master.Instance().CurDistance);

        //统计游戏结算
        StatisticManager.Instance().ReportGameEvent_GameReport(
                                                    EStatGetWay.WeeklyStageReport, 
                                                    Master.Instance().CurRoleID, 
                                                    Master.Instance().CurMissionID,
                                                    Master.Instance().CurrentPetID,
                                                    iStars, 
                                                    nGold, 
                                                    nAddExp, 
                                                    nCurExp,
                                                    nNewExp,
                                                    nNewLevel,
                                                    nCurLevel,
                                                    nScore);
        // Automatic submission, with mIsAutoSubmitScore still true; the exit buttons stay hidden
        // until it finishes.
        SubmitScore();

        // Kept so OnDestroy can report leaving the page; it stays null if Start stopped early.
        m_StatisticManager = StatisticManager.Instance();
        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.WeekStageReport);
        }
	}

    // Update is called once per frame
    void Update()
    {
        if (null != mMaster)
        {
            // Reads diamonds and gold from the package every frame, so the labels follow any
            // change, including the gold credited in InitData.
            UpdateDiamond(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
            UpdateGold(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD));
        }
    }

    void OnDestroy()
    {
        // Removes both request callbacks when the screen is destroyed, including the Destroy calls
        // made by return-hall and play-again.
        SocketMessageSendCenter.UnregisterCallBack_CS_SUBMIT_WEEKSCORE();
        SocketMessageSendCenter.UnregisterCallBack_CS_SC_WEEKBATTLE_INFO();

        // The exit event is reported only if Start got far enough to report entering the page.
        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.WeekStageReport);
        }
    }


    StatisticManager m_StatisticManager;

}
