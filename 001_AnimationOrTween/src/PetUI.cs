/*
 * Builds the pet gallery screen: pages of three pet items inside a centering scroll grid, with
 * page dots, left and right buttons, one viewport camera per pet, and milk and cheese counters.
 * The Start coroutine first checks the inspector references and reads the pet data. It then waits
 * for the PetItemUI prefab to load, clones the first page grid and page dot for each extra page,
 * and places each pet on page index/3 with its own camera. onCenter keeps m_CurrentFocusIndex,
 * which the paging buttons and SetPetCamera read. Dragging or button paging first turns every pet
 * camera off, then SetPetCamera runs on the items of the focused page. Counters refresh through a
 * package event subscribed in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetUI : MonoBehaviour
{
    // Pet数据库
    private PetList m_petList;
	/// <summary>
	/// Holds PetManager's live dictionary; its key enumeration order decides where each pet is
	/// placed.
	/// </summary>
	private Dictionary<int,PetData> m_petDataDic;
	
	// Pet滚动背景
	public UIGrid m_ScrollGrid;

    // 本页面的Gird
    public UIGrid m_PetGrid;

    //宠物收集页面的引用
    private GameObject mCollectReciver;

	// 滑动控制脚本
	public UICenterOnChild m_centerScript;

	// 左滑按钮
	public UIButton m_leftButton;
	
	// 右滑按钮
	public UIButton m_rightButton;
	
	// 边界指示点
	public UIGrid m_pageDotGrid;

    // 页码
    public UIToggle m_pageDot;
    
    // 宠物相机
    public UIViewport m_PetCamera;

    public UILabel m_milkNum;
    public UILabel m_cheeseNum;
    public UIButton m_AddMilkBtn;
    public UIButton m_AddCheeseBtn;
    public UIScrollView m_scorllView;
    private Package m_package;
	
	// 宠物和边界点列表信息（3个一组）
	private List<UIGrid> m_TempPetGrids = new List<UIGrid>();
	
	// 当前显示顺序
	private int m_CurrentFocusIndex = 0;
	
    /// <summary>
    /// Item IDs handed to the buy screen by the milk and cheese buttons; editable in the inspector.
    /// </summary>
    public int m_MilkId = 6;
    public int m_CheeseId = 7;
    
    // 相机列表
    List<UIViewport> m_PetCameras = new List<UIViewport>();
    StatisticManager m_StatisticManager;
	
	IEnumerator Start()
	{
		// Any missing reference stops setup before events are bound, leaving the screen
		// unpopulated.
		if( m_ScrollGrid == null 
			|| m_PetGrid == null 
			|| m_centerScript == null 
			|| m_leftButton == null 
			|| m_rightButton == null 
			|| m_pageDotGrid == null
			|| m_pageDot == null 
			|| m_PetCamera == null
            || m_milkNum == null
            || m_cheeseNum == null
            || m_AddMilkBtn == null
            || m_AddCheeseBtn == null
            || m_scorllView == null)
		{
			Debug.LogError("PetUI Init null Error");
			yield break;
		}
		
		
		// 获取基础数据
		m_petDataDic = PetManager.Instance().GetPetDataDic();
        m_petList = Master.Instance().GetPetList();
        m_package = Master.Instance().GetPackage();

        // OnEnable runs before Start, so m_package is normally set already; counters are filled
        // before the prefab load is awaited.
        OnPackageValueUpdate();

		// 加载预设Prefab
		yield return StartCoroutine( LoadAssetManager.Instance().LoadAssetAync("PetItemUI") );
		
		int num = m_petDataDic.Count;
		m_TempPetGrids.Clear();
		
		// 按钮状态初始化
		m_leftButton.gameObject.SetActive(num>3);
		m_rightButton.gameObject.SetActive(num>3);
		m_pageDotGrid.gameObject.SetActive(num>3);
		
		// 左右滑动按钮事件绑定
		UIEventListener.Get(m_leftButton.gameObject).onClick += OnLeftButton;
		UIEventListener.Get(m_rightButton.gameObject).onClick += OnRightButton;
		UIEventListener.Get(m_AddMilkBtn.gameObject).onClick += OnAddMilkButton;
		UIEventListener.Get(m_AddCheeseBtn.gameObject).onClick += OnAddCheeseButton;
		// Pet中心显示绑定
		m_centerScript.onCenter += onCenter;
		
		//依据宠物的数量，计算小宠物显示的列表格式
		for(int i = 1; i <= Mathf.CeilToInt(num/3f); i++)
		{	
			// 第一页为原始格式
			if( i == 1 )
			{	
				// For example, 7 pets give CeilToInt(7/3f) = 3 pages: page 1 reuses m_PetGrid and
				// two clones are made. The original m_pageDot stands for page 1, so one dot is
				// cloned per extra page.
				m_TempPetGrids.Add(m_PetGrid);
			}
			else
			{
				// 其他页依据第一页相同格式复制
				GameObject newGridObject = GameObject.Instantiate(m_PetGrid.gameObject) as GameObject;
				m_ScrollGrid.AddChild(newGridObject.transform);
				
				UIGrid grid = newGridObject.GetComponent<UIGrid>();
				m_TempPetGrids.Add(grid);
				
				newGridObject.transform.localScale = Vector3.one;
				
				
				// 复制页数标记
				GameObject newPageDot = GameObject.Instantiate(m_pageDot.gameObject) as GameObject;
				m_pageDotGrid.AddChild(newPageDot.transform);
				
				newPageDot.transform.localScale = Vector3.one;

			}
		}
		int index = 0;
        m_PetCameras.Clear();
		//依据宠物信息在每一页上创建出来小宠物
		foreach( int petid in m_petDataDic.Keys )
		{
			//页面上的小宠物
			GameObject petItemsUI = LoadAssetManager.Instance().GetGameObj("PetItemUI");
			// index/3 picks the page: pets 0-2 go to page 0, pets 3-5 to page 1, and so on.
			m_TempPetGrids[index/3].AddChild(petItemsUI.transform);
			index++;

			petItemsUI.transform.localScale = Vector3.one;
			// 小宠物相机显示
			UIViewport petViewPort = m_PetCamera;
            // The first pet uses m_PetCamera itself. Each later pet gets a clone shifted 5 units
            // further left per camera already added; for example, the third camera sits 10 units
            // left.
            if (m_PetCameras.Count == 0)
            {
                m_PetCameras.Add(m_PetCamera);
            }
            else
            {
                GameObject petCame = GameObject.Instantiate(m_PetCamera.gameObject) as GameObject;
                // Parented to this UI so that Destroy in CloseUI also removes the cloned cameras.
                petCame.transform.parent = transform;
                petCame.transform.position = m_PetCamera.transform.position + (5 * m_PetCameras.Count) * Vector3.left;
                petViewPort = petCame.GetComponent<UIViewport>();
                if (petViewPort != null)
                {
                    m_PetCameras.Add(petViewPort);
                    // index is already incremented here, so cameras from the fourth pet onward,
                    // which are off the first page, start disabled.
                    if (index > 3)
                    {
                        petViewPort.camera.enabled = false;
                    }
                }
            }
			// 小宠物相机视角切换
			PetItemUI petItemUi = petItemsUI.GetComponent<PetItemUI>();
			// A prefab instance without PetItemUI ends setup, so the remaining pets, the drag hook
			// and the page-enter report are all skipped.
			if( petItemUi != null)
			{	
				petItemUi.Init(m_petDataDic[petid],m_petList.GetPetInstanceData(petid), petViewPort, this);
			}
			else
			{
				Debug.LogError("PetItemUI null");
				yield break;
			}
		}

        // The drag hook and the statistics report are attached only after every pet item has been
        // built.
        m_scorllView.onDragStarted += OnDragStarted;
        m_StatisticManager = StatisticManager.Instance();
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.Pet);
        }
	}
	
    public void Init(GameObject reciever)
    {
        mCollectReciver = reciever;
    }
	
    // 去宠物收集页面
    public void GotoCollect()
    {
        // mCollectReciver must have been set by Init first; DontRequireReceiver avoids an error
        // when nothing handles the message.
        mCollectReciver.SendMessage("OnCollectPet", SendMessageOptions.DontRequireReceiver);
        CloseUI();
    }

    public void CloseUI()
    {
        // Restores hall finger swiping before the screen destroys itself.
        HallUI.ISListenerFingerSwipe(true);
        Destroy(this.gameObject);

        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.Pet);
        }
    }
    
    // 切换宠物显示
	private void OnLeftButton(GameObject obj)
	{
		//判断序列，可向前切换宠物顺序
		if( m_CurrentFocusIndex-1 >= 0 )
		{
			// Turns all pet cameras off before recentering; onCenter then runs SetPetCamera for
			// the new page.
			OnDragStarted();
			Transform changeFatherTransform = m_TempPetGrids[m_CurrentFocusIndex-1].transform;
			m_centerScript.CenterOn( changeFatherTransform );
		}
	}
  
    // 切换宠物显示  -> Shop宠物界面
    private IEnumerator LoadPetShopBuyUI(int itemID)
    {
        // Waits for the prefab to load before instantiating it; itemID chooses what the buy screen
        // offers.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("BuyPetItemsUI"));
        
		GameObject petShopUI = LoadAssetManager.Instance().GetGameObj("BuyPetItemsUI");
		if( petShopUI != null )
		{	
			petShopUI.transform.position = new Vector3(0f, 20f, 0f);

            BuyPetItemsUI model = petShopUI.GetComponent<BuyPetItemsUI>();
            model.Init(itemID);
		}
    }

    // -> 用奶ui
	private void OnAddMilkButton(GameObject obj)
	{
        // Stopping by name cancels a pending load started by either button, so only the latest
        // request builds a buy screen.
        StopCoroutine("LoadPetShopBuyUI");
        StartCoroutine( "LoadPetShopBuyUI" ,m_MilkId);
	}

    // -> 用奶酪 ui
	private void OnAddCheeseButton(GameObject obj)
	{
        StopCoroutine("LoadPetShopBuyUI");
        StartCoroutine("LoadPetShopBuyUI", m_CheeseId);
    }

    // 切换宠物显示
    void OnRightButton(GameObject obj)
	{
		//判断序列，可向后切换宠物顺序
		if( m_CurrentFocusIndex+1 < m_TempPetGrids.Count )
		{
			OnDragStarted();
			Transform changeFatherTransform = m_TempPetGrids[m_CurrentFocusIndex+1].transform;
			m_centerScript.CenterOn( changeFatherTransform );
		}
	}
	
	// 滚动容器的排序方式
	void onCenter(GameObject obj)
	{	
		//获得现有list中的index
		m_CurrentFocusIndex = m_TempPetGrids.FindIndex(item =>  item.gameObject == obj);
		
		//可前后滑动按钮的状态
		m_leftButton.gameObject.SetActive(m_CurrentFocusIndex > 0);
		// The right button hides on the last page and the left on the first; the page dot at the
		// same index is then selected.
		m_rightButton.gameObject.SetActive(m_CurrentFocusIndex < m_TempPetGrids.Count - 1);
		
		//小圆点显示处理
		m_pageDotGrid.GetChild(m_CurrentFocusIndex).GetComponent<UIToggle>().value = true;
		
		//宠物显示处理
		SetPetCamera();
	}
	
	// 小宠物的相机显示
    void SetPetCamera()
    { 		
		// 因为当页存在3个宠物，所以要显示对应个数宠物的CAMERA
		if( m_CurrentFocusIndex >= 0 && m_CurrentFocusIndex < m_TempPetGrids.Count )
		{	
			// Only the focused page is handled, up to its first three children.
			UIGrid grid = m_TempPetGrids[m_CurrentFocusIndex];
			List<Transform> childs = grid.GetChildList();
            for (int i = 0; i < 3; i++)
            {
                if (i < childs.Count )
                {   
                    PetItemUI item = childs[i].GetComponent<PetItemUI>();
                    if (item != null)
                    {
                        item.SetPetCamera();
                    }
                }
            }
		}
	}

    public void OnDragStarted()
    {
        // Disables every pet camera, including the original m_PetCamera.
        foreach (UIViewport uiViewport in m_PetCameras)
        {
            uiViewport.camera.enabled = false;
        }
    }

    void OnPackageValueUpdate()
    {
        if (m_package != null)
        {
            // Shows the current milk and cheese counts from the package.
            m_milkNum.text = m_package.GetItemCount(EItemType.IT_MONEY_MILK).ToString();
            m_cheeseNum.text = m_package.GetItemCount(EItemType.IT_MONEY_CHEESE).ToString();
        }
    }
    void OnEnable()
    {
        // The package is fetched on the first enable; the handler is added on every enable and
        // removed in OnDisable, so subscriptions stay balanced.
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

    void OnDisable()
    {
        if (m_package != null)
        {
            m_package.OnPackageValueUpdate -= OnPackageValueUpdate;
        }
    }
}
