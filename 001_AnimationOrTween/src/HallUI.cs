/*
 * Drives the hall screen's UI. Awake calls InitUIObj, which looks up each widget by a fixed child
 * path, hides most of them, wires the click handlers, lays out one page dot per role and applies
 * the waiting layout. Init takes the Hall scene and subscribes to its role-change and swipe
 * events, to pet-collected events and to unlock-refresh events; OnDestroy removes those
 * subscriptions. The start button moves the screen from HALLWAIT to HALLSHOW, which plays the
 * position tweens forward and fills in the selected role; the return button plays them back.
 * ShowRoleMessage caches the locked role's prices, which BuyChar then spends or routes to payment.
 * A static flag gates swipe handling and is cleared while overlay panels are open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HallUI : MonoBehaviour
{
    /// <summary>
    /// HALLWAIT is the starting logo view that Awake applies. HALLSHOW is the role-browsing view,
    /// entered from the start button and left through the return button.
    /// </summary>
    private enum HallState
    {
        HALLWAIT = 0,    ///hall wait
        HALLSHOW = 1,    ///hall show
    }

    GameObject mBtnStart;            // 开始按钮
    GameObject mBtnReturn;           // 返回登录按钮
    GameObject mBtnPet2;             // 宠物按钮备用

    GameObject mBtnItem;             // 道具按钮
    GameObject mBtnLeft;             // 向左侧
    GameObject mBtnRight;            // 向右侧
    GameObject mBtnWeekBattle;
    GameObject mRmbObj;
    UILabel mULRmb;                  // 模拟点券
    GameObject mBtnRmb;              // 增加点券
    GameObject mGoldObj;
    UILabel mULGold;                 // 游戏币
    GameObject mBtnGold;             // 增加游戏币
    GameObject mInfoObj;
    UILabel mULLevel;                // 角色等级
    GameObject mHeart1;              // 血图1
    GameObject mHeart2;              // 血图2
    GameObject mHeart3;              // 血图3
    GameObject mHeart4;              // 血图4
    GameObject mHeart5;              // 血图5
    GameObject mRoleDescObj;
    UISprite mUSRoleDesc;            // 角色描述
    UISprite mUSRoleName;            // 角色名称
    GameObject mBtnUpgrade;          // 升级角色
    UIButton mUBUpgrade;             
    UISprite mUSUpgrade;
    GameObject mUpgradeNmObj;
    UILabel mULUpgradeNum;           // 升级角色剩余数量
    GameObject mBtnBuyChar;
    GameObject mObjPrice1;          
    UISprite mUSPrice1;              // 购买角色价格1图片
    UILabel mULPrice1Hvimg;          // 购买角色价格1数字
    UILabel mULPrice1Noimg;          // 现金购买角色
    GameObject mObjPrice2;
    UISprite mUSPrice2;              // 购买角色价格2图片
    UILabel mULPrice2Hvimg;          // 购买角色价格2数字
    UILabel mULPrice2Noimg;          // 购买角色价格2数字
    GameObject mBtnFullLv;           // 满级
    GameObject mRoleUnLock;
    GameObject mBtnUnlock;
    GameObject mBtnHide;
    GameObject mBtnQuestButton;
    GameObject mBtnQuestButtonImage;
    UILabel mulQuestNumber;
    GameObject mBtnVehicle;
    UILabel mMountUpNum;
    /// <summary>
    /// Index 0 is the dot already in the prefab and the rest are clones made in InitUIObj. ShowDot
    /// matches these indices against Master.GetRoleCurIndex.
    /// </summary>
    List<UISprite> mDotList = new List<UISprite>();      //角色奔放圆点 
    GameObject mDotAnchorObj;
    UISprite mDotSprite;
    /// <summary>
    /// Filled in the order Heart1 to Heart5, so UpdateRoleLife can index hearts 0 to 4 directly.
    /// </summary>
    List<GameObject> mHeartList = new List<GameObject>();
    GameObject mQQGroup;
    GameObject mQAGetFrom;
    TweenPosition mTPLogo;
    TweenHeight mTHLogo;
    TweenPosition mTPInfo;
    TweenPosition mTPPetBtn;
    TweenPosition mTPWeekBtn;
    TweenPosition mTPVehicleBtn;
    TweenPosition mTPRmbBtn;
    TweenPosition mTPGoldBtn;
    TweenPosition mTPGCharDetail;
    TweenPosition mTPLeft;
    TweenPosition mTPRight;
    TweenPosition mTPQuest;
    TweenPosition mTPBottom;
    GameObject mLogo;
    GameObject mHandTips;

    /// <summary>
    /// Rebuilt by LockRoleShow for the role on screen and read by BuyChar, so BuyChar sees the
    /// prices of the last role that ShowRoleMessage handled. BuyChar only reads entries 0 and 1.
    /// </summary>
    private List<SalePrice> mRolePriceList = new List<SalePrice>();
    private Master m_Master;
    /// <summary>
    /// Starts at -1, a life value Update is not expected to report, so the first UpdateRoleLife
    /// call always redraws the hearts.
    /// </summary>
    private int nRoleLife = -1;
    private HallUI.HallState mHallState = HallUI.HallState.HALLWAIT;
    private Hall mHallScene;
    private PetManager m_petManager;
    private PayMgr mPayMgr;
    /// <summary>
    /// Set just before OpenPayUI, which reads it to pick the SMS type. ShortLendPayResultEvent also
    /// reads it, so the role unlocked after payment is the one chosen when the purchase started,
    /// even if the selection has moved since.
    /// </summary>
    private int mSmsUnlockRoleID;                   //使用短信解锁的角色的ID
    private PlatformIOManager mPlatformIOMgr;
    private StatisticManager m_StatisticManager;     //统计接口；
    /// <summary>
    /// Static, so every HallUI instance shares it. OnEnable and the panel-closing handlers set it
    /// true. OnDisable and each overlay opener set it false, and while it is false
    /// OnFingerSwipeEvent ignores all swipes.
    /// </summary>
    private static bool bISListenerFingerSwipe = false;

    /// <summary>
    /// OnBtnStart's HALLSHOW branch and CanJoinGame call mHallScene without a null check, so Init
    /// must run before the player can reach those paths. The other handlers check for null first.
    /// </summary>
    public void Init(Hall hallscene)
    {
        mHallScene = hallscene;
        mHallScene.OnSelecteRoleChangeEvent += this.OnSelecteRoleChangeEvent;
        mHallScene.OnFingerSwipeEvent += OnFingerSwipeEvent;

        m_petManager = PetManager.Instance();
        if (null != m_petManager)
        {
            m_petManager.OnPetCollected += HandleOnPetCollected;
        }

        mPlatformIOMgr = PlatformIOManager.Instance();
        if (null != mPlatformIOMgr)
        {
            mPlatformIOMgr.OnUnlockFlushEvent += new UnLockFlushUIEventHandle(OnUnlockFlushEvent);
        }
    }

    public static void ISListenerFingerSwipe(bool bListener)
    {
        bISListenerFingerSwipe = bListener;
    }

    /// <summary>
    /// Returns false if any widget or tween is missing. Awake then stops before setting m_Master
    /// and mPayMgr, so Update does nothing after that.
    /// </summary>
    private bool InitUIObj()
    {
        #region InitGameObject
        {
            // Each path is relative to this object's transform and must match the prefab hierarchy
            // exactly. Renaming or moving a child makes its lookup come back null, and the check
            // below then fails the whole init.
            Utility.InitGameObject("Camera/Panel/Anchor_Bottom/Sprite/StartButton", transform, ref mBtnStart);
            Utility.InitGameObject("Camera/Panel/Anchor_Bottom/Sprite/BackButton", transform, ref mBtnReturn);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/PetButton", transform, ref mBtnPet2);
            Utility.InitGameObject("Camera/Panel/Anchor_Bottom/Sprite/ItemButton", transform, ref mBtnItem);
            Utility.InitGameObject("Camera/Panel/Anchor_Left/LeftButton", transform, ref mBtnLeft);
            Utility.InitGameObject("Camera/Panel/Anchor_Right/RightButton", transform, ref mBtnRight);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/WeekBattleBtn", transform, ref mBtnWeekBattle);
            Utility.InitGameObject("Camera/Panel/Anchor_TopRight/RMB", transform, ref mRmbObj);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopRight/RMB/Text", transform, ref mULRmb);
            Utility.InitGameObject("Camera/Panel/Anchor_TopRight/RMB/AddButton", transform, ref mBtnRmb);
            Utility.InitGameObject("Camera/Panel/Anchor_TopRight/Gold", transform, ref mGoldObj);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopRight/Gold/Text", transform, ref mULGold);
            Utility.InitGameObject("Camera/Panel/Anchor_TopRight/Gold/AddButton", transform, ref mBtnGold);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Info", transform, ref mInfoObj);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopLeft/Info/Level", transform, ref mULLevel);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Info/Heart/Heart1", transform, ref mHeart1);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Info/Heart/Heart2", transform, ref mHeart2);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Info/Heart/Heart3", transform, ref mHeart3);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Info/Heart/Heart4", transform, ref mHeart4);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/Info/Heart/Heart5", transform, ref mHeart5);
            Utility.InitGameObject("Camera/Panel/Anchor_Top/Logo", transform, ref mLogo);
            Utility.InitGameObject("Camera/Panel/Anchor_TopRight/CharDetail", transform, ref mRoleDescObj);
            Utility.InitComponent<UISprite>("Camera/Panel/Anchor_TopRight/CharDetail/Text", transform, ref mUSRoleDesc);
            Utility.InitComponent<UISprite>("Camera/Panel/Anchor_TopRight/CharDetail/name", transform, ref mUSRoleName);
            Utility.InitGameObject("Camera/Panel/Anchor_Center/DotAnchor", transform, ref mDotAnchorObj);
            Utility.InitComponent<UISprite>("Camera/Panel/Anchor_Center/DotAnchor/Dot", transform, ref mDotSprite);
            Utility.InitGameObject("Camera/Panel/Anchor_Center/BtnUpgradeChar", transform, ref mBtnUpgrade);
            Utility.InitComponent<UIButton>("Camera/Panel/Anchor_Center/BtnUpgradeChar", transform, ref mUBUpgrade);
            Utility.InitComponent<UISprite>("Camera/Panel/Anchor_Center/BtnUpgradeChar", transform, ref mUSUpgrade);
            Utility.InitGameObject("Camera/Panel/Anchor_Center/BtnUpgradeChar/Sprite", transform, ref mUpgradeNmObj);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/BtnUpgradeChar/Sprite/Label", transform, ref mULUpgradeNum);
            Utility.InitGameObject("Camera/Panel/Anchor_Center/BtnBuyChar", transform, ref mBtnBuyChar);
            Utility.InitGameObject("Camera/Panel/Anchor_Center/AlreadyFullLevel", transform, ref mBtnFullLv);
            Utility.InitGameObject("Camera/UnlockPanel", transform, ref mRoleUnLock);
            Utility.InitGameObject("Camera/UnlockPanel/Sprite/UnlockButton", transform, ref mBtnUnlock);
            Utility.InitGameObject("Camera/UnlockPanel/Sprite/CloseButton", transform, ref mBtnHide);
            Utility.InitGameObject("Camera/Panel/Anchor_Center/BtnBuyChar/Price1", transform, ref mObjPrice1);
            Utility.InitComponent<UISprite>("Camera/Panel/Anchor_Center/BtnBuyChar/Price1/LabelWithIcon/Icon", transform, ref mUSPrice1);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/BtnBuyChar/Price1/LabelWithIcon", transform, ref mULPrice1Hvimg);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/BtnBuyChar/Price1/Label", transform, ref mULPrice1Noimg);
            Utility.InitGameObject("Camera/Panel/Anchor_Center/BtnBuyChar/Price2", transform, ref mObjPrice2);
            Utility.InitComponent<UISprite>("Camera/Panel/Anchor_Center/BtnBuyChar/Price2/LabelWithIcon/Icon", transform, ref mUSPrice2);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/BtnBuyChar/Price2/LabelWithIcon", transform, ref mULPrice2Hvimg);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/BtnBuyChar/Price2/Label", transform, ref mULPrice2Noimg);
            Utility.InitGameObject("Camera/Panel/Anchor_Bottom/QuestButton", transform, ref mBtnQuestButton);
            Utility.InitGameObject("Camera/Panel/Anchor_Bottom/QuestButton/Sprite", transform, ref mBtnQuestButtonImage);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Bottom/QuestButton/Sprite/Label", transform, ref mulQuestNumber);
            Utility.InitGameObject("Camera/Panel/Anchor_TopLeft/VehicleButton", transform, ref mBtnVehicle);
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_TopLeft/VehicleButton/Sprite/Label", transform, ref mMountUpNum);
            Utility.InitGameObject("Camera/Panel/Anchor_Bottom/Sprite/QQGroup", transform, ref mQQGroup);
            Utility.InitGameObject("Camera/Panel/Anchor_Bottom/Sprite/StartButton/Hand", transform, ref mHandTips);

            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_Top/Logo", transform, ref mTPLogo);
            Utility.InitComponent<TweenHeight>("Camera/Panel/Anchor_Top/Logo", transform, ref mTHLogo);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_TopLeft/Info", transform, ref mTPInfo);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_TopLeft/PetButton", transform, ref mTPPetBtn);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_TopLeft/WeekBattleBtn", transform, ref mTPWeekBtn);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_TopLeft/VehicleButton", transform, ref mTPVehicleBtn);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_TopRight/RMB", transform, ref mTPRmbBtn);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_TopRight/Gold", transform, ref mTPGoldBtn);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_TopRight/CharDetail", transform, ref mTPGCharDetail);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_Left/LeftButton", transform, ref mTPLeft);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_Right/RightButton", transform, ref mTPRight);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_Bottom/QuestButton", transform, ref mTPQuest);
            Utility.InitComponent<TweenPosition>("Camera/Panel/Anchor_Bottom/Sprite", transform, ref mTPBottom);
        }
        #endregion

        #region Check
        {
            // A single null aborts the method before the heart list, visibility, click handlers or
            // dots are set up, so nothing below runs on a partly resolved prefab.
            if (null == mBtnStart || null == mBtnReturn || null == mBtnItem || null == mBtnLeft
                || null == mBtnRight || null == mRmbObj || null == mULRmb || null == mBtnRmb
                || null == mGoldObj || null == mULGold || null == mBtnGold
                || null == mInfoObj || null == mULLevel
                || null == mHeart1 || null == mHeart2 || null == mHeart3 || null == mHeart4 || null == mHeart5
                || null == mLogo || null == mBtnPet2 || null == mRoleDescObj || null == mUSRoleDesc || null == mBtnUpgrade || null == mUpgradeNmObj || null == mULUpgradeNum
                || null == mDotAnchorObj || null == mDotSprite || null == mUBUpgrade || null == mUSUpgrade || null == mBtnBuyChar
                || null == mObjPrice1 || null == mBtnFullLv
                || null == mRoleUnLock || null == mBtnUnlock || null == mBtnHide
                || null == mObjPrice1 || null == mUSPrice1 || null == mULPrice1Hvimg || null == mULPrice1Noimg
                || null == mObjPrice2 || null == mUSPrice2 || null == mULPrice2Hvimg || null == mULPrice2Noimg
                || null == mBtnWeekBattle || null == mUSRoleName || mBtnQuestButton == null || mulQuestNumber == null || mBtnQuestButtonImage == null
                || null == mBtnVehicle
                || null == mTPLogo || null == mTHLogo || null == mTHLogo
                || null == mTPInfo || null == mTPPetBtn || null == mTPWeekBtn || null == mTPVehicleBtn || null == mTPRmbBtn
                || null == mTPGoldBtn || null == mTPGCharDetail || null == mTPLeft || null == mTPRight
                || null == mTPQuest || null == mTPBottom || null == mMountUpNum
                || null == mQQGroup || null == mHandTips
                )
            {
                UnityEngine.Debug.LogError(string.Format("-----HallUI InitUIObj fail,obj is null"));
                return false;
            }
        }
        #endregion

        mHeartList.Add(mHeart1);
        mHeartList.Add(mHeart2);
        mHeartList.Add(mHeart3);
        mHeartList.Add(mHeart4);
        mHeartList.Add(mHeart5);

        // Initial visibility puts only the start button and the QQ group on screen. ShowHallUI
        // below then plays the waiting-state tweens.
        mBtnStart.SetActive(true);
        mBtnReturn.SetActive(false);
        mHandTips.SetActive(false);
        mBtnItem.SetActive(false);
        mBtnLeft.SetActive(false);
        mBtnRight.SetActive(false);
        mBtnWeekBattle.SetActive(false);
        mRmbObj.SetActive(false);
        mGoldObj.SetActive(false);
        mInfoObj.SetActive(false);
        mBtnPet2.SetActive(false);
        mRoleDescObj.SetActive(false);
        mBtnBuyChar.SetActive(false);
        mBtnUpgrade.SetActive(false);
        mDotAnchorObj.SetActive(false);
        mBtnFullLv.SetActive(false);
        mRoleUnLock.SetActive(false);
        mBtnQuestButton.SetActive(false);
        mBtnVehicle.SetActive(false);
        mQQGroup.SetActive(true);

        // InitUIObj is only called from Awake, so each handler is added exactly once per instance.
        UIEventListener.Get(mBtnStart).onClick += this.OnBtnStart;
        UIEventListener.Get(mBtnReturn).onClick += this.OnBtnReturn;
        UIEventListener.Get(mBtnRmb).onClick += this.OnBtnRmb;
        UIEventListener.Get(mBtnGold).onClick += this.OnBtnGold;
        UIEventListener.Get(mBtnLeft).onClick += this.OnBtnLeft;
        UIEventListener.Get(mBtnRight).onClick += this.OnBtnRight;
        UIEventListener.Get(mBtnItem).onClick += this.OnBtnItem;
        UIEventListener.Get(mBtnPet2).onClick += this.OnBtnPet2;
        UIEventListener.Get(mBtnBuyChar).onClick += this.OnBtnBuyChar;
        UIEventListener.Get(mBtnUpgrade).onClick += this.OnBtnUpgradeChar;
        UIEventListener.Get(mBtnFullLv).onClick += this.OnBtnFullLv;
        UIEventListener.Get(mBtnUnlock).onClick += this.OnBtnUnlock;
        UIEventListener.Get(mBtnHide).onClick += this.OnBtnHide;
        UIEventListener.Get(mBtnQuestButton).onClick += this.OnBtnOnBtnQuest;
        UIEventListener.Get(mBtnVehicle).onClick += this.OnMountBtnClick;
        mDotList.Add(mDotSprite);
        // One dot is needed per role. The prefab dot covers the first role and roleCount - 1
        // clones cover the rest. For example, 4 roles give 3 clones and a list of 4 dots.
        int roleCount = Master.Instance().GetRoleCount();
        if (roleCount > 1)
        {
            // With 0 or 1 roles this block is skipped, and the list holds only the prefab dot.
            GameObject[] Dot = new GameObject[roleCount - 1];
            for (int i = 0; i < Dot.Length; ++i)
            {
                Dot[i] = UnityEngine.Object.Instantiate(mDotSprite.gameObject) as GameObject;
                if (null != Dot[i])
                {
                    // Each clone is parented under the dot anchor with its local position and
                    // scale reset, so the layout loop below has a known starting point.
                    Dot[i].transform.parent = mDotAnchorObj.transform;
                    Dot[i].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    Dot[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                    mDotList.Add(Dot[i].GetComponent<UISprite>());
                }
            }
        }
        //角色奔放圆点        
        int nCount = mDotList.Count;
        // Dots are spaced 24 units apart around index nMidVal = count / 2. With 5 dots, nMidVal is
        // 2, giving -48, -24, the middle, +24 and +48. With 4 dots, nMidVal is also 2, giving -48,
        // -24, the middle and +24, so even counts lean left. The middle dot is neither moved nor
        // renamed.
        int nMidVal = nCount / 2;
        for (int i = 0; i < mDotList.Count; ++i)
        {
            if (i < nMidVal)
            {
                int temporary = (((nMidVal - i) * 24)) * -1;
                mDotList[i].transform.localPosition = new Vector3((float)temporary, 0.0f, 0.0f);
                mDotList[i].transform.name = string.Format("Dot{0}", i);
            }
            else if (i > nMidVal)
            {
                int temporary = (i - nMidVal) * 24;
                mDotList[i].transform.localPosition = new Vector3((float)temporary, 0.0f, 0.0f);
                mDotList[i].transform.name = string.Format("Dot{0}", i);
            }
        }

        // mHallState is still HALLWAIT here, set by Awake just before this call.
        ShowHallUI(mHallState);

        // The hand tip shows only while GuideStep is at most 0. Otherwise it stays hidden, as set
        // above.
        if (Master.Instance().GuideStep <= 0)
        {
            mHandTips.SetActive(true);
        }
        return true;
    }

    /// <summary>
    /// HALLWAIT hides only the start-area buttons with SetActive. It moves the info, menu,
    /// currency, detail, arrow and quest widgets out by reversing their position tweens. HALLSHOW
    /// activates those widgets and plays the same tweens forward, so the two branches are mirror
    /// images.
    /// </summary>
    private void ShowHallUI(HallUI.HallState showType)
    {
        switch (showType)
        {
            case HallUI.HallState.HALLWAIT:
                {
                    mBtnStart.SetActive(true);
                    mBtnReturn.SetActive(false);
                    mBtnBuyChar.SetActive(false);
                    mBtnUpgrade.SetActive(false);
                    mDotAnchorObj.SetActive(false);
                    mBtnItem.SetActive(false);
                    mBtnFullLv.SetActive(false);

                    // The logo tweens run in the opposite direction to every other widget: forward
                    // in the waiting view and reversed in the browsing view.
                    mTPLogo.PlayForward();
                    mTHLogo.PlayForward();
                    mTPInfo.PlayReverse();
                    mTPPetBtn.PlayReverse();
                    mTPWeekBtn.PlayReverse();
                    mTPVehicleBtn.PlayReverse();
                    mTPRmbBtn.PlayReverse();
                    mTPGoldBtn.PlayReverse();
                    mTPGCharDetail.PlayReverse();
                    mTPLeft.PlayReverse();
                    mTPRight.PlayReverse();
                    mTPQuest.PlayReverse();
                }
                break;
            case HallUI.HallState.HALLSHOW:
                {
                    mBtnStart.SetActive(true);
                    mBtnReturn.SetActive(true);
                    mBtnLeft.SetActive(true);
                    mBtnRight.SetActive(true);
                    mDotAnchorObj.SetActive(true);
                    mBtnQuestButton.SetActive(true);
                    mBtnVehicle.SetActive(true);

                    mRoleDescObj.SetActive(true);
                    mRmbObj.SetActive(true);
                    mGoldObj.SetActive(true);
                    mInfoObj.SetActive(true);
                    mBtnPet2.SetActive(true);
                    mBtnItem.SetActive(true);
                    mBtnWeekBattle.SetActive(true);

                    mTPLogo.PlayReverse();
                    mTHLogo.PlayReverse();
                    mTPInfo.PlayForward();
                    mTPPetBtn.PlayForward();
                    mTPWeekBtn.PlayForward();
                    mTPVehicleBtn.PlayForward();
                    mTPRmbBtn.PlayForward();
                    mTPGoldBtn.PlayForward();
                    mTPGCharDetail.PlayForward();
                    mTPLeft.PlayForward();
                    mTPRight.PlayForward();
                    mTPQuest.PlayForward();

                    // ShowRoleMessage returns early unless mHallState is HALLSHOW, so the caller
                    // must change the state before calling ShowHallUI, as OnBtnStart does.
                    ShowRoleMessage();
                }
                break;
        }
    }

    /// <summary>
    /// Hall Event SelectRoleChange Delegate method
    /// </summary>
    private void OnSelecteRoleChangeEvent(int nRoleID)
    {
    }

    /// <summary>
    /// Hides the role detail at once and shows it again 1.2 seconds later. OnBtnReturn stops it by
    /// name, which in Unity only stops instances started with the same string overload of
    /// StartCoroutine.
    /// </summary>
    private IEnumerator DelayShowRoleMessage()
    {
        HideRoleMessage();
        yield return new WaitForSeconds(1.2f);
        ShowRoleMessage();
    }

    // 开始
    public void OnBtnStart(GameObject obj)
    {
        mQQGroup.SetActive(false);
        switch (mHallState)
        {
            case HallUI.HallState.HALLWAIT:
                mHallState = HallUI.HallState.HALLSHOW;
                ShowHallUI(mHallState);
                if (null != mHallScene)
                {
                    mHallScene.ShowCamera1();
                }
                QuestFlush();
                break;
            case HallUI.HallState.HALLSHOW:
                // When the hall says this role cannot enter, the press is ignored, with no panel
                // and no state change.
                if (!mHallScene.RoleCanEnjoyStageMap())
                {
                    return;
                }
                if (mHallScene.GetRoleIsUnLock())
                {
                    // Deactivating this object before JoinStageMap triggers OnDisable, which
                    // clears the swipe flag and reports that the hall page was left.
                    gameObject.SetActive(false);
                    mHallScene.JoinStageMap();
                }
                else //此角色还未解锁
                {
                    // Swipes stay blocked while the unlock panel is open, until OnBtnUnlock or
                    // OnBtnHide closes it.
                    mRoleUnLock.SetActive(true);
                    ISListenerFingerSwipe(false);
                }
                break;
        }
    }

    public void QuestFlush()
    {

        // The badge counts claimable quest rewards plus receivable achievements. For example, 2 +
        // 1 shows "3". The label text is written even when the count is 0; only the badge image is
        // hidden then.
        int value = Master.Instance().GetQuestProgress().GetQuestCanRewardCount() + AchievementsMgr.Instance().GetReceiveNum();
        mulQuestNumber.text = value.ToString();
        if (value == 0)
        {
            mBtnQuestButtonImage.SetActive(false);
        }
        else
        {
            mBtnQuestButtonImage.SetActive(true);
        }
    }
    /// <summary>
    /// Runs the same unlock check as OnBtnStart's second stage and opens the unlock panel on
    /// failure. It does not check RoleCanEnjoyStageMap and does not start the stage; it only
    /// reports the result.
    /// </summary>
    public bool CanJoinGame()
    {
        if (!mHallScene.GetRoleIsUnLock())
        {
            mRoleUnLock.SetActive(true);
            ISListenerFingerSwipe(false);
            return false;
        }
        else
        {
            return true;
        }
    }

    // 返回
    private void OnBtnReturn(GameObject obj)
    {
        // Changes state first so that ShowHallUI applies the waiting layout and any later
        // ShowRoleMessage call returns early.
        mHallState = HallUI.HallState.HALLWAIT;
        StopCoroutine("DelayShowRoleMessage");
        ShowHallUI(mHallState);

        if (null != mHallScene)
        {
            mHallScene.ShowCamera2();
        }
        mQQGroup.SetActive(true);
    }

    // 宠物Button Anchor_TopLeft/PetButton
    private void OnBtnPet2(GameObject obj)
    {
        OnBtnPet();
    }

    /// <summary>
    /// Ignored while the hall reports that another UI cannot open. The coroutine is stopped and
    /// restarted by name, so repeated clicks do not stack up parallel loads.
    /// </summary>
    private void OnBtnPet()
    {
        if (null != mHallScene && !mHallScene.CanJoinOtherUI())
        {
            return;
        }

        StopCoroutine("LoadPetUI");
        StartCoroutine("LoadPetUI");
    }

    private IEnumerator LoadPetUI()
    {
        // Waits for the asynchronous load to finish before fetching the instance. If the asset
        // comes back null, the panel is simply not shown.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("PetUI"));

        GameObject petUI = LoadAssetManager.Instance().GetGameObj("PetUI");
        if (null != petUI)
        {
            petUI.transform.position = new Vector3(0, 10, 0);
            PetUI model = petUI.GetComponent<PetUI>();
            // Swipes are disabled before the panel initialises, so browsing roles cannot happen
            // underneath it.
            ISListenerFingerSwipe(false);
            model.Init(this.gameObject);
        }
    }

    /// <summary>
    /// Shows the pet-collected report. Subscribing to CheckPetBtnPressed lets its button route the
    /// player into the pet panel through HandleCheckPetBtnPressed.
    /// </summary>
    private IEnumerator LoadPetCollectionReportUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GetPetUI"));

        GameObject petUI = LoadAssetManager.Instance().GetGameObj("GetPetUI");
        if (null != petUI)
        {
            petUI.transform.position = new Vector3(0, 70, 0);
            PetCollectionReportUI model = petUI.GetComponent<PetCollectionReportUI>();
            ISListenerFingerSwipe(false);
            model.Init();
            model.CheckPetBtnPressed += HandleCheckPetBtnPressed;
        }
    }

    /// <summary>
    /// If the hall UI is active, the pet panel opens directly. If it is inactive, the player is in
    /// the stage map after OnBtnStart deactivated this object, so the method asks the hall to leave
    /// the stage map. It then opens the pet panel only if that made this object active again.
    /// </summary>
    private void HandleCheckPetBtnPressed(DialogResult dialogResult, GameObject obj)
    {
        ISListenerFingerSwipe(true);
        if (gameObject.activeSelf)
        {
            OnBtnPet();
        }
        else
        {
            //1,离开关卡场景显示宠物界面
            if (mHallScene != null)
            {
                mHallScene.LeaveStageMap();

                //2,确认游戏状态在大厅界面，且可以打开宠物界面
                if (gameObject.activeSelf)
                {
                    OnBtnPet();
                }
            }
        }
    }

    /// <summary>
    /// Also called from OnEnable when PetManager holds pending egg data, so a pet collected during
    /// a stage is reported after returning to the hall.
    /// </summary>
    private void HandleOnPetCollected()
    {
        StopCoroutine("LoadPetCollectionReportUI");
        StartCoroutine("LoadPetCollectionReportUI");
    }

    /// <summary>
    /// Moves to the browsing view only when still waiting. In HALLSHOW it does nothing, because
    /// calling OnBtnStart there would try to enter the stage map.
    /// </summary>
    public void OnCollectPet()
    {
        if (mHallState == HallUI.HallState.HALLWAIT)
        {
            OnBtnStart(gameObject);
        }
    }

    // 购买角色
    private void OnBtnBuyChar(GameObject obj)
    {
        BuyChar();
    }

    /// <summary>
    /// Works through the cached price entries in order. A currency entry the player can afford is
    /// deducted, reported, unlocks CurRoleID and refreshes the panel, then returns. For example,
    /// with prices [100 diamonds, 5000 gold] and a balance of 50 diamonds and 6000 gold, the first
    /// entry fails. Because there are two entries, no pay UI opens, and the second entry spends
    /// 5000 gold and unlocks the role.
    /// </summary>
    private void BuyChar()
    {
        // The list is only filled by LockRoleShow. If it is empty, or has not been filled for this
        // role, the purchase is logged and abandoned.
        if (mRolePriceList.Count == 0)
        {
            Debug.LogError(string.Format("-----Role [{0}] Sale Price err!", Master.Instance().CurRoleID));
            return;
        }
        //第一种开锁方式
        TemplateData tempData = ItemMgr.Instance().GetItemTemplateData(mRolePriceList[0].iMoneyID);
        if (tempData != null)
        {
            if (tempData.m_EType == EItemType.IT_MONEY_RMB)
            {
                // Recorded before OpenPayUI because OpenPayUI reads it to look up the SMS type.
                mSmsUnlockRoleID = Master.Instance().CurRoleID;
                OpenPayUI(EItemType.IT_MONEY_RMB, mRolePriceList[0].iPrice);
            }
            else if (tempData.m_EType == EItemType.IT_MONEY_ACHIEVEMENT)
            {
                Debug.Log(string.Format("-----成就解锁还未开启"));
            }
            else//钻石、点券或者游戏币解锁
            {
                if (mRolePriceList[0].iPrice <= Master.Instance().GetPackage().GetItemCount(mRolePriceList[0].iMoneyID))
                {
                    // A negative count deducts the price. The statistics report gets the same
                    // negative amount.
                    Master.Instance().GetPackage().UpdateItemCount(mRolePriceList[0].iMoneyID, -1 * mRolePriceList[0].iPrice);
                    StatisticManager.Instance().ReportEvent_items(mRolePriceList[0].iMoneyID, -1 * mRolePriceList[0].iPrice, EStatGetWay.BuyRole);
                    Master.Instance().GetRoleList().UnLockRole(Master.Instance().CurRoleID);
                    ShowRoleMessage();
                    return;
                }
                else
                {
                    // The pay UI opens here only when this is the sole entry. With two entries,
                    // the second one decides what happens next.
                    if (mRolePriceList.Count == 1)
                    {
                        OpenPayUI(tempData.m_EType, mRolePriceList[0].iPrice);//去点券商城充钱
                    }
                }
            }
        }

        //第二种开锁方式
        if (mRolePriceList.Count == 2)
        {
            TemplateData second = ItemMgr.Instance().GetItemTemplateData(mRolePriceList[1].iMoneyID);
            if (second.m_EType == EItemType.IT_MONEY_RMB)
            {
                mSmsUnlockRoleID = Master.Instance().CurRoleID;
                OpenPayUI(EItemType.IT_MONEY_RMB, mRolePriceList[1].iPrice);
            }
            else if (second.m_EType == EItemType.IT_MONEY_ACHIEVEMENT)
            {
                // An achievement entry unlocks the role once the item count reaches the price, and
                // nothing is deducted.
                if (mRolePriceList[1].iPrice <= Master.Instance().GetPackage().GetItemCount(mRolePriceList[1].iMoneyID))
                {
                    Master.Instance().GetRoleList().UnLockRole(Master.Instance().CurRoleID);
                    ShowRoleMessage();
                    return;
                }
                else
                {
                    return;
                }
            }
            else//钻石、点券或者游戏币解锁
            {
                if (mRolePriceList[1].iPrice <= Master.Instance().GetPackage().GetItemCount(mRolePriceList[1].iMoneyID))
                {
                    Master.Instance().GetPackage().UpdateItemCount(mRolePriceList[1].iMoneyID, -1 * mRolePriceList[1].iPrice);
                    StatisticManager.Instance().ReportEvent_items(mRolePriceList[1].iMoneyID, -1 * mRolePriceList[1].iPrice, EStatGetWay.BuyRole);
                    Master.Instance().GetRoleList().UnLockRole(Master.Instance().CurRoleID);
                    ShowRoleMessage();
                    return;
                }
                else
                {
                    OpenPayUI(second.m_EType, mRolePriceList[1].iPrice);//去商城充点券或钻石
                }
            }
        }
    }

    /// <summary>
    /// The RMB path opens the SMS payment with the SMS type of the role recorded in
    /// mSmsUnlockRoleID and starts listening for its result. Every other currency opens the general
    /// pay UI.
    /// </summary>
    private void OpenPayUI(EItemType priceType, int nPrice)
    {
        if (priceType == EItemType.IT_MONEY_RMB)
        {
            MasterUniqueAttribute tempAttr = Master.Instance().GetUniqueAttribute(mSmsUnlockRoleID);
            if (tempAttr != null)
            {
                // mPayMgr is assigned in Awake after InitUIObj succeeds.
                mPayMgr.OpenSMSPay(tempAttr.mBuyRoleSmsType);
                IsListenShortLendPayResult(true);
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("----- UnlockRole Get MasterUniqueAttribute Fail,Role[{0}]", mSmsUnlockRoleID));
            }
        }
        else
        {
            PayMgr.Instance().OpenPayUI();
        }
    }

    /// <summary>
    /// Re-enables swipes whatever the result, and opens the pay UI only on OK.
    /// </summary>
    void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        ISListenerFingerSwipe(true);
        if (dialogResult == DialogResult.OK)
        {
            PayMgr.Instance().OpenPayUI();
        }
    }

    // 短信计费完成
    private void ShortLendPayResultEvent(SMSPayResult result)
    {
        IsListenShortLendPayResult(false);
        if (result == SMSPayResult.SHORTLEND_OK)
        {
            Master.Instance().GetRoleList().UnLockRole(mSmsUnlockRoleID);
            ShowRoleMessage();
        }
    }
    // 升级角色
    private void OnBtnUpgradeChar(GameObject obj)
    {
        // Both the upgrade and the full-level button open the same upgrade panel.
        StopCoroutine("LoadUpgradeCharUI");
        StartCoroutine("LoadUpgradeCharUI");
    }

    // 满级角色
    private void OnBtnFullLv(GameObject obj)
    {
        StopCoroutine("LoadUpgradeCharUI");
        StartCoroutine("LoadUpgradeCharUI");
    }

    // unlock char
    private void OnBtnUnlock(GameObject obj)
    {
        // Closes the panel and restores swipes before buying. BuyChar works on the currently
        // selected role and its cached prices.
        mRoleUnLock.SetActive(false);
        ISListenerFingerSwipe(true);
        BuyChar();
    }

    private void OnBtnHide(GameObject obj)
    {
        mRoleUnLock.SetActive(false);
        ISListenerFingerSwipe(true);
    }
    /// <summary>
    /// Loads the QAGet panel first. LoadQAGetUI then starts the quest panel, so the quest panel
    /// always loads after QAGet.
    /// </summary>
    private void OnBtnOnBtnQuest(GameObject obj)
    {
        StopCoroutine("LoadQAGetUI");
        StartCoroutine("LoadQAGetUI");

    }
    /// <summary>
    /// Returns without effect until LoadQAGetUI has stored the panel. After that, it activates the
    /// panel and hands it the item ID and count.
    /// </summary>
    public void OpenQAGetUI(int ItemID, int num)
    {
        if (mQAGetFrom == null) return;
        mQAGetFrom.SetActive(true);
        QAGetUI qA = mQAGetFrom.GetComponent<QAGetUI>();
        if (qA != null)
        {
            qA.SetData(ItemID, num);
        }
        else
        {
            Debug.LogError("QAGetUI error");
        }
    }

    private IEnumerator LoadQuestUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("AchievementAndQuestUI"));

        // Nothing further happens if the asset or its component is missing.
        GameObject AchievementAndQuestUI = LoadAssetManager.Instance().GetGameObj("AchievementAndQuestUI");
        if (null != AchievementAndQuestUI)
        {
            AchievementAndQuestUI.transform.position = new Vector3(0, 10, 0);
            // The global:: prefix makes the type argument resolve to the type rather than to the
            // local variable of the same name.
            global::AchievementAndQuestUI model = AchievementAndQuestUI.GetComponent<global::AchievementAndQuestUI>();
            if (model != null)
            {
                model.InitData(this);
            }
        }
    }

    private IEnumerator LoadQAGetUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("QAGet"));

        // Kept in a field so OpenQAGetUI can show it later. It is hidden right away so it only
        // appears when OpenQAGetUI is called.
        mQAGetFrom = LoadAssetManager.Instance().GetGameObj("QAGet");
        if (null != mQAGetFrom)
        {
            mQAGetFrom.transform.position = new Vector3(0, 50, 0);
            mQAGetFrom.SetActive(false);
            StopCoroutine("LoadQuestUI");
            StartCoroutine("LoadQuestUI");
        }
    }

    /// <summary>
    /// Swipes are turned off only when the panel's component exists and has been initialised.
    /// </summary>
    private IEnumerator LoadUpgradeCharUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("CharUpgradeUI"));

        GameObject TCharUpgradeUI = LoadAssetManager.Instance().GetGameObj("CharUpgradeUI");
        if (null != TCharUpgradeUI)
        {
            CharUpgradeUI model = TCharUpgradeUI.GetComponent<CharUpgradeUI>();
            if (null != model)
            {
                model.InitData(this);
                ISListenerFingerSwipe(false);
            }
            TCharUpgradeUI.transform.position = new Vector3(0, 10, 0);
        }

    }

    // 点券商城
    private void OnBtnRmb(GameObject obj)
    {
        PayMgr.Instance().OpenPayUI();
    }

    // 商城
    private void OnBtnGold(GameObject obj)
    {
        PayMgr.Instance().OpenPayUI();
    }

    // OnBtnLeft
    private void OnBtnLeft(GameObject obj)
    {
        if (null != mHallScene)
        {
            // The left button asks the hall for the SELECT_LEFT animation, matching the
            // right-swipe direction in OnFingerSwipeEvent.
            mHallScene.ShowMasterAnmation(SelectType.SELECT_LEFT);
        }
    }

    // OnBtnRight
    private void OnBtnRight(GameObject obj)
    {
        if (null != mHallScene)
        {
            mHallScene.ShowMasterAnmation(SelectType.SELECT_RIGHT);
        }
    }

    // 道具
    private void OnBtnItem(GameObject obj)
    {
        StopCoroutine("LoadBuyUI");
        StartCoroutine("LoadBuyUI");
    }

    /// <summary>
    /// 坐骑按钮
    /// </summary>
    /// <param name="obj"></param>
    private void OnMountBtnClick(GameObject obj)
    {
        Debug.Log("点击坐骑按钮");
        // Blocked under the same hall condition as the pet button, and restarted by name so
        // repeated clicks do not stack loads.
        if (null != mHallScene && !mHallScene.CanJoinOtherUI())
        {
            return;
        }

        StopCoroutine("LoadMountUI");
        StartCoroutine("LoadMountUI");
    }

    private IEnumerator LoadMountUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("VehicleUI"));
        LoadAssetManager.Instance().GetGameObj("VehicleUI");
    }

    public void SetMountTipNum()
    {
        //get mount can be up
        int _num = MountManager.Instance().GetCanUpMountNum();

        // Shows the count on the label's parent badge when it is not zero, and hides the badge
        // otherwise. OnEnable calls this, so the count refreshes each time the hall becomes
        // active.
        if (_num != 0)
        {
            mMountUpNum.parent.gameObject.SetActive(true);

            mMountUpNum.text = _num.ToString();

        }
        else
        {
            mMountUpNum.parent.gameObject.SetActive(false);
        }
    }

    private IEnumerator LoadBuyUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("BuyItemsUI"));
        GameObject buyItemsUI = LoadAssetManager.Instance().GetGameObj("BuyItemsUI");
        if (null != buyItemsUI)
        {
            buyItemsUI.transform.position = new Vector3(0, 10, 0);
            BuyItemsUI model = buyItemsUI.GetComponent<BuyItemsUI>();
            if (null != model)
            {
                // Opened from the hall rather than during play, so the panel is told not to pause
                // the game.
                model.ISPauseGame = false;
                model.InitData(null);
            }
        }
    }
    private void UpdateRoleLevel(int level)
    {
        if (null != mULLevel)
        {
            mULLevel.text = level.ToString();
        }
    }

    /// <summary>
    /// Skips all work when life has not changed, because Update calls this every frame. Heart i
    /// shows its empty overlay when i is at least life. For example, life 3 leaves hearts 0 to 2
    /// full and 3 to 4 empty. Any life of 5 or more shows all five full.
    /// </summary>
    private void UpdateRoleLife(int life)
    {
        if (nRoleLife == life)
            return;
        nRoleLife = life;
        for (int i = 0; i < 5; ++i)
        {
            if (i < nRoleLife)
            {
                ShowRoleLife(mHeartList[i], false);
            }
            else
            {
                ShowRoleLife(mHeartList[i], true);
            }
        }
    }

    /// <summary>
    /// Toggles the heart's "HeartEmpty" child rather than the heart itself. A heart without that
    /// child is left unchanged.
    /// </summary>
    private void ShowRoleLife(GameObject heart, bool bShow)
    {
        Transform heartShow = heart.transform.FindChild("HeartEmpty");
        if (null != heartShow)
        {
            heartShow.gameObject.SetActive(bShow);
        }
    }

    /// <summary>
    /// Update passes the IT_MONEY_DIAMOND count to this label.
    /// </summary>
    private void UpdateRoleRmb(int rmbValue)
    {
        if (null != mULRmb)
        {
            mULRmb.text = rmbValue.ToString();
        }
    }

    private void UpdateRoleGold(int goldValue)
    {
        if (null != mULGold)
        {
            mULGold.text = goldValue.ToString();
        }
    }

    /// <summary>
    /// Reverses the detail tween and hides the three action buttons, but leaves mRoleDescObj
    /// active.
    /// </summary>
    public void HideRoleMessage()
    {
        mTPGCharDetail.PlayReverse();

        mBtnUpgrade.SetActive(false);
        mBtnFullLv.SetActive(false);
        mBtnBuyChar.SetActive(false);
    }

    private void OnUnlockFlushEvent()
    {
        ShowRoleMessage();
    }

    /// <summary>
    /// Does nothing in HALLWAIT. Otherwise it sets the description and name sprites from the
    /// current role and sizes them with MakePixelPerfect. It then picks the unlocked or locked
    /// layout from the hall's unlock state and updates the dots. Purchases, SMS results and
    /// platform unlock events all call it to refresh after a role is unlocked.
    /// </summary>
    public void ShowRoleMessage()
    {
        if (mHallState == HallUI.HallState.HALLWAIT)
        {
            return;
        }
        if (null == mRoleDescObj || null == mTPGCharDetail)
        {
            return;
        }

        mRoleDescObj.SetActive(true);
        mTPGCharDetail.PlayForward();

        MasterUniqueAttribute tempGet = Master.Instance().GetUniqueAttribute();
        if (tempGet != null)
        {
            mUSRoleDesc.spriteName = tempGet.strDescImg;
            mUSRoleDesc.MakePixelPerfect();
            mUSRoleName.spriteName = tempGet.strNameImg;
            mUSRoleName.MakePixelPerfect();
        }

        if (null != mHallScene)
        {
            if (mHallScene.GetRoleIsUnLock())
            {
                UnLockRoleShow();
            }
            else
            {
                LockRoleShow();
            }
        }

        ShowDot();
    }

    /// <summary>
    /// 解锁的角色 
    /// </summary>
    private void UnLockRoleShow()
    {
        mBtnUpgrade.SetActive(false);
        mBtnFullLv.SetActive(false);
        mBtnBuyChar.SetActive(false);

        StarData mCuerStar = m_Master.RoleCurStarData();

        if (mCuerStar != null)
        {
            if (mCuerStar.iNextStarLv != 0)
            {
                mBtnUpgrade.SetActive(true);
                mULUpgradeNum.text = (5 - mCuerStar.iStarLevel).ToString();
            }
            else
            {
                mBtnFullLv.SetActive(true);
            }
        }

    }

    /// <summary>
    /// 显示角色奔放点
    /// </summary>
    private void ShowDot()
    {
        int nCurIndex = Master.Instance().GetRoleCurIndex();
        for (int i = 0; i < mDotList.Count; ++i)
        {
            if (nCurIndex == i)
            {
                mDotList[i].spriteName = "DT-diana";
            }
            else
            {
                mDotList[i].spriteName = "DT-diana2";
            }
        }
    }

    /// <summary>
    /// 未解锁的角色
    /// </summary>
    private void LockRoleShow()
    {
        mBtnUpgrade.SetActive(false);
        mBtnFullLv.SetActive(false);
        mBtnBuyChar.SetActive(true);

        // Cleared before the attribute lookup. If the attribute is missing, the list stays empty
        // and BuyChar will log and do nothing.
        mRolePriceList.Clear();
        MasterUniqueAttribute mMasterUniqueAttribute = Master.Instance().GetUniqueAttribute();
        if (mMasterUniqueAttribute != null)
        {
            // Both price blocks are hidden first, so a role with one price never shows a second
            // price left over from the previous role.
            mObjPrice1.SetActive(false);
            mObjPrice2.SetActive(false);

            mRolePriceList.AddRange(mMasterUniqueAttribute.RolePriceList_Android);
            // With no prices, the buy button stays active but both price blocks stay hidden.
            if (mRolePriceList.Count == 0)
            {
                Debug.LogError(string.Format("Role[{0}] Sale Price Err!", Master.Instance().CurRoleID));
                return;
            }
            mObjPrice1.SetActive(true);
            TemplateData tmplData = ItemMgr.Instance().GetItemTemplateData(mRolePriceList[0].iMoneyID);
            if (tmplData != null)
            {
                if (tmplData.m_EType == EItemType.IT_MONEY_RMB)
                {
                    mULPrice1Noimg.text = string.Format(StringManager.Instance().GetStringData(2), mRolePriceList[0].iPrice);
                    mULPrice1Noimg.gameObject.SetActive(true);
                    mULPrice1Hvimg.gameObject.SetActive(false);
                }
                else if (tmplData.m_EType == EItemType.IT_MONEY_DIAMOND || tmplData.m_EType == EItemType.IT_MONEY_GOLD)
                {
                    mULPrice1Hvimg.gameObject.SetActive(true);
                    mULPrice1Noimg.gameObject.SetActive(false);
                    mUSPrice1.spriteName = tmplData.m_strImgID;
                    mULPrice1Hvimg.text = mRolePriceList[0].iPrice.ToString();
                }
                else//解决点券解锁角色时，没显示当前余额
                {
                    mULPrice1Hvimg.gameObject.SetActive(true);
                    mULPrice1Noimg.gameObject.SetActive(false);
                    mUSPrice1.spriteName = tmplData.m_strImgID;
                    mULPrice1Hvimg.text = string.Format(StringManager.Instance().GetStringData(1), Master.Instance().GetPackage().GetItemCount(mRolePriceList[0].iMoneyID), mRolePriceList[0].iPrice);
                }
            }

            if (mRolePriceList.Count >= 2)
            {
                mObjPrice2.SetActive(true);
                TemplateData second = ItemMgr.Instance().GetItemTemplateData(mRolePriceList[1].iMoneyID);
                if (second != null)
                {
                    if (second.m_EType == EItemType.IT_MONEY_RMB)
                    {
                        mULPrice2Noimg.text = string.Format(StringManager.Instance().GetStringData(2), mRolePriceList[1].iPrice);
                        mULPrice2Noimg.gameObject.SetActive(true);
                        mULPrice2Hvimg.gameObject.SetActive(false);
                    }
                    else if (second.m_EType == EItemType.IT_MONEY_DIAMOND || second.m_EType == EItemType.IT_MONEY_GOLD)
                    {
                        mULPrice2Hvimg.gameObject.SetActive(true);
                        mULPrice2Noimg.gameObject.SetActive(false);
                        mUSPrice2.spriteName = second.m_strImgID;
                        mULPrice2Hvimg.text = mRolePriceList[1].iPrice.ToString();
                    }
                    else//解决点券解锁角色时，没显示当前余额
                    {
                        mULPrice2Hvimg.gameObject.SetActive(true);
                        mULPrice2Noimg.gameObject.SetActive(false);
                        mUSPrice2.spriteName = second.m_strImgID;
                        mULPrice2Hvimg.text = string.Format(StringManager.Instance().GetStringData(1), Master.Instance().GetPackage().GetItemCount(mRolePriceList[1].iMoneyID), mRolePriceList[1].iPrice);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only while the static flag is set and the screen is in HALLSHOW. A swipe to the left
    /// selects SELECT_RIGHT and a swipe to the right selects SELECT_LEFT, the reverse of the arrow
    /// buttons.
    /// </summary>
    private void OnFingerSwipeEvent(FingerGestures.SwipeDirection dir)
    {
        if (!bISListenerFingerSwipe)
        {
            return;
        }

        switch (dir)
        {
            case FingerGestures.SwipeDirection.Left:
                {
                    if (mHallState != HallUI.HallState.HALLSHOW)
                        break;
                    if (null != mHallScene)
                    {
                        mHallScene.ShowMasterAnmation(SelectType.SELECT_RIGHT);
                    }
                }
                break;
            case FingerGestures.SwipeDirection.Right:
                {
                    if (mHallState != HallUI.HallState.HALLSHOW)
                        break;
                    if (null != mHallScene)
                    {
                        mHallScene.ShowMasterAnmation(SelectType.SELECT_LEFT);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removing the handler before adding it keeps at most one subscription when OpenPayUI runs
    /// more than once. Removing a handler that was never added has no effect on a C# event.
    /// </summary>
    private void IsListenShortLendPayResult(bool bListener)
    {
        if (bListener)
        {
            if (null != mPayMgr)
            {
                mPayMgr.SMSPayMessageEvent -= ShortLendPayResultEvent;
                mPayMgr.SMSPayMessageEvent += ShortLendPayResultEvent;
            }
        }
        else
        {
            if (null != mPayMgr)
            {
                mPayMgr.SMSPayMessageEvent -= ShortLendPayResultEvent;
            }
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Resets the state before InitUIObj, because InitUIObj applies the layout of mHallState.
        // If init fails, the method returns before m_Master, mPayMgr and the position are set.
        nRoleLife = -1;
        mHallState = HallUI.HallState.HALLWAIT;
        if (!InitUIObj())
        {
            return;
        }
        m_Master = Master.Instance();
        mPayMgr = PayMgr.Instance();
        transform.position = new Vector3(0.0f, 0.0f, 0.0f);
    }

    void Start()
    {

    }

    /// <summary>
    /// Runs on every activation, including when OnBtnStart or HandleCheckPetBtnPressed brings the
    /// hall back from the stage map. It restores swipes and shows any pending pet report. It also
    /// replays the bottom tween, refreshes the mount badge and dots, and reports entry to the hall
    /// page.
    /// </summary>
    void OnEnable()
    {
        ISListenerFingerSwipe(true);
        if (PetManager.Instance().mGetEggData != null)
        {
            HandleOnPetCollected();
        }

        if (null != mTPBottom)
            mTPBottom.PlayForward();

        SetMountTipNum();
        ShowDot();

        m_StatisticManager = StatisticManager.Instance();
        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.Hall);
        }
    }

    /// <summary>
    /// Mirrors OnEnable: it blocks swipes and reports leaving the hall page, using the
    /// StatisticManager that OnEnable stored.
    /// </summary>
    void OnDisable()
    {
        ISListenerFingerSwipe(false);

        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.Hall);
        }
    }

    /// <summary>
    /// Polls the master every frame instead of subscribing to changes, and does nothing when
    /// Awake's init failed. Gold, diamond and level labels are rewritten each frame; hearts only
    /// change when life changes.
    /// </summary>
    void Update()
    {
        if (null == m_Master)
        {
            return;
        }

        UpdateRoleGold(m_Master.GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD));
        UpdateRoleRmb(m_Master.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
        UpdateRoleLife(m_Master.CurLife);
        UpdateRoleLevel(m_Master.CurLevel);
    }

    /// <summary>
    /// Removes every subscription made in Init and the SMS result listener. Removing through a new
    /// delegate instance still works, because C# delegate equality compares the target and the
    /// method.
    /// </summary>
    void OnDestroy()
    {
        if (null != mHallScene)
        {
            mHallScene.OnSelecteRoleChangeEvent -= this.OnSelecteRoleChangeEvent;
            mHallScene.OnFingerSwipeEvent -= OnFingerSwipeEvent;
        }

        if (null != m_petManager)
        {
            m_petManager.OnPetCollected -= HandleOnPetCollected;
        }

        if (null != mPlatformIOMgr)
        {
            mPlatformIOMgr.OnUnlockFlushEvent -= new UnLockFlushUIEventHandle(OnUnlockFlushEvent);
        }

        IsListenShortLendPayResult(false);
    }
}
