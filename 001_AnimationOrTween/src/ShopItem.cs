/*
 * Displays one shop entry and handles buying it. InitData must be called first: it finds the child
 * widgets, resets them, subscribes the buy button, then calls ShowUI. ShowUI parses the price and
 * item strings from ShopData into lists and fills the widgets by shop type. OnBtnBuy checks that
 * the package can take the items and compares the first price with the player's balance. It either
 * deducts the price, grants the items and reports statistics, or opens a payment flow. A
 * successful SMS payment grants the gift items through an event subscription. Update polls the
 * owned count and replays a scale tween when it changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItem : MonoBehaviour
{
    /// <summary>
    /// One price entry. The type stays gold when the item template lookup fails.
    /// </summary>
    private class Price
    {
        public int m_nPrice = 0;
        public EItemType m_PriceType = EItemType.IT_MONEY_GOLD;
    }

    private class ShopInfo
    {
        public int nID = 0;
        public int nCount = 0;
    }

    /// <summary>
    /// Filled by ParsePriceList. Holds at most two entries of different types after parsing, and
    /// index 0 is always the price charged from the balance.
    /// </summary>
    List<Price> m_PriceList = new List<Price>();

    /// <summary>
    /// Filled by ParseShopInfoList. Normal shops read index 0; gift shops also read index 1, so
    /// gift data needs at least two entries.
    /// </summary>
    List<ShopInfo> m_ShopInfoList = new List<ShopInfo>();

    GameObject m_BtnBuy;

    GameObject m_Price1;
    UILabel m_Price1Dia;
    UILabel m_Price1Rmb;

    GameObject m_Price2;
    UILabel m_Price2Diamond;

    GameObject m_Price3;
    UILabel m_Price3Gold;

    UILabel m_ULName;

    GameObject m_Count;
    UILabel m_ULCount;

    UISprite m_Icon;
    TweenScale m_TwScale;
    UILabel mULIntro;

    ShopData m_ShopData = null;

    Master m_Master;
    /// <summary>
    /// Owned count of the first item, cached so that Update can tell when it changes.
    /// </summary>
    int nCount = 0;

    PayMgr mPayMgr;

    /// <summary>
    /// Every lookup must succeed; if any widget or the data is null, an error is logged and the
    /// button is not subscribed. That leaves m_Master null, so Update also does nothing.
    /// </summary>
    public void InitData(ShopData data)
    {
        m_ShopData = data;

        Utility.InitGameObject("BuyButton", transform, ref m_BtnBuy);
        Utility.InitGameObject("BuyButton/RMBandSMS", transform, ref m_Price1);
        Utility.InitComponent<UILabel>("BuyButton/RMBandSMS/Label", transform, ref m_Price1Dia);
        Utility.InitComponent<UILabel>("BuyButton/RMBandSMS/SMSPayText", transform, ref m_Price1Rmb);
        Utility.InitGameObject("BuyButton/RMB", transform, ref m_Price2);
        Utility.InitComponent<UILabel>("BuyButton/RMB/Label", transform, ref m_Price2Diamond);
        Utility.InitGameObject("BuyButton/Gold", transform, ref m_Price3);
        Utility.InitComponent<UILabel>("BuyButton/Gold/Label", transform, ref m_Price3Gold);

        Utility.InitComponent<UILabel>("Label", transform, ref m_ULName);
        Utility.InitGameObject("ItemCount", transform, ref m_Count);
        Utility.InitComponent<UILabel>("ItemCount/Text", transform, ref m_ULCount);
        Utility.InitComponent<UISprite>("ItemIcon", transform, ref m_Icon);
        Utility.InitComponent<TweenScale>("ItemCount", transform, ref m_TwScale);

        if (m_ShopData == null || null == m_BtnBuy || null == m_Price1 || null == m_Price1Dia || null == m_Price1Rmb || null == m_Price2 || null == m_Price2Diamond 
            || null == m_Price3 || null == m_Price3Gold || null == m_ULName || null == m_Count || null == m_ULCount || null == m_Icon || null == m_TwScale)
        {
            Debug.LogError(string.Format("-----InitObj fail,obj is null"));
            return;
        }

        m_Price1.SetActive(false);
        m_Price2.SetActive(false);
        m_Price3.SetActive(false);

        m_Price1Dia.text = "0";
        m_Price1Rmb.text = "0";
        m_Price2Diamond.text = "0";
        m_Price3Gold.text = "0";
        m_ULName.text = string.Empty;
        m_Count.SetActive(false);
        // The tween stays off until Update sees a count change, so nothing animates when the entry
        // first appears.
        m_TwScale.enabled = false;

        UIEventListener.Get(m_BtnBuy).onClick += this.OnBtnBuy;

        m_Master = Master.Instance();
        mPayMgr = PayMgr.Instance();

        ShowUI(m_ShopData.m_ShopType);
    }

    /// <summary>
    /// A gift with exactly two prices shows both on the combined panel and draws the two contained
    /// items' icons and amounts. With any other count it shows only the first price, on the gold or
    /// the other panel. Normal shops show the first price plus the first item's name, description
    /// and icon.
    /// </summary>
    void ShowUI(ShopData.ShopType shoptype)
    {
        ParsePriceList(m_ShopData.m_strPriceList);
        ParseShopInfoList(m_ShopData.m_strShopList);

        switch (shoptype)
        {
            case ShopData.ShopType.SHOP_GIFT:
                {
                    // After duplicate removal, two prices means two different currencies, such as
                    // a gold amount and an RMB amount.
                    if (m_PriceList.Count == 2)
                    {
                        m_Price1.SetActive(true);
                        m_Price1Dia.text = m_PriceList[0].m_nPrice.ToString();
                        m_Price1Rmb.text = m_PriceList[1].m_nPrice.ToString();
                        m_Icon.spriteName = "DJ5";

                        UISprite mULHudunIcon = null;
                        UISprite mULCitieIcon = null;
                        UILabel mULHudunNm = null;
                        UILabel mULCitieNm = null;
                        Utility.InitComponent<UISprite>("Detail/Hudun", transform, ref mULHudunIcon);
                        Utility.InitComponent<UISprite>("Detail/Citie", transform, ref mULCitieIcon);
                        Utility.InitComponent<UILabel>("Detail/HudunNm", transform, ref mULHudunNm);
                        Utility.InitComponent<UILabel>("Detail/CitieNm", transform, ref mULCitieNm);
                        
                        if(null == mULHudunIcon || null == mULCitieIcon || null == mULHudunNm || null == mULCitieNm)
                        {
                            Debug.LogError(string.Format("-----Gift Find obj fail-----"));
                            return;
                        }

                        // Reads shop info indexes 0 and 1 without checking, so gift data must list
                        // two items.
                        mULHudunNm.text = "X" + m_ShopInfoList[0].nCount.ToString();
                        mULCitieNm.text =  "X" + m_ShopInfoList[1].nCount.ToString();

                        TemplateData data1 = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[0].nID);
                        if(data1 != null)
                        {
                            mULHudunIcon.spriteName = data1.m_strImgID;
                        }

                        TemplateData data2 = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[1].nID);
                        if(data2 != null)
                        {
                            mULCitieIcon.spriteName = data2.m_strImgID;
                        }
                    }
                    else
                    {
                        m_Icon.spriteName = "DJ5";
                        // Any type other than gold, such as diamond or RMB, uses the diamond
                        // panel.
                        if (m_PriceList[0].m_PriceType == EItemType.IT_MONEY_GOLD)
                        {
                            m_Price3.SetActive(true);
                            m_Price3Gold.text = m_PriceList[0].m_nPrice.ToString();
                        }
                        else
                        {
                            m_Price2.SetActive(true);
                            m_Price2Diamond.text = m_PriceList[0].m_nPrice.ToString();
                        }
                        TemplateData data1 = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[0].nID);
                        if(data1 != null)
                        {
                            m_ULName.text = data1.m_strName;
                        }
                        nCount = m_Master.GetPackage().GetItemCount(m_ShopInfoList[0].nID);
                        m_ULCount.text = nCount.ToString();
                    }
                    break;
                }
            case ShopData.ShopType.SHOP_NORMAL:
                {
                    if (m_PriceList[0].m_PriceType == EItemType.IT_MONEY_GOLD)
                    {
                        m_Price3.SetActive(true);
                        m_Price3Gold.text = m_PriceList[0].m_nPrice.ToString();
                    }
                    else
                    {
                        m_Price2.SetActive(true);
                        m_Price2Diamond.text = m_PriceList[0].m_nPrice.ToString();
                    }

                    TemplateData templata = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[0].nID);
                    // The Intro label is optional; the description is written only when it exists.
                    Utility.InitComponent<UILabel>("Intro", transform, ref mULIntro);

                    if (templata != null)
                    {
                        m_ULName.text = templata.m_strName;
                        if (null != mULIntro)
                        {
                            mULIntro.text = templata.m_strDesc;
                        }

                        m_Icon.spriteName = templata.m_strImgID;
                    }

                    // Seeds nCount so that the first Update sees no change and plays no tween.
                    nCount = m_Master.GetPackage().GetItemCount(m_ShopInfoList[0].nID);
                    m_ULCount.text = nCount.ToString();
                    break;
                }
        }
    }

    /// <summary>
    /// Expects "id:amount" pairs separated by commas. For example, "10:500,20:6" gives two prices
    /// whose types come from the templates of items 10 and 20. Empty segments, such as one after a
    /// trailing comma, are skipped. A non-numeric part makes Convert.ToInt32 throw, and a segment
    /// without ':' throws when index 1 is read.
    /// </summary>
    void ParsePriceList(string strPriceList)
    {
        m_PriceList.Clear();
        string[] splitqouta = strPriceList.Split(',');
        for (int i = 0; i < splitqouta.Length; i++)
        {
            if (!splitqouta[i].Equals(string.Empty) && !splitqouta[i].Equals(null))
            {
                Price item = new Price();
                string[] tempPriceString = splitqouta[i].Split(':');
                TemplateData data = ItemMgr.Instance().GetItemTemplateData(System.Convert.ToInt32(tempPriceString[0]));
                if (data != null)
                {
                    item.m_PriceType = data.m_EType;
                }
                
                item.m_nPrice = System.Convert.ToInt32(tempPriceString[1]);
                m_PriceList.Add(item);
            }
        }

        //移除重复数据
        if(m_PriceList.Count == 2 && m_PriceList[1].m_PriceType == m_PriceList[0].m_PriceType)
        {
            m_PriceList.RemoveAt(1);
        }
    }

    /// <summary>
    /// Uses the same "id:count" comma format as the price list and skips empty segments. For
    /// example, "7:3,8:1" gives item 7 ×3 and item 8 ×1.
    /// </summary>
    void ParseShopInfoList(string shopinfoMessage)
    {
        m_ShopInfoList.Clear();
        string[] splitstr = shopinfoMessage.Split(',');
        for (int i = 0; i < splitstr.Length; i++)
        {
            if (!splitstr[i].Equals(string.Empty) && !splitstr[i].Equals(null))
            {
                ShopInfo item = new ShopInfo();
                string[] temp = splitstr[i].Split(':');
                item.nID = System.Convert.ToInt32(temp[0]);
                item.nCount = System.Convert.ToInt32(temp[1]);
                m_ShopInfoList.Add(item);
            }
        }
    }
    void OnBtnBuy(GameObject obj)
    {
        if(m_ShopData == null)
        {
            return;
        }
        // Each contained item must pass CanBuy; if either fails, nothing is charged.
        if(m_ShopData.m_ShopType == ShopData.ShopType.SHOP_GIFT)
        {
            bool bCanBuyHudun;
            bool bCanBuyCitie;

            bCanBuyHudun = Master.Instance().GetPackage().CanBuy(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount);
            bCanBuyCitie = Master.Instance().GetPackage().CanBuy(m_ShopInfoList[1].nID, m_ShopInfoList[1].nCount);
            if (!bCanBuyHudun || !bCanBuyCitie)
            {
                return;
            }

            // Affordability is judged only against the first price's currency. If the player is
            // short and a second price exists, payment opens in that second currency instead.
            if (m_PriceList[0].m_nPrice > Master.Instance().GetPackage().GetItemCount(m_PriceList[0].m_PriceType))
            {
                if (m_PriceList.Count == 2)
                {
                    OpenPayUI(m_PriceList[1].m_PriceType, m_PriceList[1].m_nPrice);
                }
                else
                {
                    OpenPayUI(m_PriceList[0].m_PriceType, m_PriceList[0].m_nPrice);
                }
            }
            else
            {
                //扣钱
                Master.Instance().GetPackage().UpdateItemCount(m_PriceList[0].m_PriceType, (-1) * m_PriceList[0].m_nPrice);
                //得到物品
                Master.Instance().GetPackage().UpdateItemCount(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount);
                Master.Instance().GetPackage().UpdateItemCount(m_ShopInfoList[1].nID, m_ShopInfoList[1].nCount);
                //统计相关
                StatisticManager.Instance().ReportEvent_items(m_PriceList[0].m_PriceType, (-1) * m_PriceList[0].m_nPrice, EStatGetWay.ShopUse);
                StatisticManager.Instance().ReportEvent_items(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount, EStatGetWay.ShopGet);
                StatisticManager.Instance().ReportEvent_items(m_ShopInfoList[1].nID, m_ShopInfoList[1].nCount, EStatGetWay.ShopGet);

                TemplateData data = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[0].nID);
                if (data != null)
                {
                    // The price is passed divided by 1000 with integer division, so 2500 becomes 2
                    // and 999 becomes 0.
                    StatisticManager.Instance().ReportGameEvent_OnGameShop(data.m_EType.ToString(), m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount, m_PriceList[0].m_nPrice / 1000);
                }
                data = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[1].nID);
                if (data != null)
                {
                    StatisticManager.Instance().ReportGameEvent_OnGameShop(data.m_EType.ToString(), m_ShopInfoList[1].nID, m_ShopInfoList[1].nCount, m_PriceList[0].m_nPrice / 1000);
                }
            }
        }
        else
        {
            bool bCanBuy = Master.Instance().GetPackage().CanBuy(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount);
            if(!bCanBuy)
            {
                return;
            }

            if (m_PriceList[0].m_nPrice > Master.Instance().GetPackage().GetItemCount(m_PriceList[0].m_PriceType))
            {
                OpenPayUI(m_PriceList[0].m_PriceType, m_PriceList[0].m_nPrice);
            }
            else
            {
                Master.Instance().GetPackage().UpdateItemCount(m_PriceList[0].m_PriceType, (-1) * m_PriceList[0].m_nPrice);
                Master.Instance().GetPackage().UpdateItemCount(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount);

                StatisticManager.Instance().ReportEvent_items(m_PriceList[0].m_PriceType, (-1) * m_PriceList[0].m_nPrice, EStatGetWay.ShopUse);
                StatisticManager.Instance().ReportEvent_items(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount, EStatGetWay.ShopGet);

                TemplateData data = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[0].nID);
                if (data != null)
                {
                    StatisticManager.Instance().ReportGameEvent_OnGameShop(data.m_EType.ToString(), m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount, m_PriceList[0].m_nPrice / 1000);
                }
            }
        }
    }

    /// <summary>
    /// RMB prices start SMS pay with the shop's gift pay type and wait for its result event. Other
    /// currencies open the general pay UI and grant nothing here.
    /// </summary>
    void OpenPayUI(EItemType priceType, int nPrice)
    {
        if (priceType == EItemType.IT_MONEY_RMB)
        {
            mPayMgr.OpenSMSPay(ItemMgr.Instance().GiftSMS_PAY_TYPE);
            IsListenShortLendPayResult(true);
        }
        else
        {
            PayMgr.Instance().OpenPayUI();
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
    /// Unsubscribes first, so each SMS payment is handled once. On success it grants shop info
    /// items 0 and 1 without deducting any balance, so it relies on gift data holding two items.
    /// </summary>
    void SMSPayMessageEvent(SMSPayResult result)
    {
        IsListenShortLendPayResult(false);
        if (result == SMSPayResult.SHORTLEND_OK)
        {
            Master.Instance().GetPackage().UpdateItemCount(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount);
            Master.Instance().GetPackage().UpdateItemCount(m_ShopInfoList[1].nID, m_ShopInfoList[1].nCount);

            StatisticManager.Instance().ReportEvent_items(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount, EStatGetWay.ShopGet);
            StatisticManager.Instance().ReportEvent_items(m_ShopInfoList[1].nID, m_ShopInfoList[1].nCount, EStatGetWay.ShopGet);
        }
    }

    /// <summary>
    /// Removing before adding leaves exactly one subscription, even when payment is opened several
    /// times. In C#, removing a handler that was never added does nothing.
    /// </summary>
    void IsListenShortLendPayResult(bool bListener)
    {
        if (bListener)
        {
            if (mPayMgr != null)
            {
                mPayMgr.SMSPayMessageEvent -= SMSPayMessageEvent;
                mPayMgr.SMSPayMessageEvent += SMSPayMessageEvent;
            }
        }
        else
        {
            if (mPayMgr != null)
            {
                mPayMgr.SMSPayMessageEvent -= SMSPayMessageEvent;
            }
        }
    }

    /// <summary>
    /// Runs every frame after a successful InitData. When the owned count differs from nCount, for
    /// example after a purchase moves it from 2 to 5, the label updates and the tween restarts from
    /// its beginning.
    /// </summary>
    void Update()
    {
        if(m_ShopData == null || null == m_Count || null == m_ULCount)
        {
            return;
        }
        if(m_Master == null)
        {
            return;
        }
        // Gift entries never show an owned count.
        if(m_ShopData.m_ShopType == ShopData.ShopType.SHOP_GIFT)
        {
            m_Count.SetActive(false);
        }
        else
        {
            m_Count.SetActive(true);
            int temp = m_Master.GetPackage().GetItemCount(m_ShopInfoList[0].nID);
            if(temp != nCount)
            {
                nCount = temp;
                m_ULCount.text = nCount.ToString();
                if (m_TwScale != null)
                {
                    m_TwScale.enabled = true;

                    m_TwScale.ResetToBeginning();
                }
            }
        }
    }

    /// <summary>
    /// Drops the SMS result subscription so the pay manager no longer holds this destroyed item.
    /// </summary>
    void OnDestroy()
    {
        IsListenShortLendPayResult(false);
    }
}
