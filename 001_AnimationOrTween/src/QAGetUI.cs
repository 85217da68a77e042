/*
 * Shows a received item's icon and amount in a popup, and hides the popup when its OK button is
 * clicked.
 */
using UnityEngine;

public class QAGetUI : MonoBehaviour {
    UISprite mItemIcon;
    UILabel mItemNum;
    GameObject mOK;

    /// <summary>
    /// Call this after Awake. It does nothing if the icon was not found, and it logs an error if
    /// the item ID has no template.
    /// </summary>
    public void SetData(int ItemID, int Num)
    {
        if(mItemIcon == null)
        {
            return;
        }
        TemplateData itemData = ItemMgr.Instance().GetItemTemplateData(ItemID);
        if (itemData == null)
        {
            Debug.LogError("TemplateData == null");
            return;
        }
        mItemIcon.spriteName = itemData.m_strImgID;
        mItemNum.text = Num.ToString();
    }

    void Awake()
    {
        Utility.InitComponent<UISprite>("Camera/Panel/Icon", transform, ref mItemIcon);
        Utility.InitComponent<UILabel>("Camera/Panel/Num", transform, ref mItemNum);

        Utility.InitGameObject("Camera/Panel/OkButton", transform, ref mOK);
        if (mOK == null)
        {
            return;
        }

        // Hides the popup instead of destroying it, so it can be shown again with new data.
        UIEventListener.Get(mOK).onClick += OnButtonClose;
    }

    void OnDestroy()
    {
        UIEventListener.Get(mOK).onClick -= OnButtonClose;
    }

    // Use this for initialization
    void Start () {
	
	}

    void OnButtonClose(GameObject obj)
    {
        gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
