/*
 * Runs the mount management screen: a grid with one item per mount instance, gold and diamond
 * labels kept in step with Master, and the popups that items request. Start wires the widgets,
 * builds the grid, disables hall swipe input and records the selected mount. Only one popup can be
 * open at a time, tracked by m_isOpenMessageUI. The popups' close callbacks spend diamonds, update
 * MountManager and re-initialise the matching grid item, found by its object name. OnClose hands
 * the chosen mount's model back to the hall before destroying the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MounMaintUI : MonoBehaviour
{
    // button
    private GameObject m_closeBtn;
    private GameObject m_addGoldBtn;                        // 加金币
    private GameObject m_addDiamondBtn;                     // 加钻石

    // label
    private UILabel m_diamondNum;
    private UILabel m_goldNum;

    // Grid
    private UIGrid m_grid;

    //是否正在打开弹窗
    private bool m_isOpenMessageUI = false;

    //打开界面时选择的id mountid
    private int m_mountIDWhenOpenUI;

    private Master m_Master;
    
    private StatisticManager m_StatisticManager;

    /// <summary>
    /// Returns false if any widget is missing. In that case no click handlers are attached and
    /// Start skips the currency labels and the grid.
    /// </summary>
    bool InitPrefab()
    {
        Utility.InitGameObject("Camera/Panel/Close",this.transform,ref m_closeBtn);
        Utility.InitGameObject("Camera/Panel/Resource/Gold/AddButton",this.transform,ref m_addGoldBtn);
        Utility.InitGameObject("Camera/Panel/Resource/Diamond/AddButton",this.transform,ref m_addDiamondBtn);

        Utility.InitComponent<UILabel>("Camera/Panel/Resource/Diamond/Text",this.transform,ref m_diamondNum);
        Utility.InitComponent<UILabel>("Camera/Panel/Resource/Gold/Text",this.transform,ref m_goldNum);

        Utility.InitComponent<UIGrid>("Camera/ScrollView/PetUIGrid",this.transform,ref m_grid);


        if (m_closeBtn == null || m_addGoldBtn == null || m_addDiamondBtn==null || m_grid == null || m_diamondNum==null || m_goldNum==null)
        {
            return false;
        }

        UIEventListener.Get(m_closeBtn).onClick += OnClose;
        UIEventListener.Get(m_addGoldBtn).onClick += OnAddGold;
        UIEventListener.Get(m_addDiamondBtn).onClick += OnAddViamond;

        return true;
    }

    private void OnClose( GameObject obj )
    {
        GameObject kartModel = null;
        
        // A value of 0 here means no mount is selected when the screen closes.
        int iMountID = Master.Instance().GetPerpetualQuality().CurKartID;

        GameObject hallObj = GameObject.Find("Hall");
        Hall hall = null;
        HallUI hallui = null;
        if ( hallObj != null )
        {
            hall = hallObj.GetComponent<Hall>();
            if ( hall != null )
            {
                hallui = hall.GetHallUIScript();
                if (hallui != null)
                {                    
                    hallui.SetMountTipNum();
                }
            }
        }

        // There are three outcomes. With no mount selected, the hall's kart is cleared. With a
        // mount other than the one selected at open time, that item's model moves to the hall.
        // With the same mount as at open, the hall is left as it was.
        if (iMountID == 0)      // 从未选择坐骑出
        {
            if (hall != null)
            {
                hall.ChangeKart(null);
            }
        }
        else if (iMountID != m_mountIDWhenOpenUI)       // 选择了非初试坐骑出
        {
            // 找到当前ui中的模型，关闭自动旋转，隐藏ShowCamera
            MountItemUI ui;
            List<Transform> list = m_grid.GetChildList();
            if ( list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    ui = list[i].GetComponent<MountItemUI>() ;
                    // Grid items are named by mount id in InitGrid, so the name match finds the
                    // selected item. Its model is taken and the item's reference cleared before
                    // the model goes to the hall.
                    if ( ui != null && ui.gameObject.name ==iMountID.ToString())
                    {
                        kartModel = ui.GetModel();
                        ui.SetModel(null);
                        break;
                    }
                }
            }
            
            if ( hall != null )
            {
                if ( kartModel != null )
                {
                    Transform trans = kartModel.transform.FindChild("Model");

                    if ( trans != null )
                    {
                        CommonRotation rotation = trans.GetComponent<CommonRotation>();
                        if ( rotation != null )
                        {
                            // The preview rotation is reset to identity and stopped, so the model
                            // arrives in the hall in its neutral pose.
                            rotation.transform.localRotation = Quaternion.identity;
                            rotation.enabled = false;
                        }
                    }

                    // The preview camera is switched off and its render target detached, since the
                    // model no longer belongs to the grid item.
                    trans = kartModel.transform.FindChild("ShowCamera");
                    if ( trans != null )
                    {
                        trans.gameObject.SetActive(false);
                        Camera cameraCorp = trans.GetComponent<Camera>();
                        if ( cameraCorp != null )
                        {
                            cameraCorp.targetTexture = null;
                        }                        
                    }

                    // Every renderer in the model is moved to the Default layer before the model
                    // is handed to the hall.
                    Renderer[] myarray = kartModel.GetComponentsInChildren<Renderer>();
                    if ( myarray != null ) 
                    {
                        for (int i = 0; i < myarray.Length; ++i)
                        {
                            myarray[i].gameObject.layer = LayerMask.NameToLayer("Default");
                        }
                    }
                    hall.ChangeKart(kartModel.transform);
                }
                else
                {
                    Destroy(kartModel);
                }
            }           
        }
        

        this.gameObject.SetActive(false);

        Destroy(this.gameObject);

        // Re-enables the hall swipe input that Start turned off.
        HallUI.ISListenerFingerSwipe(true);

    }


    /// <summary>
    /// The gold and diamond add buttons both open the same pay screen.
    /// </summary>
    private void OnAddGold( GameObject obj )
    {
        PayMgr.Instance().OpenPayUI();
    }

    private void OnAddViamond( GameObject obj )
    {
        PayMgr.Instance().OpenPayUI();
    }

    /// <summary>
    /// Subscribed to Master.OnGoldOrDiamondNumChange in Start, so the labels refresh whenever
    /// either currency changes.
    /// </summary>
    public void ShowGoldAndDiamondNum()
    {
        m_diamondNum.text = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND).ToString();
        m_goldNum.text = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD).ToString();
    }


    //打开不足屏幕
    public void ItemNoteOpenNotEnoughUI( int id, int number, int needDiamondNum )
    {
        // Only one popup at a time: the flag is set here and cleared in the popup's close
        // callback, so requests that arrive while a popup is open are ignored.
        if (m_isOpenMessageUI == true)
        {
            return;
        }

        m_isOpenMessageUI = true;

        StartCoroutine(InitNotEnoughUI(id, number, needDiamondNum));
    }

    IEnumerator InitNotEnoughUI(int id, int number , int needDiamondNum)
    {
        // GetGameObj is called only after the asynchronous prefab load has completed.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("VehicleNotEnoughPiece"));

        GameObject obj = LoadAssetManager.Instance().GetGameObj("VehicleNotEnoughPiece");

        NotEnoughUI notEnoughUI = obj.GetComponent<NotEnoughUI>();

        if (notEnoughUI)
        {
            notEnoughUI.InitData(id, number, needDiamondNum);            
            // Subscribing here is what later clears m_isOpenMessageUI, through OnNotEnoughUIClose.
            notEnoughUI.CloseNotEnoughUI += OnNotEnoughUIClose;
        }
    }

    /// <summary>
    /// On confirmation, checks the balance again, deducts price diamonds, logs the spend under
    /// MountLevelUp, and levels the mount up without spending debris. It then re-initialises that
    /// mount's grid item. On a decline for id 0, the whole screen closes.
    /// </summary>
    public void OnNotEnoughUIClose(bool isOK, int id , int price)
    {

        if (isOK)
        {
            if ( Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND) < price )
            {                
                Debug.LogError("buyDebris not chack diamondNum");
            }
            else
            {
                Master.Instance().UpdateItemCount(EItemType.IT_MONEY_DIAMOND,-price);
                StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_DIAMOND, -price, EStatGetWay.MountLevelUp);
                MountManager.Instance().MountNotDebrisLevelUp(id);

                ///////////////////刷新界面
                MountItemUI ui;
                List<Transform> list = m_grid.GetChildList();
                if (list != null)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        ui = list[i].GetComponent<MountItemUI>();
                        if (ui != null && ui.gameObject.name.Equals(id.ToString()))
                        {
                            ui.InitData();
                        }
                    }
                }
            }
        }
        else
        {
            if (id == 0)
            {
                OnClose(this.gameObject);
            }
        }

        // Cleared on every outcome so that another popup can open.
        m_isOpenMessageUI = false;
    }

    //打开购买碎片界面
    public void ItemNoteOpenBuyDebrisUI( int id, int buyNum, int price )
    {
        if (m_isOpenMessageUI == true)  
        {
            return;
        }

        m_isOpenMessageUI = true;

        StartCoroutine(InitBuyDebrisUI(id, buyNum, price));
    }


    IEnumerator InitBuyDebrisUI( int id, int buyNum , int price)
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("VehicleBuyPiece"));

        GameObject obj = LoadAssetManager.Instance().GetGameObj("VehicleBuyPiece");

        BuyDebrisUI buyUI = obj.GetComponent<BuyDebrisUI>();

        if (buyUI)
        {
            buyUI.InitData(id, buyNum, price);
            buyUI.NoteCloseDebrisUI += OnBuyDebrisClose;
        }


    }

   /// <summary>
   /// Called by BuyDebrisUI with (confirmed, id, count, price). For example, 100 diamonds, price 40
   /// and count 5 leave 60 diamonds and add 5 debris to the mount, then its grid item is
   /// re-initialised to show the new count.
   /// </summary>
   public void OnBuyDebrisClose( bool isOK , int id, int buyNum, int price)
    {
        if (isOK)
        {
            int needNum = price;
            if (Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND) < needNum)
            {
                Debug.LogError("buyDebris not chack diamondNum");
            }
            else
            {
                Master.Instance().UpdateItemCount(EItemType.IT_MONEY_DIAMOND, -needNum);
                StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_DIAMOND, -needNum, EStatGetWay.BuyMountPiece);

                //购买碎片
                MountManager.Instance().AddDebris(id, buyNum);

                ///////////////////刷新界面
                MountItemUI ui;
                List<Transform> list = m_grid.GetChildList();
                if (list != null)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        ui = list[i].GetComponent<MountItemUI>();
                        if (ui != null && ui.gameObject.name.Equals(id.ToString()))
                        {
                            ui.InitData();
                        }
                    }
                }
            }
        }

        m_isOpenMessageUI = false;

    }



    /// <summary>
    /// Creates one VehicleItem per MountInstance, named by mount id so other handlers can find it
    /// by name. An item without MountItemUI ends the coroutine before the grid is repositioned.
    /// </summary>
    IEnumerator InitGrid()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("VehicleItem"));

        List<MountInstance> mountInstanceList = MountManager.Instance().GetMountInstanceList();

        if (mountInstanceList == null)
        {
            Debug.LogError("List<MountInstance> is null");
            yield break;
        }


        if (mountInstanceList.Count == 0)
        {
            yield break;
        }
        for (int i = 0; i < mountInstanceList.Count; ++i)
        {
            GameObject prefab = LoadAssetManager.Instance().GetGameObj("VehicleItem");
            if (prefab != null)
            {
                prefab.name = mountInstanceList[i].iMountID.ToString();

                m_grid.AddChild(prefab.transform);

                prefab.transform.localScale = Vector3.one;

                MountItemUI itemUI = prefab.GetComponent<MountItemUI>();

                if (itemUI != null)
                {
                    // These subscriptions route item requests to the selection and popup handlers
                    // below.
                    itemUI.OnSelectMount += OnItemSelectNote;
                    itemUI.OnOpenNotEnoughUI += ItemNoteOpenNotEnoughUI;
                    itemUI.NoteOpenDebrisUI += ItemNoteOpenBuyDebrisUI; 
                }
                else
                {
                    Debug.LogError("GetComponent<MountItemUI> result is null ");
                    yield break;
                }
            }
        }

        // Asks the grid to lay out the newly added children.
        m_grid.repositionNow = true;
    }
    

    /// <summary>
    /// Deselects every grid item except the one named id.
    /// </summary>
    public void OnItemSelectNote( int id)
    {
        MountItemUI ui;
        List<Transform> list = m_grid.GetChildList();
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                ui = list[i].GetComponent<MountItemUI>();
                if (ui != null && ui.gameObject.name != id.ToString())
                {
                    ui.CancelSelect();
                }
            }
        }
    }

    void Start()
    {
        if ( InitPrefab() )
        {
            ShowGoldAndDiamondNum();            
            StartCoroutine(InitGrid());
        }
        // Disables hall swipe input while this screen is open; OnClose turns it back on.
        HallUI.ISListenerFingerSwipe(false);
        
        m_Master = Master.Instance();
        if (m_Master != null)
        {
            m_Master.OnGoldOrDiamondNumChange += ShowGoldAndDiamondNum;
        }

        // Remembered so OnClose can tell whether the player switched mounts while the screen was
        // open.
        m_mountIDWhenOpenUI = Master.Instance().GetPerpetualQuality().CurKartID;

        m_StatisticManager = StatisticManager.Instance();
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.Mount);
        }
    }

    /// <summary>
    /// Unsubscribes from Master so the label refresh is no longer called on this destroyed screen,
    /// then logs the page exit.
    /// </summary>
    void OnDestroy()
    {
        if (m_Master != null)
        {
            m_Master.OnGoldOrDiamondNumChange -= ShowGoldAndDiamondNum;
        }

        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.Mount);
        }
    }
}
