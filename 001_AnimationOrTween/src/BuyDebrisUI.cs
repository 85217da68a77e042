/*
 * Shows a popup that asks the player to confirm buying mount debris with diamonds, and reports the
 * answer through the NoteCloseDebrisUI event before destroying itself. The opener calls InitData
 * with the mount id, debris count and price before Start runs. Start then wires up the child
 * widgets in Init, fills the labels and icon from those values, and logs the page entry to
 * statistics. Every button handler raises the event with the stored values and destroys the popup,
 * so the subscriber, not this class, spends diamonds and grants debris.
 */
using UnityEngine;

public class BuyDebrisUI : MonoBehaviour
{
    /// <summary>
    /// Generic four-argument callback. Here it is closed over bool, int, int, int to carry
    /// (confirmed, mount id, debris count, price).
    /// </summary>
    public delegate void MountItemNote<T, K, H, M>( T v, K k, H h, M m );
    public event MountItemNote<bool, int, int, int> NoteCloseDebrisUI;

    private GameObject m_ok;
    private GameObject m_cancel;
    private GameObject m_close;
    private UILabel m_diamondNum;
    private UILabel m_debrisNum;
    private UISprite m_icon;

    private int m_debrisValue;
    private int m_price;
    private int m_id;
    
    private StatisticManager m_StatisticManager;

    /// <summary>
    /// Looks up each widget by its path under this transform and returns false if any is missing.
    /// In that case no click handlers are attached and Start leaves the labels untouched.
    /// </summary>
    private bool Init()
    {
        Utility.InitGameObject("Camera/Panel/CloseButton", this.transform, ref m_close);
        Utility.InitGameObject("Camera/Panel/OkButton", this.transform, ref m_ok);
        Utility.InitGameObject("Camera/Panel/CancelButton", this.transform, ref m_cancel);
        Utility.InitComponent<UILabel>("Camera/Panel/Label1/Label", this.transform, ref m_diamondNum);
        Utility.InitComponent<UILabel>("Camera/Panel/Label2/Label", this.transform, ref m_debrisNum);
        Utility.InitComponent<UISprite>("Camera/Panel/Label2/Icon1", this.transform, ref m_icon);

        if (m_ok == null || m_cancel == null || m_close == null || m_diamondNum == null || m_debrisNum == null || m_icon == null)
        {
            return false;
        }

        UIEventListener.Get(m_ok).onClick += OnOK;
        UIEventListener.Get(m_close).onClick += OnClose;
        UIEventListener.Get(m_cancel).onClick += OnCancel;
        
        return true;
    }

    private void OnOK( GameObject obj )
    {
        // The diamond check here only chooses the path. For example, 30 diamonds against a price
        // of 50 opens the pay screen and reports false, so no purchase is made.
        if (Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND) < m_price)
        {
            OpenPayUI(EItemType.IT_MONEY_DIAMOND, m_price);
            if (NoteCloseDebrisUI != null)
            {
                NoteCloseDebrisUI(false, m_id, m_debrisValue, m_price);
            }
        }
        else
        {
            if (NoteCloseDebrisUI != null)
            {
                NoteCloseDebrisUI(true, m_id, m_debrisValue, m_price);
            }
            else
            {
                Debug.LogError("NoteCloseDebrisUI is null");
            }
        }

        // Deactivating first hides the popup at once, because Destroy only takes effect at the end
        // of the frame.
        this.gameObject.SetActive(false);
        Destroy(this.gameObject);
    }

    private void OpenPayUI(EItemType priceType, int nPrice)
    {
        // A price in IT_MONEY_RMB is logged as a configuration error; any other currency opens the
        // pay screen.
        if (priceType == EItemType.IT_MONEY_RMB)
        {
            Debug.LogError(string.Format("碎片价格配置有误"));
        }
        else
        {
            PayMgr.Instance().OpenPayUI();
        }
    }


    private void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        if (dialogResult == DialogResult.OK)
        {
            // 开启快捷购买
            PayMgr.Instance().OpenPayUI();
        }
    }

    private void OnCancel( GameObject obj )
    {
        if ( NoteCloseDebrisUI != null)
        {
            NoteCloseDebrisUI(false, m_id, m_debrisValue, m_price);
        }
        else
        {
            Debug.LogError("NoteCloseDebrisUI is null");
        }

        this.gameObject.SetActive(false);
        Destroy(this.gameObject);
        return;
    }

    private void OnClose( GameObject obj )
    {
        if (NoteCloseDebrisUI != null)
        {
            NoteCloseDebrisUI(false, m_id, m_debrisValue, m_price);
        }
        else
        {
            Debug.LogError("NoteCloseDebrisUI is null");
        }

        this.gameObject.SetActive(false);
        Destroy(this.gameObject);
        return;
    }
    /// <summary>
    /// Must run before Start, because Start copies these values into the labels and looks up the
    /// icon template by id.
    /// </summary>
    public void InitData(int id, int debrisNum, int price)
    {
        m_id = id;
        m_debrisValue = debrisNum;
        m_price = price;
    }
	// Use this for initialization
	void Start () 
    {
        if (Init() == true)
        {
            m_diamondNum.text = m_price.ToString();

            m_debrisNum.text = m_debrisValue.ToString();
            MountConfig_EX mount = MountManager.Instance().GetTemplate(m_id);

            if (mount != null)
            {
                // The template's prefab name is used as the sprite name. If no template matches
                // m_id, the icon keeps its default sprite.
                m_icon.spriteName = mount.sPrefabName;
            }
        }
        // Statistics are reported even when Init failed, so this enter event pairs with the exit
        // event in OnDestroy.
        m_StatisticManager = StatisticManager.Instance();
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.BuyMountDebris);
        }
	}

    void OnDestroy()
    {
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.BuyMountDebris);
        }
    }
}
