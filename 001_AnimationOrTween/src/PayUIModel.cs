/*
 * Drives a shop panel with five purchase offers. The owner must call OnInitUI, which checks that
 * PayMgr supplies exactly five PayInfo_Ex entries and then finds the close button, the five item
 * roots with their buttons, and the diamond and gold balance labels. Each item root is filled from
 * the matching list entry and tagged with its goods ID and name through PayNodeInfoUI; a buy click
 * reads these back to start a payment. Start and OnDestroy send enter and exit page statistics,
 * and closing destroys the whole object after a coroutine yield.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PayUIModel : MonoBehaviour {
    GameObject mBtnClose;

    GameObject mBtnPay0;
    GameObject mBtnPay1;
    GameObject mBtnPay2;
    GameObject mBtnPay3;
    GameObject mBtnPay4;
    

    UILabel  mRmbText;
    UILabel  mGoldText;

    GameObject mPlan0;
    GameObject mPlan1;
    GameObject mPlan2;
    GameObject mPlan3;
    GameObject mPlan4;

    GameObject mNoticeUI;


    StatisticManager m_StatisticManager;
    
    /// <summary>
    /// Entry point the owner must call, since nothing is found or wired until it runs. Any count
    /// other than five destroys this panel at once; OnInitUIObj fetches the list again and indexes
    /// it 0 to 4, relying on this check.
    /// </summary>
    public void OnInitUI()
    {
        List<PayInfo_Ex> mPayInfoList = PayMgr.Instance().GetPayInfo();

        if (mPayInfoList.Count != 5)
        {
            Debug.LogError("mPayInfoList is err");
            Destroy(this.gameObject);
            return;
        }
        OnInitUIObj();
    }

    /// <summary>
    /// All paths are relative to this transform, and Utility fills the ref fields. If any one is
    /// missing, the null check returns before balances, click handlers or item contents are set.
    /// </summary>
    void OnInitUIObj()
    {
        Utility.InitGameObject("Camera/Panel/CloseButton", this.transform, ref mBtnClose);
        Utility.InitGameObject("Camera/Panel/Item1/ItemButton", this.transform, ref mBtnPay0);
        Utility.InitGameObject("Camera/Panel/Item2/ItemButton", this.transform, ref mBtnPay1);
        Utility.InitGameObject("Camera/Panel/Item3/ItemButton", this.transform, ref mBtnPay2);
        Utility.InitGameObject("Camera/Panel/Item4/ItemButton", this.transform, ref mBtnPay3);
        Utility.InitGameObject("Camera/Panel/Item5/ItemButton", this.transform, ref mBtnPay4);

        Utility.InitComponent<UILabel>("Camera/Panel/Gold/Text", this.transform, ref mGoldText);
        Utility.InitComponent<UILabel>("Camera/Panel/RMB/Text", this.transform, ref mRmbText);

        // Item numbers start at 1 while field suffixes start at 0, so mPlan0 is Item1, and
        // mBtnPay0 is its ItemButton child.
        Utility.InitGameObject("Camera/Panel/Item1", this.transform, ref mPlan0);
        Utility.InitGameObject("Camera/Panel/Item2", this.transform, ref mPlan1);
        Utility.InitGameObject("Camera/Panel/Item3", this.transform, ref mPlan2);
        Utility.InitGameObject("Camera/Panel/Item4", this.transform, ref mPlan3);
        Utility.InitGameObject("Camera/Panel/Item5", this.transform, ref mPlan4);
        
        if (null == mBtnClose ||
            null == mBtnPay0 || null == mBtnPay1 || null == mBtnPay2 || 
            null == mBtnPay3 || null == mBtnPay4 ||
            null == mRmbText || null == mGoldText ||
            null == mPlan0 || null == mPlan1 ||
            null == mPlan2 || null == mPlan3 || null == mPlan4)
        {
            Debug.Log( string.Format ("OnInitUIObj fail,Obj is null") );
            return;
        }
        // The RMB label shows the diamond count and the Gold label shows the gold count, both read
        // from Master's package.
        mRmbText.text = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND).ToString();
        mGoldText.text = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD).ToString();

        // Each buy button gets its own wrapper handler, and every wrapper forwards to OnBtnPays.
        UIEventListener.Get(mBtnClose).onClick += this.OnBtnClose;
        UIEventListener.Get(mBtnPay0).onClick += this.OnBtnPay0;
        UIEventListener.Get(mBtnPay1).onClick += this.OnBtnPay1;
        UIEventListener.Get(mBtnPay2).onClick += this.OnBtnPay2;
        UIEventListener.Get(mBtnPay3).onClick += this.OnBtnPay3;
        UIEventListener.Get(mBtnPay4).onClick += this.OnBtnPay4;

        
        

        Debug.Log( "-----OnInitUIObj PayUI_1-----");

        List<PayInfo_Ex> payInfoList = PayMgr.Instance().GetPayInfo();

        // Slot k shows list entry k, so the order returned by PayMgr decides where each offer
        // appears.
        SetItemShow(mPlan0, payInfoList[0]);
        SetItemShow(mPlan1, payInfoList[1]);
        SetItemShow(mPlan2, payInfoList[2]);
        SetItemShow(mPlan3, payInfoList[3]);
        SetItemShow(mPlan4, payInfoList[4]);
    }
    
    /// <summary>
    /// Yields once before destroying, so the destroy and Utility.ClearMemory run in a later
    /// coroutine step, not inside the click callback handled by OnBtnClose.
    /// </summary>
    IEnumerator CloseOnNextFrame()
    {
        yield return new WaitForSeconds( 0.0f );
        Debug.Log( "-----OnBtnClose PayUI_2-----");
        
        Destroy(this.gameObject);
        Utility.ClearMemory();
    }
    void OnBtnClose(GameObject obj)
    {
        Debug.Log( "-----OnBtnClose PayUI_1-----");
        StartCoroutine(CloseOnNextFrame());
    }
    /// <summary>
    /// The clicked button's parent is the item root that SetItemShow tagged. Its stored name, the
    /// literal 1 and its goods ID are passed to PayMgr.StartPay.
    /// </summary>
    void OnBtnPays(GameObject obj, EIapItemType type)
    {
        PayNodeInfoUI goodsItem = obj.transform.parent.GetComponent<PayNodeInfoUI>();
        if (goodsItem != null)
        {
            int goodsID = goodsItem.GetGoodsID();
            PayMgr.Instance().StartPay(goodsItem.GetGoodsName(), 1, goodsID);
        }
        else
        {
            Debug.LogError("goodsItem is not hang PayNodeInfoUI script");
        }
    }
    void OnBtnPay0(GameObject obj)
    {
        OnBtnPays(obj, EIapItemType.IAP_1);
    }

    void OnBtnPay1(GameObject obj)
    {
        OnBtnPays(obj, EIapItemType.IAP_2);
    }

    void OnBtnPay2(GameObject obj)
    {
        OnBtnPays(obj, EIapItemType.IAP_3);
    }

    void OnBtnPay3(GameObject obj)
    {
        OnBtnPays(obj, EIapItemType.IAP_4);
    }

    void OnBtnPay4(GameObject obj)
    {
        OnBtnPays(obj, EIapItemType.IAP_5);
    }

    /// <summary>
    /// Fills one item root from its PayInfo_Ex. Null arguments, or any missing child label or
    /// object, return early and leave the item as authored.
    /// </summary>
    void SetItemShow(GameObject itemObj, PayInfo_Ex data)
    {
        if (itemObj == null || data == null)
        {
            return ;
        }
        UILabel nPriceLabel = null;
        UILabel nDiamondLabel = null;
        UILabel nDiamondLabel2 = null;
        UILabel nGoldLabel = null;

        GameObject mSingle = null;
        GameObject mDouble = null;

        UILabel nOffLabel = null;

        GameObject mOffObj = null;        

        GameObject mGiveObj = null;

        Utility.InitComponent<UILabel>("Label2", itemObj.transform, ref nPriceLabel);

        Utility.InitComponent<UILabel>("Label1/1/Label1", itemObj.transform, ref nDiamondLabel);
        Utility.InitComponent<UILabel>("Label1/2/Label1", itemObj.transform, ref nDiamondLabel2);
        Utility.InitComponent<UILabel>("Label1/2/Label2", itemObj.transform, ref nGoldLabel);

        Utility.InitComponent<UILabel>("Off/Label", itemObj.transform, ref nOffLabel);
        Utility.InitGameObject("Off", itemObj.transform, ref mOffObj);

        Utility.InitGameObject("Label1/1", itemObj.transform, ref mSingle);
        Utility.InitGameObject("Label1/2", itemObj.transform, ref mDouble);
        Utility.InitGameObject("Freegive", itemObj.transform, ref mGiveObj);


        if (nPriceLabel == null ||
            nDiamondLabel == null || nDiamondLabel2 == null ||
            nGoldLabel == null ||
            nOffLabel == null ||
            null == mOffObj || null == mSingle || null == mDouble ||
            null == mGiveObj)
        {
            Debug.LogError("ItemObj has null Obj");
            return;
		}

        nPriceLabel.text = data.nRMBPrice.Value.ToString();

        // If at most one of diamond and gold is nonzero, the single-line layout Label1/1 shows
        // whichever is nonzero: nDiamond 0 and nGold 500 writes 500 to that label. With both zero,
        // the label keeps its authored text. Only when both are nonzero is the two-line Label1/2
        // layout shown.
        if (data.nDiamond.Value == 0 || data.nGold.Value == 0 )
        {
            if (data.nDiamond.Value != 0)
                nDiamondLabel.text = data.nDiamond.Value.ToString();
            if (data.nGold.Value != 0)
                nDiamondLabel.text = data.nGold.Value.ToString();
            
            mSingle.SetActive(true);
            mDouble.SetActive(false);
        }
        else
        {
            // String ids 25 and 26 are format templates that take the amount as {0}. A null lookup
            // falls back to the bare number.
            string strDiamond = StringManager.Instance().GetStringData(25);
            string strGold = StringManager.Instance().GetStringData(26);

            if (strDiamond != null)
                nDiamondLabel2.text = string.Format(strDiamond, data.nDiamond.Value);
            else
            {
                nDiamondLabel2.text = data.nDiamond.Value.ToString();
            }

            if (strGold != null)
                nGoldLabel.text = string.Format(strGold, data.nGold.Value);
            else
            {
                nGoldLabel.text = data.nGold.Value.ToString();
            }
            mSingle.SetActive(false);
            mDouble.SetActive(true);
        }

        // Only string.Empty hides the Off badge; a null sRebate is not equal to string.Empty, so
        // it also shows the badge.
        if (string.Empty != data.sRebate)
        {
            nOffLabel.text = data.sRebate;
            mOffObj.SetActive(true);
        }
        else
        {
            mOffObj.SetActive(false);
        }

        // Freegive is switched on here when iGiveRole is nonzero and is not switched off anywhere
        // in this method.
        if (data.iGiveRole.Value != 0)
        {
            mGiveObj.SetActive(true);
        }  

        // Stores the ID and name on the item root so that OnBtnPays can read them back from the
        // clicked button's parent.
        PayNodeInfoUI goodsItem = itemObj.GetComponent<PayNodeInfoUI>();
        if (goodsItem != null)
        {
            goodsItem.InitGoodsInfo(data.nID, data.shopGoodsName);
        }
        else
        {
            Debug.LogError("goodsItem is not hang PayNodeInfoUI script");
        }
    }

    void Awake()
    {
        
    }

    /// <summary>
    /// Enter is reported here and exit in OnDestroy. If the panel is destroyed before Start runs,
    /// m_StatisticManager stays null and no exit is sent.
    /// </summary>
    void Start()
    {
        m_StatisticManager = StatisticManager.Instance();
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.RmbShop);
        }
        
    }

    void OnDestroy()
    {
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.RmbShop);
        }
        
    }

    /// <summary>
    /// Writes a new diamond amount into the balance label. The null guard covers calls made before
    /// OnInitUIObj found the label.
    /// </summary>
    void OnChangeRmb(uint nVale)
    {
        if (mRmbText != null)
        {
            mRmbText.text = nVale.ToString();
        }
    }
}
