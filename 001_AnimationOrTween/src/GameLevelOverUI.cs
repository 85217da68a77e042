/*
 * Runs the level-over panel with revive, play again, close and upgrade buttons. Start finds its
 * child widgets by path, hides the panel and stars, hooks the buttons and fills in diamonds,
 * revive price and the next task goal; InitData, called separately, supplies the scene UI manager
 * and the player's ActionController. Each button handler is ignored while mbCanClick is false and
 * starts DelayShowAllBtnCanClick to block further presses briefly. Play again and close both open
 * the game report and destroy the panel; revive spends diamonds and revives the player or opens
 * the pay UI; upgrade loads the character upgrade UI asynchronously.
 */
using UnityEngine;
using System.Collections;

//关卡结束界面
public class GameLevelOverUI : MonoBehaviour
{
    #region component

    private GameObject mUIMessage;        //关卡结束界面
    private GameObject mBtnPlayAgain;       //再来一局按钮
    private GameObject mBtnClose;          //关闭按钮
    private GameObject mBtnRebone;         //复活按钮
    private GameObject mBtnUpgrade;        //升级按钮
    private GameObject mStar1;
    private GameObject mStar2;
    private GameObject mStar3;
    private UILabel mULDiamond;             //钻石文本
    private UILabel mULPercent;             //全称排名文本
    private UILabel mULPrice;                    //复活价格文本
    private UILabel mULDesc;
    private UISprite mUSStar;

    private GameSceneUIMgr mUIMgr;//场景UIMgr
    /// <summary>
    /// Set by ShowMessage; Update only refreshes the diamond label once this is assigned.
    /// </summary>
    private Master mMaster;
    /// <summary>
    /// Player's ActionController from InitData, used by revive to call Relive.
    /// </summary>
    private ActionController mActionCon;

    #endregion

    //是否可以点击按钮 注，所有按键拦截等待动画播放完成
    private bool mbCanClick = true;

    #region interface
    //初始化数据
    public void InitData(GameSceneUIMgr uimgr)
    {
        // mUIMgr stays null until this is called, in which case OpenGameReportUI only destroys the
        // panel.
        mUIMgr = uimgr;
        GameObject master = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
        if (master != null)
        {
            mActionCon = master.GetComponent<ActionController>();
        }
        else
        {
            Debug.LogError(string.Format("GameLevelOverUI find ActionController fail!"));
        }
    }
    #endregion

    #region callback function


    /// <summary>
    /// Blocks clicks until the coroutine resumes; yielding a plain value resumes on the next frame.
    /// </summary>
    IEnumerator DelayShowAllBtnCanClick()
    {
        mbCanClick = false;
        yield return 2;
        mbCanClick = true;
    }

    /// <summary>
    /// 再来一局按钮
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnPlayAgain(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        StartCoroutine("DelayShowAllBtnCanClick");
        // Play again and close take the same path.
        OpenGameReportUI();
    }
    /// <summary>
    /// 关闭按钮
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnClose(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        StartCoroutine("DelayShowAllBtnCanClick");
        OpenGameReportUI();
    }
    /// <summary>
    /// 再拼一次
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnRebone(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        StartCoroutine("DelayShowAllBtnCanClick");
        // Example: with a cost of 10 and 12 diamonds, 10 are deducted, the -10 change is reported,
        // the player is revived and the panel destroyed; with 8 diamonds only the pay UI opens and
        // the panel stays.
        int iReviveCost = mMaster.GetCommonAttribute().iReviveCost;
        if (mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND) >= iReviveCost)
        {
            mMaster.GetPackage().UpdateItemCount(EItemType.IT_MONEY_DIAMOND, -1 * iReviveCost);
            StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_DIAMOND, -1 * iReviveCost, EStatGetWay.Relive);
            if (null != mActionCon)
            {
                mActionCon.Relive(0);
            }

