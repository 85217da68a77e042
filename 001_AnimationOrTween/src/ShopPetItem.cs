/*
 * Drives one entry in the pet shop UI. InitData finds the buy button, the three price groups, the
 * name label and the icon under this transform, hides every price group, sets the labels to zero
 * and wires the buy click. ShowUI then parses the ShopData price and contents strings into
 * m_PriceList and m_ShopInfoList and fills in the layout for the shop type. OnBtnBuy later reads
 * the first entry of each list to check the item limit and compare the price with the currency
 * held. It then either opens payment or deducts the price and grants the item.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPetItem : MonoBehaviour
{
    GameObject m_BtnBuy;

    GameObject m_Price1;
    UILabel m_Price1Dia;
    UILabel m_Price1Rmb;

    GameObject m_Price2;
    UILabel m_Price2Diamond;

    GameObject m_Price3;
    UILabel m_Price3Gold;

    UILabel m_ULName;
    UISprite m_Icon;

    /// <summary>
    /// Set by InitData; ShowUI and OnBtnBuy both read it, and OnBtnBuy does nothing while it is
    /// null.
    /// </summary>
    ShopData m_ShopData = null;

    /// <summary>
    /// Rebuilt from m_strPriceList on each ShowUI. Index 0 is the price used for buying, and gift
    /// entries also read index 1.
    /// </summary>
    List<Price> m_PriceList = new List<Price>();

    List<ShopInfo> m_ShopInfoList = new List<ShopInfo>();

    /// <summary>
    /// One parsed price; the type stays gold unless a template is found for the currency ID.
    /// </summary>
    class Price
    {
        public int m_nPrice;
        public EItemType m_PriceType = EItemType.IT_MONEY_GOLD;
    }

    /// <summary>
    /// One parsed reward: the item ID and how many of it are granted.
    /// </summary>
    class ShopInfo
    {
        public int nID;
        public int nCount;
    }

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
        Utility.InitComponent<UISprite>("ItemIcon", transform, ref m_Icon);

        // If any lookup failed, the method returns before hiding prices or wiring the button, so
        // the entry keeps its scene layout and clicks do nothing.
        if (m_ShopData == null ||
            null == m_BtnBuy ||
            null == m_Price1 ||
            null == m_Price1Dia ||
            null == m_Price1Rmb ||
            null == m_Price2 ||
            null == m_Price2Diamond ||
            null == m_Price3 ||
            null == m_Price3Gold ||
            null == m_ULName ||
            null == m_Icon)
        {
            Debug.LogError(string.Format("-----InitObj fail,obj is null"));
            return;
        }

        // All three price groups start hidden; ShowUI turns on only the one that fits the shop
        // type and currency.
        m_Price1.SetActive(false);
        m_Price2.SetActive(false);
        m_Price3.SetActive(false);

        m_Price1Dia.text = "0";
        m_Price1Rmb.text = "0";
        m_Price2Diamond.text = "0";
        m_Price3Gold.text = "0";
        m_ULName.text = string.Empty;

        // Uses +=, so each further InitData call adds another handler to the same button.
        UIEventListener.Get(m_BtnBuy).onClick += OnBtnBuy;

        ShowUI(m_ShopData.m_ShopType);

    }

    /// <summary>
    /// Parses both strings first so the switch can index the lists. Gift entries need at least two
    /// prices and two rewards, and normal entries need at least one of each. Any other shop type
    /// leaves every price group hidden.
    /// </summary>
    private void ShowUI(ShopData.ShopType shoptype)
    {
        ParsePriceList(m_ShopData.m_strPriceList);
        ParseShopInfoList(m_ShopData.m_strShopList);

        switch (shoptype)
        {
            case ShopData.ShopType.SHOP_GIFT:
                {
                    m_Price1.SetActive(true);
                    m_Price1Dia.text = m_PriceList[0].m_nPrice.ToString();
                    m_Price1Rmb.text = m_PriceList[1].m_nPrice.ToString();

                    // Gift entries use a fixed icon sprite instead of one from the item template.
                    m_Icon.spriteName = "DJ5";
                    UISprite sp = null;
                    UISprite sp2 = null;
                    UILabel text = null;
                    UILabel text2 = null;
                    // These detail sprites and labels are looked up here rather than in InitData
                    // because only gift entries use them; if any is missing, the reward counts and
                    // icons are left unset.
                    Utility.InitComponent<UISprite>("Detail/Hudun", transform, ref sp);
                    Utility.InitComponent<UISprite>("Detail/Citie", transform, ref sp2);
                    Utility.InitComponent<UILabel>("Detail/HudunNm", transform, ref text);
                    Utility.InitComponent<UILabel>("Detail/CitieNm", transform, ref text2);
                    if (null == sp ||
                        null == sp2 ||
                        null == text ||
                        null == text2)
                    {
                        Debug.LogError(string.Format("-----Gift Find obj fail-----"));
                        return;
                    }

                    //奖励图标和数量
                    text.text = "X" + m_ShopInfoList[0].nCount.ToString();
                    text2.text = "X" + m_ShopInfoList[1].nCount.ToString();

                    // A missing template leaves that sprite unchanged, while the count above is
                    // still shown.
                    TemplateData t = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[0].nID);
                    if (t != null)
                    {
                        sp.spriteName = t.m_strImgID;
                    }

                    TemplateData t2 = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[1].nID);
                    if (t2 != null)
                    {
                        sp2.spriteName = t2.m_strImgID;
                    }
                }
                break;
            case ShopData.ShopType.SHOP_NORMAL:
                {
                    // A gold price, including one whose currency template was not found and so
                    // kept the gold default, uses the gold group; every other type uses the
                    // diamond group.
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

                    TemplateData t = ItemMgr.Instance().GetItemTemplateData(m_ShopInfoList[0].nID);
                    if (t != null)
                    {
                        // For example, a template named Bone with count 3 shows "Bone * 3".
                        // Without a template, the name stays empty and the icon is unchanged.
                        m_ULName.text = t.m_strName + " * " + m_ShopInfoList[0].nCount;
                        m_Icon.spriteName = t.m_strImgID;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Reads comma-separated "currencyID:amount" pairs. For "1001:50," the split gives "1001:50"
    /// and an empty string; the empty part is skipped, 1001 is looked up for its type, and 50
    /// becomes the price. Convert.ToInt32 throws on non-numeric parts, and a pair with no ':'
    /// throws on prices[1].
    /// </summary>
    private void ParsePriceList(string strPriceList)
    {
        // Cleared first so a repeated ShowUI does not append to the old entries.
        m_PriceList.Clear();
        string[] strPrices = strPriceList.Split(',');

        for (int i = 0; i < strPrices.Length; ++i)
        {
            if (strPrices[i].Equals(string.Empty) || strPrices[i].Equals(null))
            {
                continue;
            }

            Price price = new Price();
            string[] prices = strPrices[i].Split(':');

            TemplateData t = ItemMgr.Instance().GetItemTemplateData(System.Convert.ToInt32(prices[0]));
            if (t != null)
            {
                price.m_PriceType = t.m_EType;
            }

            price.m_nPrice = System.Convert.ToInt32(prices[1]);
            m_PriceList.Add(price);
        }
    }

    /// <summary>
    /// Uses the same comma and colon format as prices, but as "itemID:count" with no template
    /// lookup; "2001:3" adds ID 2001 with count 3.
    /// </summary>
    private void ParseShopInfoList(string shopinfoMessage)
    {
        m_ShopInfoList.Clear();
        string[] strShopinfos = shopinfoMessage.Split(',');

        for (int i = 0; i < strShopinfos.Length; ++i)
        {
            if (strShopinfos[i].Equals(string.Empty) || strShopinfos[i].Equals(null))
            {
                continue;
            }

            ShopInfo shopinfo = new ShopInfo();
            string[] shopinfoes = strShopinfos[i].Split(':');
            shopinfo.nID = System.Convert.ToInt32(shopinfoes[0]);
            shopinfo.nCount = System.Convert.ToInt32(shopinfoes[1]);

            m_ShopInfoList.Add(shopinfo);
        }
    }

    /// <summary>
    /// Only normal entries can be bought by clicking; gift entries return at once. Only the first
    /// price and the first reward are used.
    /// </summary>
    private void OnBtnBuy(GameObject obj)
    {
        if (m_ShopData == null)
        {
            return;
        }

        if (m_ShopData.m_ShopType != ShopData.ShopType.SHOP_NORMAL)
        {
            return;
        }

        //检查道具上限
        bool bRet = Master.Instance().GetPackage().CanBuy(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount);
        if (bRet == false)
        {
            return;
        }

        // Compares the price with the amount of that currency held. With a price of 50 and 40
        // held, the pay UI opens. With 50 held, the currency drops to 0, the reward count is
        // added, and both changes are reported to statistics.
        if (m_PriceList[0].m_nPrice > Master.Instance().GetPackage().GetItemCount(m_PriceList[0].m_PriceType))
        {
            OpenPayUI(m_PriceList[0].m_PriceType, m_PriceList[0].m_nPrice);
        }
        else//发放购买道具
        {
            Master.Instance().GetPackage().UpdateItemCount(m_PriceList[0].m_PriceType, -1 * m_PriceList[0].m_nPrice);
            Master.Instance().GetPackage().UpdateItemCount(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount);
            StatisticManager.Instance().ReportEvent_items(m_PriceList[0].m_PriceType, -1 * m_PriceList[0].m_nPrice, EStatGetWay.PetShopUse);
            StatisticManager.Instance().ReportEvent_items(m_ShopInfoList[0].nID, m_ShopInfoList[0].nCount, EStatGetWay.PetShopGet);
        }
    }

    /// <summary>
    /// RMB-priced items only log a configuration error here; other currencies open the general pay
    /// UI without passing the type or amount.
    /// </summary>
    private void OpenPayUI(EItemType priceType, int nPrice)
    {
        if (priceType == EItemType.IT_MONEY_RMB)
        {
            Debug.LogError(string.Format("宠物道具购买价格 配置错误!"));
        }
        else
        {
            PayMgr.Instance().OpenPayUI();
        }
    }

    /// <summary>
    /// Opens the pay UI only when the dialog closed with OK; any other result does nothing.
    /// </summary>
    private void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        if (dialogResult == DialogResult.OK)
        {
            PayMgr.Instance().OpenPayUI();
        }
    }
}
