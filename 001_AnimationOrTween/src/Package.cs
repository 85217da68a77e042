/*
 * Holds the player's items in memory, keyed by item ID, and writes each change made through
 * UpdateItemCount or DeleteItem to the local database. LoadingPackData runs once. It either takes
 * saved items, dropping any without a template, or builds the default set from
 * DefaultPackageDataList, which must be assigned first. Items whose type is IT_MONEY_PRICE or
 * lower stack freely, use Location -1 and take no slot. Other items take the lowest free slot
 * among 30 positions. UpdateItemCount is the entry point for gains and losses: it routes mount
 * debris to MountManager and raises OnPackageValueUpdate after any other change.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 包裹数据仅仅只是个容器数据，无需序列化。只需存储itemdata，从数据库读取数据时重新分配
/// </summary>
public class Package 
{
    private Dictionary<int, Item> m_ItemList = new Dictionary<int, Item>(); 

    private List<DefaultPackageData> mDefaultPackageDataList;
    private int m_PackageItemMax;
    private bool m_bLoadPackItemData;
    /// <summary>
    /// Raised only by UpdateItemCount for non-debris items. AddItem and DeleteItem do not raise it.
    /// </summary>
    public event PackageValueChange OnPackageValueUpdate;

    private bool ISLoadingPackData 
    {
        get    { return m_bLoadPackItemData; }
        set    { m_bLoadPackItemData = value; }
    }

    public List<DefaultPackageData> DefaultPackageDataList 
    {
        set { mDefaultPackageDataList = value; }
    }

    public int MaxPackageItemCount
    {
        get
        {
            return m_PackageItemMax;    
        }
        set
        {
            m_PackageItemMax = value;    
        }
    }

    /// <summary>
    /// An owned currency-type item can always be bought. Any other owned item is allowed only while
    /// its current count plus the purchase stays within MaxPackageItemCount: with a max of 99,
    /// holding 95 and buying 5 returns false. A new item needs a template and, unless it is
    /// currency, a free slot. An unknown ID returns false.
    /// </summary>
    public bool CanBuy(int nID, int iBuyValue)
    {
        //购买的东西已经在背包中
        if(m_ItemList.ContainsKey(nID))
        {
            //可堆叠
            if (m_ItemList [nID].EType <= EItemType.IT_MONEY_PRICE)
            {
                return true;
            }
            //不可堆叠
            if (iBuyValue + m_ItemList[nID].Count > MaxPackageItemCount)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        //购买的东西没有在背包中 判断背包空位数量是否足够
        else
        {
            TemplateData itemTemplateData = ItemMgr.Instance().GetItemTemplateData(nID);
            if (null != itemTemplateData)
            {
                if (itemTemplateData.m_EType <= EItemType.IT_MONEY_PRICE)
                {
                    return true;
                }

                //在背包中找个没用的位置
                if (-1 == PackageCanUsingMinLocation())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 获取背包中可用的最小位置，没有空位时返回-1
    /// </summary>
    public int PackageCanUsingMinLocation()
    {
        // The slot count is fixed at 30 here and does not depend on MaxPackageItemCount.
        List<int> allLocationList = new List<int>();
        for (int i = 0; i < 30; i++)
        {
            allLocationList.Add(i);
        }

        List<int> usedLocationList = new List<int>();
        foreach (var item in m_ItemList)
        {
            if (item.Value.Location != -1)
            {
                usedLocationList.Add(item.Value.Location);
            }
        }
        
        if(usedLocationList.Count == 30)
        {
            return -1;
        }

        // For example, used slots {0, 1, 3} leave {2, 4, …, 29}, and 2 is returned.
        for (int i = 0; i < usedLocationList.Count; i++)
        {
            if (allLocationList.Contains(usedLocationList[i]))
            {
                allLocationList.Remove(usedLocationList[i]);
            }
        }

        if (allLocationList.Count > 0)
        {
            return allLocationList[0];
        }

        return -1;
    }

    /// <summary>
    /// AddItem replaces an existing entry and never touches the database.
    /// </summary>
    public void AddItem(int nID, Item data)
    {
        if (m_ItemList.ContainsKey(nID))
        {
            m_ItemList[nID] = data;
        }
        else
        {
            m_ItemList.Add(nID, data);
        }
    }

    /// <summary>
    /// The database row is deleted before the in-memory entry. Unknown IDs are ignored.
    /// </summary>
    public void DeleteItem(int nID)
    {
        if(m_ItemList.ContainsKey(nID))
        {
            LocalDataBaseHandle.HandlePackageItem(m_ItemList[nID], SQLHandle.Delete);
            m_ItemList.Remove(nID);
        }
    }


    public Item GetItem(int nID)
    {
        return (m_ItemList.ContainsKey(nID))? m_ItemList[nID] : null;
    }

    public int GetItemCount(int nID)
    {
        return (m_ItemList.ContainsKey (nID)) ? m_ItemList [nID].Count : 0;
    }

    /// <summary>
    /// Returns the count of the first entry of that type in dictionary order, or 0 if no entry has
    /// it.
    /// </summary>
    public int GetItemCount(EItemType moneyType)
    {
        foreach(var item in m_ItemList)
        {
            if(item.Value.EType == moneyType)
            {
                return item.Value.Count;
            }
        }
        return 0;
    }

    public void UpdateItemCount(EItemType itemType, int nAddValue)
    {
        // An ID of 0 from ItemType2ID is treated as no such item, and nothing changes.
        int nItemID = ItemMgr.Instance().ItemType2ID(itemType);
        if (0 != nItemID)
        {
            UpdateItemCount(nItemID, nAddValue);
        }
    }


    public void UpdateItemCount(int nID, int nAddValue)
    {
        TemplateData item_template = ItemMgr.Instance().GetItemTemplateData(nID);
        if (null == item_template)
        {
            Debug.LogError("get itemTemplateData fail");
            return;
        }
        //如果是马车碎片
        if (item_template.m_EType == EItemType.IT_MOUNT_DEBRIS)
        {
            // Debris is passed to MountManager under the template's m_nValue1. It is never stored
            // in the package and raises no event.
            MountManager.Instance().AddDebris(item_template.m_nValue1, nAddValue);
        }
        else
        {
            if (m_ItemList.ContainsKey(nID))
            {
                // Counts change by nAddValue with no clamping. An entry that reaches zero stays in
                // the dictionary.
                m_ItemList[nID].Count += nAddValue;
                LocalDataBaseHandle.HandlePackageItem(m_ItemList[nID],SQLHandle.Update);
            }
            else
            {
                Item newItem = new Item();
                newItem.UID = nID;
                newItem.EType = item_template.m_EType;
                // The slot is chosen before this item is added, so it never collides with its own
                // entry.
                newItem.Location = (newItem.EType <= EItemType.IT_MONEY_PRICE) ? -1 : PackageCanUsingMinLocation();
                newItem.Count = nAddValue;
                AddItem(nID, newItem);
				LocalDataBaseHandle.HandlePackageItem(newItem,SQLHandle.Insert);
            }
            if (null != OnPackageValueUpdate)
            {
                OnPackageValueUpdate();
            }
        }
    }

    public void LoadingPackData()
    {
        // Once loading has completed, later calls return at once.
        if(ISLoadingPackData)
        {
            return;
        }

        List<Item> localItemList = LocalDataBaseHandle.LoadPackageFromDB();
        if (localItemList.Count > 0)
        {
            ParseHavePackData(localItemList);
        }
        else
        {
            ParseDefaultBackpackData();
        }
        ISLoadingPackData = true;
    }

    //新建角色初次载入存储到默认背包数据
    private void ParseDefaultBackpackData()
    {
        m_ItemList.Clear();
        List<Item> saveItem = new List<Item>();
        // Each default's slot is chosen from items added earlier in this loop, so the first two
        // non-currency defaults get slots 0 and 1. IDs in the default list must be distinct,
        // because Dictionary.Add throws on a repeated key.
        foreach (var itemNode in mDefaultPackageDataList)
        {
            TemplateData item_template = ItemMgr.Instance().GetItemTemplateData(itemNode.iID);
            if(null != item_template)
            {
                Item tmpitem = new Item();
                tmpitem.UID = itemNode.iID;
                tmpitem.EType = item_template.m_EType;
                //不占背包格子的道具位置默认给-1
                if (tmpitem.EType <= EItemType.IT_MONEY_PRICE)
                {
                    tmpitem.Location = -1;
                }
                else
                {
                    tmpitem.Location = PackageCanUsingMinLocation();
                }
                tmpitem.Count = itemNode.iCount;
                m_ItemList.Add(tmpitem.UID, tmpitem);
                saveItem.Add(tmpitem);
            }
        }
        if(saveItem.Count > 0)
        {
            // All defaults are written in one batch insert.
            LocalDataBaseHandle.UpdatePackageItems(saveItem, SQLHandle.Insert);
        }
    }

    //从数据库中初始化背包数据
    private void ParseHavePackData(List<Item> data)
    {
        m_ItemList.Clear();
        foreach (var itemNode in data)
        {
            TemplateData item_template = ItemMgr.Instance().GetItemTemplateData(itemNode.UID);
            if(null != item_template)
            {
                // Item types are refreshed from current templates. Saved items that no longer have
                // a template are deleted from the database.
                itemNode.EType = item_template.m_EType;
                m_ItemList.Add(itemNode.UID, itemNode);
            }
            else
            {
                LocalDataBaseHandle.HandlePackageItem(itemNode, SQLHandle.Delete);
            }
        }
    }

    //默认道具表元素结构
    private class DefaltItem
    {
        public int nID;                                        //物品ID
        public int nNO;                                        //持有数量
    }

    private class LocalItem
    {
        public int nID;                                        //物品ID
        public int nPos = -1;                                  //存放位置
    }
}