            Destroy(gameObject);
        }
        else
        {
            //弹出购买钻石框
            OpenPayUI(EItemType.IT_MONEY_DIAMOND, iReviveCost);
        }
    }

    void OpenPayUI(EItemType priceType, int nPrice)
    {
        // Any price type other than IT_MONEY_RMB opens the pay UI; IT_MONEY_RMB only logs an
        // error.
        if (priceType != EItemType.IT_MONEY_RMB)
        {
            //钻石
            PayMgr.Instance().OpenPayUI();
        }
        else
        {
            Debug.LogError(string.Format("复活消费 价格错误!"));
        }
    }

    void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        if (dialogResult == DialogResult.OK)
        {
            PayMgr.Instance().OpenPayUI();
        }        
    }
    /// <summary>
    /// 升级按钮
    /// </summary>
    /// <param name="obj"></param>
    void OnBtnUpgrade(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        StartCoroutine("DelayShowAllBtnCanClick");
        StartCoroutine("DelayOpenUpgradeUI");
    }


    IEnumerator DelayOpenUpgradeUI()
    {
        //升级界面
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync( "CharUpgradeUI"));
        // After the load coroutine finishes, the object is fetched by the same name, initialised
        // with null and moved to a fixed position.
        GameObject TCharUpgradeUI = LoadAssetManager.Instance().GetGameObj("CharUpgradeUI");
        if (TCharUpgradeUI != null)
        {
            CharUpgradeUI model = TCharUpgradeUI.GetComponent<CharUpgradeUI>();
            if (null != model)
            {
                model.InitData(null);
            }

            TCharUpgradeUI.transform.position = new Vector3(0, 20, -15);
        }
    }

    /// <summary>
    /// 打开游戏报告界面
    /// </summary>
    void OpenGameReportUI()
    {
        // The report is opened and the game UI closed only when InitData supplied a manager; the
        // panel is destroyed in every case.
        if (null != mUIMgr)
        {
            mUIMgr.OpenGameReport();
            mUIMgr.CloseGameUI();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// 更新钻石
    /// </summary>
    /// <param name="nDiamond"></param>
    void UpdateDiamond(int nDiamond)
    {
        if (null == mULDiamond)
        {
            return;
        }
        mULDiamond.text = nDiamond.ToString();
    }

    /// <summary>
    /// 更新世界排名
    /// </summary>
    /// <param name="nWorldRank"></param>
    void UpdateWorldRank(int nWorldRank)
    {
        if (null != mULPercent)
        {
            // Shows the rank as a percentage, e.g. 15 becomes 15%.
            mULPercent.text = string.Format("{0}%", nWorldRank);
        }
    }

    /// <summary>
    /// 显示提示
    /// </summary>
    /// <param name="bShow"></param>
    public void ShowOverUIMessage(bool bShow)
    {
        // Showing the panel re-reads diamonds, revive price and task goal each time.
        if (mUIMessage != null)
        {
            mUIMessage.SetActive(bShow);
            if (bShow)
            {
                ShowMessage();
            }
        }
    }

    //更新任务
    private void UpdateMission()
    {
        MissionConfig mission = MissionManager.Instance().GetMissionConfig(Master.Instance().CurMissionID);
        if (mission == null)
        {
            return;
        }
        int iPassTaskCount = 0;
        int iPassTaskValue = 0;
        float fPassPercent = 0f;
        // Fills in the passed task count, the progress value toward the current task and a
        // percent.
        Master.Instance().GetTaskProgress().GetCurTaskProgress(ref iPassTaskCount, ref iPassTaskValue, ref fPassPercent);
        TaskConfig config = null;
        // Star sprite width per tier; e.g. one passed task gives 103 * 2 = 206, lights star 1 and
        // uses the second task as the next goal.
        int iWidth = 103;
        // Stage mode takes the three task IDs from the mission config, any other mode from the
        // week battle reward data.
        if (Master.Instance().CurGameMode == GameMode.GAME_MODE_STAGE)
        {
            //配置表里的数量，非玩家到达了第几区域
            if (iPassTaskCount == 0)
            {
                config = TaskManager.Instance().GetTaskConfig(mission.iFirstTaskID);
                iWidth *= 1;
            }
            else if (iPassTaskCount == 1)
            {
                config = TaskManager.Instance().GetTaskConfig(mission.iSecondTaskID);
                mStar1.SetActive(true);
                iWidth *= 2;
            }
            else if (iPassTaskCount == 2)
            {
                config = TaskManager.Instance().GetTaskConfig(mission.iThirdTaskID);
                mStar1.SetActive(true);
                mStar2.SetActive(true);
                iWidth *= 3;
            }
            else
            {
                // Three or more passed tasks light all stars, hide the star sprite and leave
                // config null so the description is cleared below.
                mStar1.SetActive(true);
                mStar2.SetActive(true);
                mStar3.SetActive(true);
                iWidth *= 1;
                mUSStar.gameObject.SetActive(false);
            }
        }
        else
        {
            //配置表里的数量，非玩家到达了第几区域
            if (iPassTaskCount == 0)
            {
                config = TaskManager.Instance().GetTaskConfig(WeekBattleMgr.Instance().GetWeekBattleRewardData().iFirstTaskID);
                iWidth *= 1;
            }
            else if (iPassTaskCount == 1)
            {
                config = TaskManager.Instance().GetTaskConfig(WeekBattleMgr.Instance().GetWeekBattleRewardData().iSecondTaskID);
                mStar1.SetActive(true);
                iWidth *= 2;
            }
            else if (iPassTaskCount == 2)
            {
                config = TaskManager.Instance().GetTaskConfig(WeekBattleMgr.Instance().GetWeekBattleRewardData().iThirdTaskID);
                mStar1.SetActive(true);
                mStar2.SetActive(true);
                iWidth *= 3;
            }
            else
            {
                mStar1.SetActive(true);
                mStar2.SetActive(true);
                mStar3.SetActive(true);
                iWidth *= 1;
                mUSStar.gameObject.SetActive(false);
            }
        }

        if (config != null)
        {
            string description = config.sNextGoalDescribe;
            // The remaining amount fills the {0} in the description; a task value of 500 with 320
            // done shows 180.
            int iValueShow = config.iTaskValue - iPassTaskValue;
            mULDesc.text = string.Format(description, iValueShow);
        }
        else
        {
            mULDesc.text = string.Empty;
            mUSStar.gameObject.SetActive(false);
        }
        mUSStar.width = iWidth;
    }

    //显示提示消息
    private void ShowMessage()
    {
        mMaster = Master.Instance();
        UpdateDiamond(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
        mULPrice.text = mMaster.GetCommonAttribute().iReviveCost.ToString();
        UpdateMission();
    }
    #endregion

    #region  Unity
    void Start()
    {
        //获取组件
        Utility.InitGameObject("Camera/Panel", this.transform, ref mUIMessage);
        Utility.InitGameObject("Camera/Panel/PlayAgain", this.transform, ref mBtnPlayAgain);
        Utility.InitGameObject("Camera/Panel/CloseButton", this.transform, ref mBtnClose);
        Utility.InitGameObject("Camera/Panel/RebornButton", this.transform, ref mBtnRebone);
        Utility.InitGameObject("Camera/Panel/UpgradeButton", this.transform, ref mBtnUpgrade);
        Utility.InitGameObject("Camera/Panel/Sprite/Star1/Star", this.transform, ref mStar1);
        Utility.InitGameObject("Camera/Panel/Sprite/Star2/Star", this.transform, ref mStar2);
        Utility.InitGameObject("Camera/Panel/Sprite/Star3/Star", this.transform, ref mStar3);
        Utility.InitComponent<UILabel>("Camera/Panel/RMB/Label", this.transform, ref mULDiamond);
        Utility.InitComponent<UILabel>("Camera/Panel/Percent", this.transform, ref mULPercent);
        Utility.InitComponent<UILabel>("Camera/Panel/RebornButton/Price", this.transform, ref mULPrice);
        Utility.InitComponent<UILabel>("Camera/Panel/Percent", this.transform, ref mULDesc);
        Utility.InitComponent<UISprite>("Camera/Panel/Star1", this.transform, ref mUSStar);

        // If any widget is missing the panel stays unconfigured: buttons are not hooked and
        // ShowMessage never sets mMaster.
        if (null == mBtnPlayAgain || null == mBtnClose || null == mBtnRebone || null == mBtnUpgrade || null == mULDiamond || null == mULPercent || null == mULPrice
            || null == mULDesc || null == mUSStar || null == mStar1 || null == mStar2 || null == mStar3 || null== mUIMessage)
        {
            Debug.LogError(string.Format("-----DeathMessage init obj fail"));
            return;
        }
        // Panel and stars start hidden; UpdateMission lights stars by progress and
        // ShowOverUIMessage shows the panel.
        mUIMessage.SetActive(false);
        mStar1.SetActive(false);
        mStar2.SetActive(false);
        mStar3.SetActive(false);
        //按钮点击
        UIEventListener.Get(mBtnPlayAgain).onClick += OnBtnPlayAgain;
        UIEventListener.Get(mBtnClose).onClick += OnBtnClose;
        UIEventListener.Get(mBtnRebone).onClick += OnBtnRebone;
        UIEventListener.Get(mBtnUpgrade).onClick += OnBtnUpgrade;
        // Fills the labels now, which also sets mMaster so Update starts tracking the diamond
        // count.
        ShowMessage();
    }

    void Update()
    {
        if (null != mMaster)
        {
            // Refreshed every frame so diamonds bought through the pay UI appear without reopening
            // the panel.
            UpdateDiamond(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
        }
    }

    #endregion
}
