/*
 * Runs a Unity screen that shows a role's current star level beside the next one and lets the
 * player raise it by one step or straight to level 5. Start finds the child controls by path,
 * builds the two five-heart lists, wires the three buttons and calls ShowMessage, which reads both
 * StarData objects from Master and fills each panel. Each upgrade click passes the CanClick
 * debounce and then either upgrades at once, paying from the package when needed, or opens a
 * payment screen. An RMB payment records mUseShortPayType and subscribes to the PayMgr SMS event,
 * and SMSPayMessageEvent reads that field to pick the target level. UpdateRoleStar writes the new
 * level and calls ShowMessage again, so the next click uses the refreshed prices.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

//角色升级界面
public class CharUpgradeUI : MonoBehaviour {
    
    private GameObject mBtnClose;
    private GameObject mBtnOneUp;
    private GameObject mBtnAllUp;
    private GameObject mObjAlreadyFullLevel;
    private GameObject mPrice1;
    private UILabel mULPrice1;
    private GameObject mPrice2;
    private UILabel mULPrice2;
    private UISprite mUSPrice2;

    /// <summary>
    /// Filled in Start in Heart1 to Heart5 order, so index k stands for star k+1 of the current
    /// level.
    /// </summary>
    private List<GameObject> mCurHeartList = new List<GameObject>();//当前的Heart
    private GameObject mCurrentObj;
    private GameObject mObjCurHeart1;
    private GameObject mObjCurHeart2;
    private GameObject mObjCurHeart3;
    private GameObject mObjCurHeart4;
    private GameObject mObjCurHeart5;
    private UISprite mUSCurStar;

    private UILabel mULCurAddDesc;
    private UILabel mULSkillDesc;

    private List<GameObject> mNexHeartList = new List<GameObject>();//下一等级Heart
    private GameObject mNextObj;
    private GameObject mObjNextHeart1;
    private GameObject mObjNextHeart2;
    private GameObject mObjNextHeart3;
    private GameObject mObjNextHeart4;
    private GameObject mObjNextHeart5;
    private UISprite mUSNextStar;

    private UILabel mULNextAddDesc;
    private UILabel mULNextSkillDesc;

    private GameObject mIOSObj;
    private GameObject mAndriodObj;
    private UILabel mIOSPrice;

    /// <summary>
    /// Both StarData fields are replaced on every ShowMessage call, and the click handlers price
    /// the upgrade from mCurStarData.
    /// </summary>
    private StarData mCurStarData;
    private StarData mNexStarData;
    private HallUI mHallUI;

    private PayMgr mPayMgr;
    private StatisticManager m_StatisticManager;

    /// <summary>
    /// Remembers which button started an RMB payment, because the SMS result arrives later through
    /// a callback that has to know the target level; it goes back to USE_NULL once a result comes
    /// in or the dialog is cancelled.
    /// </summary>
    private UseShortPayType mUseShortPayType = UseShortPayType.USE_NULL;//使用的支付类型
    public enum UseShortPayType
    {
        USE_NULL = 0,
        USE_ONCE_UP = 1,
        USE_ALL_UP = 2
    }

    //防止按钮重复点击，每次点击后调协程才继续接收点击事件
    bool mIsCanClick = true;
    /// <summary>
    /// Holds mIsCanClick false for 0.5 seconds of WaitForSeconds time before clicks are accepted
    /// again.
    /// </summary>
    IEnumerator DelayCanClick()
    {
        mIsCanClick = false;
        yield return new WaitForSeconds(0.5f); //0.5秒后可继续接收点击事件
        mIsCanClick = true;
    }
    /// <summary>
    /// Returns true at most once per 0.5 second window: the first call clears the flag and restarts
    /// the delay coroutine, and later calls return false until that coroutine sets the flag again.
    /// </summary>
    bool CanClick()
    {
        if (mIsCanClick)
        {
            mIsCanClick = false;
            
            StopCoroutine("DelayCanClick");
            StartCoroutine("DelayCanClick");
            Debug.Log(string.Format("----- True-----"));
            return true;
        }
        Debug.Log(string.Format("----- false-----"));
        return false;
        
    }

    /// <summary>
    /// Stores the hall screen that OnBtnClose returns to. If it is never called, closing only
    /// destroys this object.
    /// </summary>
    public void InitData(HallUI data)
    {
        mHallUI = data;
    }
    

    //关闭
    void OnBtnClose(GameObject obj = null)
    {
        if (null != mHallUI)
        {
            mHallUI.ShowRoleMessage();
            HallUI.ISListenerFingerSwipe(true);
        }
        Destroy(gameObject);
    }

    //一键升级
    void OnBtnOneUp(GameObject obj = null)
    {
        if (!CanClick())
        {
            return;
        }

        int nItemID = mCurStarData.mNoSMSOnePrice.iMoneyID;
        int nPrice = mCurStarData.mNoSMSOnePrice.iPrice;

        // A price of zero or below skips the item lookup and payment and upgrades at once.
        if (nPrice <= 0)
        {//不需要支付
            UpdateRoleStar(mCurStarData.iNextStarLv);
            return;
        }

        TemplateData tempData = ItemMgr.Instance().GetItemTemplateData(nItemID);
        if (tempData != null)
        {
            if (tempData.m_EType == EItemType.IT_MONEY_RMB)
            {//支付
                // Must be set before OpenPayUI, which reads it to choose the SMS pay type.
                mUseShortPayType = UseShortPayType.USE_ONCE_UP;
                OpenPayUI(EItemType.IT_MONEY_RMB, nPrice);
            }
            else if (tempData.m_EType == EItemType.IT_MONEY_DIAMOND || tempData.m_EType == EItemType.IT_MONEY_GOLD)
            {
                // The deduction and the statistics event both use the negated price, so a price of
                // 50 records -50.
                if (Master.Instance().GetPackage().GetItemCount(nItemID) >= nPrice)
                {
                    Master.Instance().GetPackage().UpdateItemCount(nItemID, nPrice * -1);
                    StatisticManager.Instance().ReportEvent_items(nItemID, nPrice * -1, EStatGetWay.CharUpgrade);
                    UpdateRoleStar(mCurStarData.iNextStarLv);
                }
                else
                {
                    // Only opens the pay screen. The upgrade is not retried afterwards, so the
                    // player has to press the button again.
                    OpenPayUI(tempData.m_EType, nPrice);
                }
            }
            else
            {
                Debug.LogError(string.Format("Star Upgrade Price err ID[{0}]", nItemID));
            }
        }
    }

    //全部升级
    void OnBtnAllUp(GameObject obj = null)
    {
        if (!CanClick())
        {
            return;
        }

        int nItemID = mCurStarData.mNoSMSAllPrice.iMoneyID;
        int nPrice = mCurStarData.mNoSMSAllPrice.iPrice;

        TemplateData tempData = ItemMgr.Instance().GetItemTemplateData(nItemID);
        if (tempData != null)
        {
            if (tempData.m_EType == EItemType.IT_MONEY_RMB)
            {//支付
                mUseShortPayType = UseShortPayType.USE_ALL_UP;
                OpenPayUI(tempData.m_EType, nPrice);
            }
            else if (tempData.m_EType == EItemType.IT_MONEY_DIAMOND)
            {
                if (Master.Instance().GetPackage().GetItemCount(nItemID) >= nPrice)
                {
                    Master.Instance().GetPackage().UpdateItemCount(nItemID, nPrice * -1);
                    StatisticManager.Instance().ReportEvent_items(nItemID, nPrice * -1, EStatGetWay.CharUpgrade);
                    // Level 5 matches the five hearts each panel can show.
                    UpdateRoleStar(5);
                }
                else
                {
                    OpenPayUI(tempData.m_EType, nPrice);
                }
            }
            else
            {
                Debug.LogError(string.Format("----The key to upgrade  price is not RMB Or DIAMOND"));
            }
        }
    }

    //打开支付界面
    void OpenPayUI(EItemType priceType,int nPrice)
    { 
        if(priceType == EItemType.IT_MONEY_RMB)
        {//短代支付
            MasterUniqueAttribute NetAttr = Master.Instance().GetUniqueAttribute();
            if(NetAttr != null)
            {
                if(mUseShortPayType == UseShortPayType.USE_ONCE_UP)
                {
                    mPayMgr.OpenSMSPay(NetAttr.mUp3StarsSmsType);
                }
                else if (mUseShortPayType == UseShortPayType.USE_ALL_UP)
                {
                    mPayMgr.OpenSMSPay(NetAttr.mUpFullStarsSmsType);
                }
                // Subscribes after the SMS screen opens, and SMSPayMessageEvent unsubscribes again
                // when a result arrives.
                IsListenShortLendPayResult(true);
            }
            else
            {
                Debug.LogError(string.Format("-----Get MasterUniqueAttribute Fail,Role[{0}]", Master.Instance().CurRoleID));
            }
        }
        else
        {//货币购买
           PayMgr.Instance().OpenPayUI();
        }
    }

    /// <summary>
    /// OK opens the general pay screen; any other result clears the pending payment type so a late
    /// SMS result cannot upgrade.
    /// </summary>
    void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        if (dialogResult == DialogResult.OK)
        {
            PayMgr.Instance().OpenPayUI();
        }
        else
        {
            mUseShortPayType = UseShortPayType.USE_NULL;
        }
    }

    //监听短信支付完成
    void SMSPayMessageEvent(SMSPayResult result)
    {
        IsListenShortLendPayResult(false);
        if (result == SMSPayResult.SHORTLEND_OK)
        {
            if (mUseShortPayType == UseShortPayType.USE_ALL_UP)
            {
                UpdateRoleStar(5);
            }
            else if(mUseShortPayType == UseShortPayType.USE_ONCE_UP)
            {
                UpdateRoleStar(mCurStarData.iNextStarLv);
            }
        }
        mUseShortPayType = UseShortPayType.USE_NULL;
    }

    //升级角色星级
    void UpdateRoleStar(int nStarLevel)
    {
        Master.Instance().UpdataRoleStarLevel(nStarLevel);
        ShowMessage();
    }

    /// <summary>
    /// An iNextStarLv of 0 marks the full level. A null current StarData logs an error and leaves
    /// the screen as it was, while a null next StarData is handled inside SowNexStarMessage.
    /// </summary>
    void ShowMessage()
    {
        //1、 当前等级星数
        mCurStarData = Master.Instance().RoleCurStarData();
        //2、 下一等级星数
        mNexStarData = Master.Instance().RoleNextStarData();
        if(null == mCurStarData)
        {
            Debug.LogError(string.Format("-----ShowMessage StarData error!"));
            return;
        }

        //3、 初始化界面内容
        if(mCurStarData.iNextStarLv == 0)
        {//满级无需升级
            // ShowCurStarMessage turns one price object on, so the price objects must be hidden
            // after it runs.
            ShowCurStarMessage(mCurStarData);
            SowNexStarMessage(mNexStarData);
            mBtnOneUp.SetActive(false);
            mBtnAllUp.SetActive(false);
            mPrice1.SetActive(false);
            mPrice2.SetActive(false);
            
            mObjAlreadyFullLevel.SetActive(true);
        }
        else
        {
            ShowCurStarMessage(mCurStarData);
            SowNexStarMessage(mNexStarData);
            // The prices are not enabled here, because ShowCurStarMessage already turned on the
            // one that matches the currency.
            mBtnOneUp.SetActive(true);
            mBtnAllUp.SetActive(true);            
            mObjAlreadyFullLevel.SetActive(false);
        }
    }

    //当前显示的星级信息
    void ShowCurStarMessage(StarData data)
    {
        if(null == data)
        {
            Debug.LogError(string.Format("-----Cur Star Data err!"));
            return;
        }
        //初始化心
        int nWidth = 42;
        // 42 units per star, so level 3 gives a width of 126.
        nWidth *= data.iStarLevel;
        mUSCurStar.width = nWidth;

        // Hearts before the level index hide their empty overlay. At level 2, hearts 0 and 1
        // appear full and hearts 2 to 4 show the empty overlay.
        for (int k = 0; k < mCurHeartList.Count; k++)
        {
            if(k < data.iStarLevel)
            {
                ShowLife(mCurHeartList[k], false);
            }
            else
            {
                ShowLife(mCurHeartList[k], true);
            }
        }

        //初始化价格
        SalePrice priceData = data.mNoSMSOnePrice;
        // RMB prices go into Price1 through format string 2. Any other currency uses Price2, with
        // the plain number and the currency's icon.
        TemplateData tempData = ItemMgr.Instance().GetItemTemplateData(priceData.iMoneyID);
        if(tempData != null )
        {
            if (tempData.m_EType == EItemType.IT_MONEY_RMB)
            {
                mPrice1.SetActive(true);
                mULPrice1.text = string.Format(StringManager.Instance().GetStringData(2),priceData.iPrice);
            }
            else
            {
                mPrice2.SetActive(true);
                mULPrice2.text = priceData.iPrice.ToString();
                mUSPrice2.spriteName = tempData.m_strImgID;
            }
        }
        
        //最终效果
        string strFinalEffect2 = "";
        string strDesc1 = "";
        string strDesc2 = "";
        // A zero bonus uses string 5 in place of a value, and a nonzero one shows the number with
        // a percent sign, so 10 becomes "10%".
        if (data.iAddGold == 0)
        {
            strDesc1 = string.Format(StringManager.Instance().GetStringData(3), StringManager.Instance().GetStringData(5));
        }
        else
        {
            strDesc1 = string.Format(StringManager.Instance().GetStringData(3), data.iAddGold + "%");
        }

        if (data.iAddTime == 0)
        {
            strDesc2 = string.Format(StringManager.Instance().GetStringData(4), StringManager.Instance().GetStringData(5));
        }
        else
        {
            strDesc2 = string.Format(StringManager.Instance().GetStringData(4), data.iAddTime +"%");
        }
        // Joins the gold and time lines so they appear as two lines in one label.
        strFinalEffect2 = strDesc1 + '\n' + strDesc2;
        mULCurAddDesc.text = strFinalEffect2;

        //技能--理论上考虑一个角色可以有2个技能
        SkillType skillType = Master.Instance().GetRoleSkill().CurSkillType();
        int nSkillValue = Master.Instance().GetRoleSkill().GetSkillAddValue(skillType);
        // SKILL_NONE leaves the skill label with its earlier text.
        switch (skillType)
        {
            case SkillType.SKILL_NONE:
                break;
          
            case SkillType.SKILL_ADDTIME:
                mULSkillDesc.text = string.Format(StringManager.Instance().GetStringData(17), nSkillValue);
                break;

            case SkillType.SKILL_RELAY:
                mULSkillDesc.text = string.Format(StringManager.Instance().GetStringData(18), nSkillValue);
                break;

            case SkillType.SKILL_SPURT:
                mULSkillDesc.text = string.Format(StringManager.Instance().GetStringData(19), nSkillValue);
                break;
        }
        
        //IOS充值信息
        int nAllPrice = mCurStarData.mNoSMSAllPrice.iPrice;
        mIOSPrice.text = nAllPrice.ToString();
        mIOSObj.SetActive(true);
        mAndriodObj.SetActive(false);
    }

    //下一等级显示信息
    void SowNexStarMessage(StarData data)
    {
        if (null == data)
        {
            Debug.LogError(string.Format("-----Next Star Data err!"));
            return;
        }
        //初始化心等级
        int nWidth = 42;
        nWidth *= data.iStarLevel;
        mUSNextStar.width = nWidth;

        for (int k = 0; k < mNexHeartList.Count; k++)
        {
            if (k < data.iStarLevel)
            {
                ShowLife(mNexHeartList[k], false);
            }
            else
            {
                ShowLife(mNexHeartList[k], true);
            }
        }
        //最终效果
        string strFinalEffect2 = "";
        string strDesc1 = "";
        string strDesc2 = "";
        if (data.iAddGold == 0)
        {
            strDesc1 = string.Format(StringManager.Instance().GetStringData(3), StringManager.Instance().GetStringData(5));
        }
        else
        {
            strDesc1 = string.Format(StringManager.Instance().GetStringData(3), data.iAddGold + "%");
        }

        if (data.iAddTime == 0)
        {
            strDesc2 = string.Format(StringManager.Instance().GetStringData(4), StringManager.Instance().GetStringData(5));
        }
        else
        {
            strDesc2 = string.Format(StringManager.Instance().GetStringData(4), data.iAddTime + "%");
        }
        strFinalEffect2 = strDesc1 + '\n' + strDesc2;
        mULNextAddDesc.text = strFinalEffect2;

        //技能--理论上考虑一个角色可以有2个技能
        SkillType skillType = Master.Instance().GetRoleSkill().CurSkillType();
        int nSkillValue = Master.Instance().GetRoleSkill().GetSkillNextAddValue(skillType);
        switch (skillType)
        {
            case SkillType.SKILL_NONE:
                break;
            
            case SkillType.SKILL_ADDTIME:
                mULNextSkillDesc.text = string.Format(StringManager.Instance().GetStringData(17), nSkillValue);
                break;

            case SkillType.SKILL_RELAY:
                mULNextSkillDesc.text = string.Format(StringManager.Instance().GetStringData(18), nSkillValue);
                break;

            case SkillType.SKILL_SPURT:
                mULNextSkillDesc.text = string.Format(StringManager.Instance().GetStringData(19), nSkillValue);
                break;
        }
    }


    //设置生命--靠前的心是实的
    void ShowLife(GameObject life, Boolean bShow)
    {
        Transform emptyTrans = life.transform.FindChild("HeartEmpty");
        if (null != emptyTrans)
        {
            emptyTrans.gameObject.SetActive(bShow);
        }
    }


    /// <summary>
    /// Looks up every control by path under this transform. If any lookup fails, Start logs an
    /// error and returns before filling the heart lists, wiring the buttons or drawing the screen.
    /// </summary>
    void Start(){
    
        //查找面板上的控件
        Utility.InitGameObject("Camera/Panel/CloseButton", this.transform,ref mBtnClose);
        Utility.InitGameObject("Camera/Panel/UpButton", this.transform, ref mBtnOneUp);
        Utility.InitGameObject("Camera/Panel/Up2FullButton", this.transform, ref mBtnAllUp);
        
        Utility.InitGameObject("Camera/Panel/Current", this.transform, ref mCurrentObj);
        Utility.InitGameObject("Camera/Panel/Current/Heart/Heart1", this.transform, ref mObjCurHeart1);
        Utility.InitGameObject("Camera/Panel/Current/Heart/Heart2", this.transform, ref mObjCurHeart2);
        Utility.InitGameObject("Camera/Panel/Current/Heart/Heart3", this.transform, ref mObjCurHeart3);
        Utility.InitGameObject("Camera/Panel/Current/Heart/Heart4", this.transform, ref mObjCurHeart4);
        Utility.InitGameObject("Camera/Panel/Current/Heart/Heart5", this.transform, ref mObjCurHeart5);
        Utility.InitComponent<UISprite>("Camera/Panel/Current/Star", this.transform, ref mUSCurStar);
        Utility.InitComponent<UILabel>("Camera/Panel/Current/Label", this.transform, ref mULCurAddDesc);

        Utility.InitGameObject("Camera/Panel/Upgraded", this.transform, ref mNextObj);
        Utility.InitGameObject("Camera/Panel/Upgraded/Heart/Heart1", this.transform, ref mObjNextHeart1);
        Utility.InitGameObject("Camera/Panel/Upgraded/Heart/Heart2", this.transform, ref mObjNextHeart2);
        Utility.InitGameObject("Camera/Panel/Upgraded/Heart/Heart3", this.transform, ref mObjNextHeart3);
        Utility.InitGameObject("Camera/Panel/Upgraded/Heart/Heart4", this.transform, ref mObjNextHeart4);
        Utility.InitGameObject("Camera/Panel/Upgraded/Heart/Heart5", this.transform, ref mObjNextHeart5);
        Utility.InitComponent<UISprite>("Camera/Panel/Upgraded/Star", this.transform, ref mUSNextStar);
        Utility.InitComponent<UILabel>("Camera/Panel/Upgraded/Label", this.transform, ref mULNextAddDesc);

        Utility.InitGameObject("Camera/Panel/AlreadyFullLevel", this.transform, ref mObjAlreadyFullLevel);
        Utility.InitComponent<UILabel>("Camera/Panel/Current/Skill", this.transform, ref mULSkillDesc);
        Utility.InitComponent<UILabel>("Camera/Panel/Upgraded/Skill", this.transform, ref mULNextSkillDesc);

        Utility.InitGameObject("Camera/Panel/Price/Price1", this.transform, ref mPrice1);
        Utility.InitComponent<UILabel>("Camera/Panel/Price/Price1/Label", this.transform, ref mULPrice1);
        Utility.InitGameObject("Camera/Panel/Price/Price2", this.transform, ref mPrice2);
        Utility.InitComponent<UILabel>("Camera/Panel/Price/Price2/Label", this.transform, ref mULPrice2);
        Utility.InitComponent<UISprite>("Camera/Panel/Price/Price2/Sprite", this.transform, ref mUSPrice2);

        Utility.InitGameObject("Camera/Panel/Up2FullButton/iOS", this.transform, ref mIOSObj);
        Utility.InitGameObject("Camera/Panel/Up2FullButton/Sprite", this.transform, ref mAndriodObj);
        Utility.InitComponent<UILabel>("Camera/Panel/Up2FullButton/iOS/Label", this.transform, ref mIOSPrice);

        if (null == mBtnClose || null == mBtnOneUp || null == mBtnAllUp || 
            null == mCurrentObj || null == mObjCurHeart1 || null == mObjCurHeart2 || 
            null == mObjCurHeart3 || null == mObjCurHeart4 || null == mObjCurHeart5 || 
            null == mUSCurStar || null == mULCurAddDesc || null == mNextObj || 
            null == mObjNextHeart1 || null == mObjNextHeart2 || null == mObjNextHeart3 || 
            null == mObjNextHeart4 || null == mObjNextHeart5 || null == mUSNextStar || 
            null == mULNextAddDesc || null == mObjAlreadyFullLevel || null == mPrice1 || 
            null == mULPrice1 || null == mULSkillDesc || null == mULNextSkillDesc ||
            null == mPrice2 || null == mULPrice2 || null == mUSPrice2 || null == mIOSObj ||
            null == mAndriodObj || null == mIOSPrice)
        {
            Debug.LogError(string.Format("-----CharUpgradeUI init data fail, Obj is null!"));
            return;
        }

        //最终确认心数据
        mCurHeartList.Add(mObjCurHeart1);
        mCurHeartList.Add(mObjCurHeart2);
        mCurHeartList.Add(mObjCurHeart3);
        mCurHeartList.Add(mObjCurHeart4);
        mCurHeartList.Add(mObjCurHeart5);

        mNexHeartList.Add(mObjNextHeart1);
        mNexHeartList.Add(mObjNextHeart2);
        mNexHeartList.Add(mObjNextHeart3);
        mNexHeartList.Add(mObjNextHeart4);
        mNexHeartList.Add(mObjNextHeart5);

        // Hidden before ShowMessage so only the price for the current currency becomes visible.
        mPrice1.SetActive(false);
        mPrice2.SetActive(false);
        mIOSObj.SetActive(false);

        UIEventListener.Get(mBtnClose).onClick += OnBtnClose;
        UIEventListener.Get(mBtnOneUp).onClick += OnBtnOneUp;
        UIEventListener.Get(mBtnAllUp).onClick += OnBtnAllUp;
        // Fetched before ShowMessage and before any click, because OpenPayUI and the listener
        // helper use this field.
        mPayMgr = PayMgr.Instance();
        ShowMessage();
        //埋点统计
        m_StatisticManager = StatisticManager.Instance();
        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.CharUpgrade);
        }
    }

    /// <summary>
    /// Removing the handler before adding it leaves at most one subscription, since removing a
    /// handler that is not attached does nothing. Calling it with the default false only
    /// unsubscribes.
    /// </summary>
    void IsListenShortLendPayResult(bool bListener = false)
    {
        if (bListener)
        {
            if (mPayMgr != null)
            {//先判断下之前是否已经监听了，如果已经监听则移除下
                mPayMgr.SMSPayMessageEvent -= SMSPayMessageEvent;
                mPayMgr.SMSPayMessageEvent += SMSPayMessageEvent;
            }
        }
        else
        {//不监听时
            if (mPayMgr != null)
            {
                mPayMgr.SMSPayMessageEvent -= SMSPayMessageEvent;
            }
        }
    }
    /// <summary>
    /// Unsubscribes so PayMgr no longer calls this destroyed component, then reports that the page
    /// was left.
    /// </summary>
    void OnDestroy(){
        IsListenShortLendPayResult();
        if (null != m_StatisticManager)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.CharUpgrade);
        }
    }
}
