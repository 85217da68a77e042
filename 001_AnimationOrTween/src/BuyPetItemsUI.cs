/*
 * Shows a two-slot pet shop popup for one item ID, and refreshes the gold and diamond labels
 * whenever the player's package reports a change. Init must be called to look up the children and
 * fill the slots, while OnEnable and OnDisable add and remove the package update subscription.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyPetItemsUI : MonoBehaviour {

    GameObject mBbnClose = null;
    GameObject mItem1 = null;
    GameObject mItem2 = null;
    Package m_package = null;
    UILabel mGold = null;
    UILabel mDiamond = null;

    List<GameObject> mItemsList = new List<GameObject>();

    void OnBtnClose(GameObject obj)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Keeps the shop entries whose m_strShopList has the given item ID before its first colon.
    /// Exactly two matches are required; otherwise the method logs and returns without filling the
    /// slots or labels.
    /// </summary>
    public void Init(int itemID)
    {
        Utility.InitGameObject("Camera/Panel/CloseButton", transform, ref mBbnClose);
        Utility.InitGameObject("Camera/Panel/Item1", transform, ref mItem1);
        Utility.InitGameObject("Camera/Panel/Item2", transform, ref mItem2);
        Utility.InitComponent<UILabel>("Camera/Panel/Gold/Text", transform, ref mGold);
        Utility.InitComponent<UILabel>("Camera/Panel/RMB/Text", transform, ref mDiamond);

        if (null == mBbnClose
            || null == mItem1
            || null == mItem2
            || null == mGold
            || null == mDiamond)
        {
            Debug.LogError(string.Format("-----BuyPetItemsUI init data fail, obj is null"));
            return;
        }

        UIEventListener.Get(mBbnClose).onClick += OnBtnClose;

        mItemsList.Add(mItem1);
        mItemsList.Add(mItem2);

        List<ShopData> petShopItemDataList = ItemMgr.Instance().GetPetShopDataList();
        List<ShopData> onePetShopItemDatalist = new List<ShopData>();

        for (int i = 0; i < petShopItemDataList.Count; i++)
        {
            string item = petShopItemDataList[i].m_strShopList;
            string[] tempStr = item.Split(new char[] { ':' });
            // System.Convert.ToInt32 throws if the text before the first colon is not an integer.
            // A string with no colon is parsed as a whole.
            int tempItemID = System.Convert.ToInt32(tempStr[0]);

            if (tempItemID == itemID)
            {
                onePetShopItemDatalist.Add(petShopItemDataList[i]);
            }
        }


        if (onePetShopItemDatalist.Count == 2)
        {
            ShopPetItem item1 = mItemsList[0].AddComponent<ShopPetItem>();
            item1.InitData(onePetShopItemDatalist[0]);
            ShopPetItem item2 = mItemsList[1].AddComponent<ShopPetItem>();
            item2.InitData(onePetShopItemDatalist[1]);
        }
        else
        {
            Debug.LogError("Pet shop data count != 2");
            return;
        }

        m_package = Master.Instance().GetPackage();
        // Fills the labels right away instead of waiting for the next package update event.
        OnPackageValueUpdate();
    }

	private void OnPackageValueUpdate()
    {
        if (m_package != null)
        {
            mGold.text = m_package.GetItemCount(EItemType.IT_MONEY_GOLD).ToString();
            mDiamond.text = m_package.GetItemCount(EItemType.IT_MONEY_DIAMOND).ToString();
        }
    }

    /// <summary>
    /// Fetches the package here if it is not set yet, so the subscription exists from the first
    /// enable. Both branches subscribe, and OnDisable removes the subscription.
    /// </summary>
    private void OnEnable()
    {
        if (m_package == null)
        {
            m_package = Master.Instance().GetPackage();
            m_package.OnPackageValueUpdate += OnPackageValueUpdate;
        }
        else
        {
            m_package.OnPackageValueUpdate += OnPackageValueUpdate;
        }   
    }

    private void OnDisable()
    {
        if (m_package != null)
        {
            m_package.OnPackageValueUpdate -= OnPackageValueUpdate;
        }
    } 
}
