/*
 * Lazily created singleton that turns the item and shop database assets into lookup tables. When
 * not yet initialized, Start fetches ItemDatabase and ShopDatabase from LoadAssetManager and feeds
 * them to LoadItemDatabase and LoadShopDatabase, in that order. It releases each asset after its
 * load. Item templates are indexed both by ID and by item type, and the shop lists are copied into
 * the manager's own lists. Only LoadShopDatabase sets the initialized flag, so calling it before
 * Start makes Start skip the item load as well.
 */
using UnityEngine;
using System.Collections.Generic;


public class ItemMgr : MonoBehaviour
{
    static ItemMgr s_Instance = null;
    Dictionary<int, TemplateData> m_ItemTemplateDataList = new Dictionary<int, TemplateData>();
    Dictionary<EItemType, int> m_ItemTypeDic = new Dictionary<EItemType, int>();

    List<ShopData> m_ShopDataList = new List<ShopData>();
    List<ShopData> m_PetShopDataList = new List<ShopData>();

    bool m_bIsInitialized = false;
    SMS_PAY_TYPE mSmsItemPackGift = SMS_PAY_TYPE.ITEMPACKGIFT;

    public static ItemMgr Instance()
    {
        if( s_Instance == null )
        {
            // Created through KernelManager on first use and cached in s_Instance for later calls.
            s_Instance = KernelManager.Instance().AddKernel<ItemMgr>();
        }
        return s_Instance; 
    }
    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }
    public SMS_PAY_TYPE GiftSMS_PAY_TYPE
    { 
        get { return mSmsItemPackGift; }
    }
    public TemplateData GetItemTemplateData(int nID)
    {
        if (m_ItemTemplateDataList.ContainsKey(nID))
        { 
            return m_ItemTemplateDataList[nID];
        }
        Debug.LogError(string.Format("---Not find ID[{0}] Template Data!", nID));
        return null;
    }
    public int ItemType2ID(EItemType type)
    {
        int nID = 0;
        // TryGetValue leaves nID at 0 on a miss, so an unknown type logs an error and yields ID 0.
        if (m_ItemTypeDic.TryGetValue(type, out nID) == false)
        {
            Debug.LogError("didn't have ItemType " + type);
        }
        return nID;
    }

    public List<ShopData> GetShopDataList()
    {
        // Returns the manager's own list, so any change a caller makes alters the stored shop
        // data.
        return m_ShopDataList;
    }
    public List<ShopData> GetPetShopDataList()
    {
        return m_PetShopDataList;
    }

    public void LoadItemDatabase(ItemDataBase itemDB)
    {
        m_ItemTemplateDataList.Clear();
		foreach (var item in itemDB.m_Items)
        {
            // Add throws on a repeated m_nID. The type map below uses the indexer instead, so for
            // a repeated type the last template in the list wins.
            m_ItemTemplateDataList.Add(item.m_nID, item);
            m_ItemTypeDic[item.m_EType] = item.m_nID;
        }
    }
    public void LoadShopDatabase(ShopDataBase shopDB)
    {
        m_ShopDataList.Clear();
        m_PetShopDataList.Clear();
        m_ShopDataList.AddRange(shopDB.m_ShopDataList);
        m_PetShopDataList.AddRange(shopDB.m_PetShopDataList);
        mSmsItemPackGift = shopDB.mSmsItemPackGift;

        m_bIsInitialized = true;
        return;
    }

    // Use this for initialization
    void Start()
    {
        if (m_bIsInitialized == false)
        {
            ItemDataBase itemDB = LoadAssetManager.Instance().GetDataBaseObj("ItemDatabase") as ItemDataBase;
            LoadItemDatabase(itemDB);
            LoadAssetManager.Instance().ReleaseDBObj("ItemDatabase");

            //加载商店物品数据
            ShopDataBase shopDB = LoadAssetManager.Instance().GetDataBaseObj("ShopDatabase") as ShopDataBase;
            LoadShopDatabase(shopDB);
            LoadAssetManager.Instance().ReleaseDBObj("ShopDatabase");
        }
    }
}
