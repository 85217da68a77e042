/*
 * Drives the hall's stage-select screen. Start finds each widget by hierarchy path, spawns a stage
 * marker per hall bone and a lock per chest, and wires the NGUI click handlers. Markers call
 * OpenStageDetailUI or ShowLockMessage, which fill the detail panel or one of two lock tips and
 * switch off the hall's finger-move listening while a panel is open. The bCanClick flag, restored
 * by the DelayCanClick coroutine, debounces the buttons. Unlocking spends gold or diamonds from
 * the player's package, and StarOpenLock plays a star-flight animation onto a chest lock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageSelectUI : MonoBehaviour
{
    //模型
    public GameObject mStage = null;
    /// <summary>
    /// mStage and mLock are inspector-assigned templates: Start clones mStage once per bone and
    /// mLock once per chest, then hides both originals.
    /// </summary>
    public GameObject mLock = null;
    private GameObject mMap01 = null;



    private GameObject mBtnStart = null;
    private GameObject mBtnItem = null;
    private GameObject mBtnReturn = null;
    private GameObject mLockTip = null;
    private UILabel mULLockTip1 = null;
    private UILabel mULLockTip2 = null;
    private GameObject mBtnUnlock = null;
    private UISprite mUSUnlockIcon = null;
    private UILabel mULUnlockText = null;
    private GameObject mStageDetail = null;
    private GameObject mBtnGo = null;
    private GameObject mBtnClose = null;

    private GameObject mStar1 = null;
    private GameObject mStar2 = null;
    private GameObject mStar3 = null;
    private UILabel mULStageNum = null;
    private UILabel mULStageName = null;
    private UILabel mULStageDesc = null;
    private UIProgressBar mStarProgress = null;
    private UISprite mIcon = null;
    private UILabel mULAllStar = null;

    private GameObject mBtnUpChar = null;
    private GameObject mBtnDownChar = null;

    /// <summary>
    /// Second lock tip, opened by ShowLockMessage, with its own unlock button, icon and labels (the
    /// fields ending in 1) separate from those of mLockTip.
    /// </summary>
    private GameObject mClickLockTip;
    private GameObject mBtnUnlockButton;
    private UISprite mUSUnlockIcon1 = null;
    private UILabel mULUnlockText1 = null;

    private UILabel mULClickLockTip1;
    private UILabel mULClickLockTip2;

    /// <summary>
    /// Hand pointer on the start button, shown by Start only when Master.GuideStep is 0 or less.
    /// </summary>
    private GameObject mHandTips = null;
    // 挂点列表
    private List<Transform>   mBoneList = new List<Transform>();
    /// <summary>
    /// Filled in Start with Star1, Star2 and Star3 in that order, so index i is star i + 1 in
    /// ShowStageDetailMessage; mBoneList above holds the hall's anchor transforms, where index i
    /// anchors the marker for stage i.
    /// </summary>
    private List<GameObject> mStarList = new List<GameObject>();

    //大厅场景脚本
    private Hall mHallScene = null;
    //拖动层脚本
    private HallStageDragView mDrageView = null;
    //星星物体
    private GameObject mStarObj = null;
    /// <summary>
    /// UI camera under this object; StarOpenLock converts screen points back to world space with
    /// it, and clones mStarObj (the Flystar template) for each flying star.
    /// </summary>
    private Camera mCamera = null;

    // 关闭窗口锁定已经打开的时间
    private bool bCanClick = true;
    /// <summary>
    /// Debounce flag: handlers clear it and DelayCanClick sets it again after 0.5 s; OnEnable and
    /// the end of LoadBuyUI also set it to true.
    /// </summary>
    public bool CanClick
    {
        get { return bCanClick; }
        set { bCanClick = value; }
    }
    private StatisticManager m_StatisticManager = null;
    /// <summary>
    /// Stage index last passed to OpenStageDetailUI or ShowLockMessage; UnlockStage reads it to
    /// know which stage to buy.
    /// </summary>
    private int nCurLookMissionID = 0;///当前ID
    /// <summary>
    /// Stopping DelayCanClick by name before restarting it drops any earlier wait, so the 0.5 s
    /// window counts from the latest click.
    /// </summary>
    private void OnBtnStart(GameObject obj)
    {
        if (bCanClick == false) return;
        bCanClick = false;
        StopCoroutine("DelayCanClick");
        StartCoroutine("DelayCanClick");
        JoinGame();
    }

    /// <summary>
    /// Deactivating this object fires OnDisable (finger listening off, exit-page report) and stops
    /// the running DelayCanClick; OnEnable sets bCanClick back to true when the screen returns, so
    /// the flag is not left false.
    /// </summary>
    private void JoinGame()
    {
        //进入循环场景
        gameObject.SetActive(false);
        mHallScene.LoadGameLevel();
       
    
    }

    private IEnumerator DelayCanClick()
    {
        bCanClick = false;
        yield return new WaitForSeconds(0.5f);
        bCanClick = true;
    }
    ///购买物品
    private void OnBtnItem(GameObject obj)
    {
        if (bCanClick == false) return;
        bCanClick = false;
        StopCoroutine("DelayCanClick");
        StartCoroutine("DelayCanClick");
        StopCoroutine("LoadBuyUI");
        StartCoroutine("LoadBuyUI");
    }

    /// <summary>
    /// Waits for the asynchronous asset load to finish before fetching the instance. Whether or not
    /// the UI is found, it sets bCanClick to true at the end, which can end the debounce before
    /// DelayCanClick's 0.5 s is up.
    /// </summary>
    private IEnumerator LoadBuyUI()
    {
        
        ///加载ui资源
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("BuyItemsUI"));
        GameObject objUI = LoadAssetManager.Instance().GetGameObj("BuyItemsUI");
        if (objUI != null)
        {
            objUI.transform.position = new Vector3(0.0f, 10, 0);
            BuyItemsUI ziUI = objUI.GetComponent<BuyItemsUI>();
            if (ziUI != null)
            {
                ziUI.ISPauseGame = false;
                ziUI.InitData(this);
            }
        }
        bCanClick = true;
    }
    /// <summary>
    /// No debounce of its own: it only refuses while another button's window is open.
    /// </summary>
    private void OnBtnReturn(GameObject obj)
    {
        if (bCanClick == false) return;
        if (mHallScene != null)
        {
            mHallScene.LeaveStageMap();
        }
    }

    private void OnBtnGo(GameObject obj)
    {
        if (bCanClick == false) return;
        bCanClick = false;
        StopCoroutine("DelayCanClick");
        StartCoroutine("DelayCanClick");
        JoinGame();
    }

    private void OnBtnClose(GameObject obj)
    {
        if (bCanClick == false) return;
        bCanClick = false;
        StopCoroutine("DelayCanClick");
        StartCoroutine("DelayCanClick");
        mStageDetail.SetActive(false);
        ISListenerFingerMove(true);
    }

    /// <summary>
    /// A click on the lock tip object itself closes it and restores finger listening; unlike the
    /// buttons, this ignores bCanClick.
    /// </summary>
    private void OnLockTip(GameObject obj)
    {
        mLockTip.SetActive(false);
        ISListenerFingerMove(true);
    }

    /// <summary>
    /// Both char buttons run the same steps: hide both buttons, then ask the hall for
    /// ShowMaster2Look.
    /// </summary>
    private void OnBtnUpChar(GameObject obj)
    {
        UpdateBtnCharShow(false, false);
        if (mHallScene != null)
        {
            mHallScene.ShowMaster2Look();
        }
    }

    private void OnBtnDownChar(GameObject obj)
    {
        UpdateBtnCharShow(false, false);
        if (mHallScene != null)
        {
            mHallScene.ShowMaster2Look();
        }
    }

    /// <summary>
    /// 解锁下一个关卡
    /// </summary>
    /// <param name="obj"></param>
    private void OnBtnUnlock(GameObject obj)
    {
        if (bCanClick == false) return;
        bCanClick = false;
        StopCoroutine("DelayCanClick");
        StartCoroutine("DelayCanClick");
        UnlockStage(mLockTip);
    }
    /// <summary>
    /// Spends the one-key unlock price for nCurLookMissionID. The price item must be gold or
    /// diamond; any other type only logs an error. A missing unlock entry logs an error, while a
    /// missing item template returns silently. The obj argument is the tip holding the pressed
    /// button, hidden after a successful purchase.
    /// </summary>
    private void UnlockStage(GameObject obj)
    {
        MissionOnekeyUnlock_EX unlockInfo = MissionManager.Instance().GetMissionOnekeyUnlock(nCurLookMissionID);
        if (unlockInfo != null)
        {
            //判断购买者是否足够
            TemplateData itemTpl = ItemMgr.Instance().GetItemTemplateData(unlockInfo.iUnlockItemID.Value);
            if (itemTpl == null)
            {
                return;
            }
            switch (itemTpl.m_EType)
            {
                case EItemType.IT_MONEY_DIAMOND:
                case EItemType.IT_MONEY_GOLD:
                    // Example: a price of 50 gold with 80 held passes and leaves 30; with 40 held,
                    // the else branch opens the pay UI and nothing is spent.
                    if (Master.Instance().GetPackage().GetItemCount(unlockInfo.iUnlockItemID.Value) >= unlockInfo.iUnlockItemNM.Value)
                    {
                        // The count is changed by the negated price (for example -50), and the
                        // same negative amount is reported to statistics.
                        Master.Instance().GetPackage().UpdateItemCount(unlockInfo.iUnlockItemID.Value, -1 * unlockInfo.iUnlockItemNM.Value);

                        StatisticManager.Instance().ReportEvent_items(unlockInfo.iUnlockItemID.Value, -1 * unlockInfo.iUnlockItemNM.Value, EStatGetWay.StageUnlock);
                        Master.Instance().GetMissionRecords().UnlockNewMission();
                        obj.SetActive(false);

                        // After a purchase, finger listening is switched off rather than back on,
                        // unlike the close handlers, while the hall updates the mission and plays
                        // the master animation.
                        ISListenerFingerMove(false);
                        if (mHallScene != null)
                        {
                            mHallScene.UpdateMission(nCurLookMissionID);
                            // The animation target is the previous stage index, for example 3 when
                            // the stage at index 4 was unlocked.
                            mHallScene.ShowMaster2CenterAndPlayAnimator(nCurLookMissionID - 1);
                        }
                    }
                    else
                    {
                        // 切换到充值窗口
                        OpenPayUI(itemTpl.m_EType, unlockInfo.iUnlockItemNM.Value);
                    }
                    break;
                default:
                    Debug.LogError("MissionOnekeyUnlock Price err!");
                    break;
            }
            
        }
        else
        {
            Debug.LogError(string.Format("-----Find [{0}] MissionOnekeyUnlock fail!", nCurLookMissionID));
        }
    }

    private void OnClickLockTip(GameObject obj)
    {
        mClickLockTip.SetActive(false);
        ISListenerFingerMove(true);
    }

    private void OnBtnUnlockButton(GameObject obj)
    {
        if (bCanClick == false) return;
        bCanClick = false;
        StopCoroutine("DelayCanClick");
        StartCoroutine("DelayCanClick");
        // Same purchase path as OnBtnUnlock, but hides mClickLockTip instead of mLockTip.
        UnlockStage(mClickLockTip);
    }

    /// <summary>
    /// Only the RMB type logs a configuration error; any other type opens the pay UI, and nPrice is
    /// not used.
    /// </summary>
    private void OpenPayUI(EItemType priceType, int nPrice)
    {
        if (priceType == EItemType.IT_MONEY_RMB)
        {
            Debug.LogError(string.Format("关卡解锁配置价格有误!"));
        }
        else
        {
            PayMgr.Instance().OpenPayUI();
        }
    }

    /// <summary>
    /// Dialog callback: OK opens the pay UI, and any other result does nothing.
    /// </summary>
    private void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        if (dialogResult == DialogResult.OK)
        {
            PayMgr.Instance().OpenPayUI();
        }
    }
    

    /// <summary>
    /// Opens mClickLockTip for a locked stage; an unlocked stage returns early without changing any
    /// widget. If the previous stage (nStageIndex - 1) is unlocked, the tip shows the unlock button
    /// with the price icon and amount, plus Text2 with string 21 formatted with iUnlockStars.
    /// Otherwise only Text1 is shown.
    /// </summary>
    public void ShowLockMessage(int nStageIndex)
    {
        nCurLookMissionID = nStageIndex;//关卡ID
        bool isUnlocked = Master.Instance().GetMissionRecords().IsMissionUnlocked(nStageIndex);
        if (isUnlocked)
        {
            return;
        }

        mClickLockTip.SetActive(true);
        // The button starts hidden and is re-shown only on the previous-stage-unlocked path below.
        mBtnUnlockButton.SetActive(false);

        MissionConfig curMissionConfig = MissionManager.Instance().GetMissionConfig(nStageIndex);
        bool isLastUnlocked = Master.Instance().GetMissionRecords().IsMissionUnlocked(nStageIndex - 1);

        if (isLastUnlocked)
        {
            mBtnUnlockButton.SetActive(true);

            MissionOnekeyUnlock_EX unlockInfo = MissionManager.Instance().GetMissionOnekeyUnlock(nStageIndex);
            if (unlockInfo != null)
            {
                TemplateData itemInfo = ItemMgr.Instance().GetItemTemplateData(unlockInfo.iUnlockItemID.Value);
                if (itemInfo != null)
                {
                    ///icon
                    mUSUnlockIcon1.spriteName = itemInfo.m_strImgID;
                    ///文字
                    mULUnlockText1.text = unlockInfo.iUnlockItemNM.Value.ToString();
                }
            }

            mULClickLockTip1.gameObject.SetActive(false);
            mULClickLockTip2.gameObject.SetActive(true);

            mULClickLockTip2.text = string.Format(StringManager.Instance().GetStringData(21), curMissionConfig.iUnlockStars);
        }
        else
        {
            mULClickLockTip1.gameObject.SetActive(true);
            mULClickLockTip2.gameObject.SetActive(false);
        }

        // Finger listening stays off until OnClickLockTip closes the tip or a purchase succeeds.
        ISListenerFingerMove(false);
    }

    /// <summary>
    /// Unlocked stages go to the detail panel. A locked stage with a config opens mLockTip, and a
    /// locked stage without a config shows nothing. Inside mLockTip, the paid unlock button appears
    /// only when the previous stage is unlocked and iUnlockStars is above 0; every other locked
    /// case shows string 7 in Text1 and clears Text2.
    /// </summary>
    public void OpenStageDetailUI(int nStageIndex)
    {
        nCurLookMissionID = nStageIndex;//关卡ID

        bool isUnlocked = Master.Instance().GetMissionRecords().IsMissionUnlocked(nStageIndex);
        if (isUnlocked == true)
        {
            // 显示，关卡信息
            ShowStageDetailMessage(nStageIndex);
        }
        else 
        {
            MissionConfig curMissionConfig = MissionManager.Instance().GetMissionConfig(nStageIndex);
            bool isLastUnlocked = Master.Instance().GetMissionRecords().IsMissionUnlocked(nStageIndex - 1);
            if (curMissionConfig != null)
            {
                //显示前一个关卡还没有打的消息
                //显示星星解锁信息
                mLockTip.SetActive(true);

                ISListenerFingerMove(false);

                mBtnUnlock.SetActive(false);

                if (isLastUnlocked)
                {
                    // Example: iUnlockStars of 0 falls to the else branch, so a stage needing no
                    // stars gets no paid unlock button here.
                    if (curMissionConfig.iUnlockStars > 0)
                    {
                        mULLockTip1.text = string.Empty;
                        mULLockTip2.text = string.Format(StringManager.Instance().GetStringData(6), curMissionConfig.iUnlockStars);
                        mBtnUnlock.SetActive(true);

                        MissionOnekeyUnlock_EX unlockInfo = MissionManager.Instance().GetMissionOnekeyUnlock(nStageIndex);
                        if (unlockInfo != null)
                        {
                            TemplateData itemInfo = ItemMgr.Instance().GetItemTemplateData(unlockInfo.iUnlockItemID.Value);
                            if (itemInfo != null)
                            {
                                ///icon
                                mUSUnlockIcon.spriteName = itemInfo.m_strImgID;
                                ///文字
                                mULUnlockText.text = unlockInfo.iUnlockItemNM.Value.ToString();
                            }
                        }
                    }
                    else
                    {
                        mULLockTip1.text = StringManager.Instance().GetStringData(7);
                        mULLockTip2.text = string.Empty;
                    }
                }
                else
                {
                    mULLockTip1.text = StringManager.Instance().GetStringData(7);
                    mULLockTip2.text = string.Empty;
                }
            } 
           

        }

    }


    /// <summary>
    /// Shows the detail panel 0.3 s after ShowStageDetailMessage has filled its labels.
    /// </summary>
    private IEnumerator StageActive()
    {
        yield return new WaitForSeconds(0.3f);
        mStageDetail.SetActive(true);
        
    }
    /// <summary>
    /// 显示关卡信息
    /// </summary>
    /// <param name="stageIndex"></param>
    private void ShowStageDetailMessage(int nStageIndex)
    {

        // Sets Master.CurMissionID and refreshes the master's position before the null checks. If
        // the record or config is missing, the hall is still updated but the panel stays hidden.
        ISListenerFingerMove(false);
        // 章节战役，战况，头像， 任务
        Master.Instance().CurMissionID = nStageIndex;
        UpdateBtnCharShow(false, false);
        if (mHallScene != null)
        {
            mHallScene.UpdateMasterBorn();
        }

        MissionRecords.Record missionRecord = Master.Instance().GetMissionRecords().GetMissionRecord(nStageIndex);
        MissionConfig curConfig = MissionManager.Instance().GetMissionConfig(nStageIndex);
        if (missionRecord == null || curConfig == null)
        {
            return;
        }

        StartCoroutine(StageActive());

        // The displayed number is one-based: index 4 shows "5".
        mULStageNum.text = (nStageIndex + 1).ToString();
        mULStageName.text = curConfig.strMissionName;

       
        // Star i lights when i < iStars: with 2 stars, Star1 and Star2 light and Star3 stays dark,
        // and 0 stars leaves all dark. Each star's Label shows the target value of its task: first
        // for index 0, second for index 1, third for any later index. Stars whose Star or Label
        // child is missing are skipped.
        for (int i = 0; i < mStarList.Count; i++)
        {
           
            GameObject active = null;
            UILabel star = null;
            Utility.InitGameObject("Star", mStarList[i].transform, ref active);
            Utility.InitComponent<UILabel>("Label", mStarList[i].transform, ref star);

            if (active == null || star == null)
            {
                continue;
            }

            if (missionRecord.iStars == 0)
            {
                active.SetActive(false);
            }
            else if (i <= missionRecord.iStars - 1)
            {
                active.SetActive(true);
            }
            else
            {
                active.SetActive(false);
            }

            TaskConfig taskConfig = null;
            if (i == 0)
            {
                taskConfig = TaskManager.Instance().GetTaskConfig(curConfig.iFirstTaskID);
            }
            else if (i == 1)
            {
                taskConfig = TaskManager.Instance().GetTaskConfig(curConfig.iSecondTaskID);
            }
            else
            {
                taskConfig = TaskManager.Instance().GetTaskConfig(curConfig.iThirdTaskID);
            }
            
            if (taskConfig != null)
            {
                star.text = taskConfig.iTaskValue.ToString();
            }
        }


        TaskConfig taskConfig1 = TaskManager.Instance().GetTaskConfig(curConfig.iFirstTaskID);
        if (taskConfig1 != null)
        {
            mIcon.spriteName = taskConfig1.sTaskIcon;
        }

        // The description names the next unearned task: 0 stars uses the first, 1 the second, 2
        // the third. With 3 or more stars, cur stays null and string 27 is shown as is.
        string curDesString = StringManager.Instance().GetStringData(27);
        TaskConfig cur = null;
        if (missionRecord.iStars == 0)
        {
            cur = TaskManager.Instance().GetTaskConfig(curConfig.iFirstTaskID);
        }
        else if (missionRecord.iStars == 1)
        {
            cur = TaskManager.Instance().GetTaskConfig(curConfig.iSecondTaskID);
        }
        else if (missionRecord.iStars == 2)
        {
            cur = TaskManager.Instance().GetTaskConfig(curConfig.iThirdTaskID);
        }

        if (cur != null)
        {
            // sTaskDescribe is used as a format string, with iTaskValue filling its first
            // placeholder.
            curDesString = string.Format(cur.sTaskDescribe, cur.iTaskValue);
        }

        mULStageDesc.text = curDesString;
    }

    /// <summary>
    /// Forwards to the hall's flag and does nothing while mHallScene is null, as on the first
    /// OnEnable, which runs before Start has found the hall.
    /// </summary>
    public void ISListenerFingerMove(bool bListener)
    {
        if (null != mHallScene)
        {
            mHallScene.ISListenerFingerMove = bListener;
        }
    }

    /// <summary>
    /// Returns without change if either button was not found.
    /// </summary>
    public void UpdateBtnCharShow(bool bShowUpBtn, bool bShowDwBtn)
    {
        if (null == mBtnUpChar || null == mBtnDownChar) return;

        mBtnUpChar.SetActive(bShowUpBtn);
        mBtnDownChar.SetActive(bShowDwBtn);
    }

    // 获得星星，然后开启解锁状态
    public IEnumerator StarOpenLock(GameObject lockObject)
    {
        // Needs a HallStageChestAnimator on lockObject, otherwise it returns at once. Without
        // mCamera it plays the chest animation directly. Otherwise it launches the stars, flashes
        // the chest for 1 s, then plays its animator. UnlockMissionID is reset to 0 only when that
        // full sequence completes; every early exit leaves it unchanged.
        Debug.Log(string.Format("=====Show Unlock Ani 2"));
        HallStageChestAnimator chestModel = lockObject.GetComponent<HallStageChestAnimator>();
        if (chestModel == null)
        {
            Debug.LogError("get HallStageChestAnimator component is fail");
            yield break;
        }


        if (mCamera == null)
        {
            Debug.LogError("mCamera is null so can not play star fight lock");
            chestModel.PlayAnimator();
            yield break;
        }
        else
        {
            // 开启动画
            int nCount = 0;
            // Ten stars spaced 0.1 s apart take about 1 s to launch before the chest starts
            // flashing.
            const int StarCount = 10;
            while (nCount < StarCount)
            {
                //在缺省的位置克隆一个新的星星
                GameObject starObj = Instantiate(mStarObj) as GameObject;
                if (starObj == null)
                {
                    Debug.LogError("clone object is fail");
                    Debug.Log(string.Format("=====Show Unlock Ani 2-1"));
                    yield break;
                }

                starObj.transform.parent = mStarObj.transform.parent;
                starObj.transform.position = mStarObj.transform.position;
                starObj.transform.localScale = new Vector3(1.4f, 1.4f,1);

                CommonMove moveScript = starObj.AddComponent("CommonMove") as CommonMove;
                if (moveScript == null)
                {
                    Debug.LogError("add CommonMove is fail");
                    Debug.Log(string.Format("=====Show Unlock Ani 2-2"));
                    yield break;
                }

                // The lock's world position is projected to the screen with Camera.main, then
                // turned back into world space with the UI camera. This sends the star, which sits
                // under the UI hierarchy, to where the lock appears on screen. The z component is
                // cleared so the main camera's depth does not carry over.
                Vector3 pos = Camera.main.WorldToScreenPoint(lockObject.transform.position);
                pos.z = 0.0f;
                Vector3 targetPosition = mCamera.ScreenToWorldPoint(pos);
                // The converted target and 1.0f are passed to CommonMove.Init on the clone.
                moveScript.Init(targetPosition, 1.0f);
                yield return new WaitForSeconds(0.1f);
                nCount++;
            }

            Debug.Log(string.Format("=====Show Unlock Ani 3"));
            // 播放
            chestModel.StartFlash();
            yield return new WaitForSeconds(1.0f);
            chestModel.StopFlash();
            chestModel.PlayAnimator();
        }

        Master.Instance().GetPerpetualQuality().UnlockMissionID = 0;
        Debug.Log(string.Format("=====Show Unlock Ani 4"));
    }


    /// <summary>
    /// If any reference in the check below is missing, Start logs an error and returns. No click
    /// handlers, markers or locks are then set up, and the templates stay in their scene state.
    /// </summary>
    void Start()
    {
        GameObject hallMap = GameObject.Find("HallMap");
        if (hallMap != null)
        {
            mMap01 = hallMap.transform.FindChild("map01_F").gameObject;
        }
        // 按钮初始化
        Utility.InitGameObject("Camera/Panel/Anchor_Bottom/StartButton", transform, ref mBtnStart);
        Utility.InitGameObject("Camera/Panel/Anchor_Bottom/ItemButton", transform, ref mBtnItem);
        Utility.InitGameObject("Camera/Panel/Anchor_Bottom/BackButton", transform, ref mBtnReturn);

        Utility.InitGameObject("Camera/StageDetailPanel", transform, ref mStageDetail);
        Utility.InitGameObject("Camera/StageDetailPanel/GoButton", transform, ref mBtnGo);
        Utility.InitGameObject("Camera/StageDetailPanel/CloseButton", transform, ref mBtnClose);

        Utility.InitGameObject("Camera/StageDetailPanel/StarProgress/Star1", transform, ref mStar1);
        Utility.InitGameObject("Camera/StageDetailPanel/StarProgress/Star2", transform, ref mStar2);
        Utility.InitGameObject("Camera/StageDetailPanel/StarProgress/Star3", transform, ref mStar3);

        Utility.InitComponent<UILabel>("Camera/StageDetailPanel/StageNum", transform, ref mULStageNum);
        Utility.InitComponent<UILabel>("Camera/StageDetailPanel/StageName", transform, ref mULStageName); 
        Utility.InitComponent<UILabel>("Camera/StageDetailPanel/StageTargetText", transform, ref mULStageDesc);
        Utility.InitComponent<UIProgressBar>("Camera/StageDetailPanel/StarProgress", transform, ref mStarProgress);

        Utility.InitComponent<UISprite>("Camera/StageDetailPanel/StarProgress/Icon", transform, ref mIcon);

        Utility.InitGameObject("Camera/Panel/LockTip", transform, ref mLockTip);
        Utility.InitComponent<UILabel>("Camera/Panel/LockTip/Text1", transform, ref mULLockTip1);
        Utility.InitComponent<UILabel>("Camera/Panel/LockTip/Text2", transform, ref mULLockTip2);
        Utility.InitComponent<UILabel>("Camera/Panel/Allstar/Label", transform, ref mULAllStar);

        Utility.InitGameObject("Camera/Panel/UpCharButton", transform, ref mBtnUpChar);
        Utility.InitGameObject("Camera/Panel/DownCharButton", transform, ref mBtnDownChar);

        Utility.InitGameObject("Camera/Panel/LockTip/UnlockButton", transform, ref mBtnUnlock);
        Utility.InitComponent<UISprite>("Camera/Panel/LockTip/UnlockButton/Sprite", transform, ref mUSUnlockIcon);
        Utility.InitComponent<UILabel>("Camera/Panel/LockTip/UnlockButton/Sprite/Label", transform, ref mULUnlockText);
        Utility.InitGameObject("Camera/Panel/ClickLockTip", transform, ref mClickLockTip);
        Utility.InitGameObject("Camera/Panel/ClickLockTip/UnlockButton", transform, ref mBtnUnlockButton);
        Utility.InitComponent<UILabel>("Camera/Panel/ClickLockTip/Text1", transform, ref mULClickLockTip1);
        Utility.InitComponent<UILabel>("Camera/Panel/ClickLockTip/Text2", transform, ref mULClickLockTip2);

        Utility.InitComponent<UISprite>("Camera/Panel/ClickLockTip/UnlockButton/Icon", transform, ref mUSUnlockIcon1);
        Utility.InitComponent<UILabel>("Camera/Panel/ClickLockTip/UnlockButton/Icon/Label", transform, ref mULUnlockText1);
     
       
        Utility.InitGameObject("Camera/Panel/Allstar/Flystar", transform, ref mStarObj);

        Utility.InitComponent<Camera>("Camera", transform, ref mCamera);

        Utility.InitGameObject("Camera/Panel/Anchor_Bottom/StartButton/Hand", transform, ref mHandTips);

        if (null == mMap01 || null == mStage || null == mBtnStart || null == mBtnItem || null == mBtnReturn
             || null == mLockTip || null == mULLockTip1 || null == mStageDetail
            || null == mBtnGo || null == mBtnClose
            || null == mStar1 || null == mStar2 || null == mStar3
            || null == mULStageNum || null == mULStageName || null == mULStageDesc
            || null == mStarProgress || null == mStarProgress || null == mULLockTip2
            || null == mULAllStar || null == mBtnUpChar || null == mBtnDownChar
            || null == mBtnUnlock || null == mUSUnlockIcon || null == mULUnlockText
            || null == mClickLockTip || null == mBtnUnlockButton || null == mULClickLockTip1 
            || null == mULClickLockTip2 || mLock == null || mUSUnlockIcon1 == null || mULUnlockText1 == null
            || mStarObj == null || mCamera == null || mHandTips == null)
        {
            Debug.LogError(string.Format("-----StageSelectUI Init data fail,obj is null"));
            return;
        }

        // Moves the UI root to (0, 10, -1); LoadBuyUI places the buy window at the same height.
        transform.position = new Vector3(0, 10, -1);

        mStarList.Add(mStar1);
        mStarList.Add(mStar2);
        mStarList.Add(mStar3);

        mHandTips.SetActive(false);
        mStage.SetActive(false);

        mStageDetail.SetActive(false);
        mLockTip.SetActive(false);

        mBtnUpChar.SetActive(false);
        mBtnDownChar.SetActive(false);

        mClickLockTip.SetActive(false);
        mLock.SetActive(false);

        UIEventListener.Get(mBtnStart).onClick += OnBtnStart;
        UIEventListener.Get(mBtnItem).onClick += OnBtnItem;
        UIEventListener.Get(mBtnReturn).onClick += OnBtnReturn;

        UIEventListener.Get(mBtnGo).onClick += OnBtnGo;
        UIEventListener.Get(mBtnClose).onClick += OnBtnClose;

        UIEventListener.Get(mLockTip).onClick += OnLockTip;


        UIEventListener.Get(mBtnUpChar).onClick += OnBtnUpChar;
        UIEventListener.Get(mBtnDownChar).onClick += OnBtnDownChar;
        UIEventListener.Get(mBtnUnlock).onClick += OnBtnUnlock;

        UIEventListener.Get(mClickLockTip).onClick += OnClickLockTip;
        UIEventListener.Get(mBtnUnlockButton).onClick += OnBtnUnlockButton;


        // 拆场景
        GameObject objHall = GameObject.Find("Hall");
        if (null != objHall)
        {
            mHallScene = objHall.GetComponent<Hall>();
            // Set directly here because the earlier OnEnable ran while mHallScene was still null,
            // so its call had no effect.
            mHallScene.ISListenerFingerMove = true;
            mDrageView = mHallScene.GetDragView();
            List<Transform> BeList = mHallScene.GetBoneList();
            mBoneList.AddRange(BeList);
        }

        // 拆数据表
        List<MissionConfig> listMission = MissionManager.Instance().GetMissionConfigs();
        // Creates as many markers as the shorter of the bone list and the mission list; for
        // example, 30 bones and 25 missions give 25. Each clone shares the template's parent, is
        // anchored to bone i, stays visible off screen and gets stage index i. Bone i also gets a
        // StageItemShow for the same index.
        for (int i = 0; i < mBoneList.Count && i < listMission.Count; ++i)
        {
            GameObject obj1 = Instantiate(mStage) as GameObject;
            if (null == obj1) continue;
            obj1.transform.parent = mStage.transform.parent;
            obj1.transform.localPosition = Vector3.zero;
            obj1.transform.localScale = new Vector3(1f, 1f, 1f);
            obj1.SetActive(true);

            UIWidget widget = obj1.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.SetAnchor(mBoneList[i]);
                widget.hideIfOffScreen = false;
            }
            StageItem pItem = obj1.GetComponent<StageItem>();
            if (null != pItem)
            {
                pItem.InitData(this, i);
            }
            StageItemShow show = mBoneList[i].gameObject.AddComponent<StageItemShow>();
            if (show != null) show.InitData(i);
        }

        if (mDrageView != null)
        {
            List<GameObject> listChest = mDrageView.mChests;
            List<int> MissionList = MissionManager.Instance().GetLargeMissions();
            // Pairs the chest list with the large-mission ids by index, up to the shorter list.
            // Unlike stage markers, these locks hide when off screen, and each receives the
            // mission id rather than the loop index.
            for (int count = 0; count < listChest.Count && count < MissionList.Count; ++count)
            {
                GameObject obj = Instantiate(mLock) as GameObject;
                if (null == obj) continue;
                obj.transform.parent = mLock.transform.parent;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = new Vector3(1f, 1f, 1f);
                obj.SetActive(true);

                UIWidget widget = obj.GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.SetAnchor(listChest[count].transform);
                    widget.hideIfOffScreen = true;
                }
                StageLockClick pLock = obj.GetComponent<StageLockClick>();
                if (null != pLock)
                {
                    pLock.InitData(this, MissionList[count]);
                }
            }
        }
        else
        {
            Debug.LogError(string.Format("-----", 1));
        }

        // 显示星星
        mULAllStar.text = string.Format("{0}/{1}", Master.Instance().GetMissionRecords().GetTotalStars(), Master.Instance().GetMissionRecords().GetAllStageStars());


        // The hand pointer only appears while the guide step has not gone past 0.
        if (Master.Instance().GuideStep <= 0)
        {
            mHandTips.SetActive(true);
        }
    }

    /// <summary>
    /// Returning to the screen clears any debounce left by a coroutine that stopped when the object
    /// was disabled, re-enables hall finger listening once the hall is known, and reports the page
    /// entry.
    /// </summary>
    void OnEnable()
    {
        bCanClick = true;
        ISListenerFingerMove(true);
        m_StatisticManager = StatisticManager.Instance();
        if(m_StatisticManager != null)
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.StageSelect);
    }

    /// <summary>
    /// Runs on every deactivation, including JoinGame's, turning hall finger listening off and
    /// pairing the entry report with an exit report.
    /// </summary>
    void OnDisable()
    {
        ISListenerFingerMove(false);
         if(m_StatisticManager != null)
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.StageSelect);
    }
}
