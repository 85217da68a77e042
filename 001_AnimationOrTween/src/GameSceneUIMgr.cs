using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//scene UI Create
//lifecycle:create and destroy with Game Scene

public class GameSceneUIMgr : MonoBehaviour
{
    /// <summary>
    /// Chooses whether ShowLoadingUI also turns on the stage tips of the loading screen.
    /// </summary>
    public enum LoadingUIShowType
    {
        LOADUI_SHOW_NORMAL = 0,
        LOADUI_SHOW_STAGE = 1,
    }

	private Game mGameScene = null;
    /// <summary>
    /// This field is static, unlike the other panels, so the loading screen registered through
    /// InitLoadIngUI is shared by every instance of this manager and is not reloaded here.
    /// </summary>
    static GameObject mLoadingUI = null;
    private GameObject mGameUI = null;
    private GameObject mDeathUI = null;
    private GameObject mPauseUI = null;
    private GameObject mShopUI = null;
    private GameObject mGameReportUI = null;
    private GameObject mUpCharUI = null;
    private GameObject mUpPetUI = null;
    private GameObject mGameShieldUI = null;
    private PetAddLifeTimer mPetAddLifeTimer = null;

    public static void InitLoadIngUI(GameObject ui)
    {
        mLoadingUI = ui;
    }

    /// <summary>
    /// Returns false and does nothing when no loading screen was registered. The stage tips are
    /// only switched on here, so a later NORMAL call leaves them in whatever state
    /// LOADUI_SHOW_STAGE set.
    /// </summary>
    public static bool ShowLoadingUI(LoadingUIShowType ShowType)
    {
        if(mLoadingUI != null)
        {
            if (ShowType == LoadingUIShowType.LOADUI_SHOW_STAGE)
            {
                LoadingUI _loadingUi = mLoadingUI.GetComponent<LoadingUI>();
                if(_loadingUi != null)
                {
                    _loadingUi.IsShowStageTips(true);
                }
            }	
	
            mLoadingUI.SetActive(true);

            return true;
        }

        return false;
    }

    public static void HideLoadingUI()
    {
        if (mLoadingUI != null)
        {
            mLoadingUI.SetActive(false);
        }
    }

    /// <summary>
    /// Stopping before starting keeps a second call from running a second load alongside the first,
    /// which would fetch the prefab twice and overwrite the field.
    /// </summary>
    public void OpenGameShieldUI()
    {
        if( mGameShieldUI == null )
        {
            StopCoroutine( "LoadGameShieldUI" );
            StartCoroutine( "LoadGameShieldUI" );
        }
    }

    public IEnumerator LoadGameShieldUI()
    {
        // The field is checked again here because it may have been set after the caller checked
        // it.
        if( mGameShieldUI != null )
        {
            yield break;
        }

        // The asset is loaded asynchronously under a key, and the GameObject is then fetched with
        // the same key. If the fetch returns null, the field stays null and a later Open call
        // tries again.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GameShieldUI"));

        mGameShieldUI = LoadAssetManager.Instance().GetGameObj("GameShieldUI");

        if (mGameShieldUI != null)
        {    
            mGameShieldUI.transform.position = new Vector3(0, 50, 0f);

            // The shield starts hidden; ShowGameShieldUI is what makes it visible.
            mGameShieldUI.SetActive(false);
        }
    }

    public void ShowGameShieldUI( bool bShow )
    {
        if (mGameShieldUI != null)
        {
            mGameShieldUI.SetActive(bShow);
        }
    }

    public void CloseGameShieldUI()
    {
        // Unity destroys the object at the end of the frame, and after that the field compares
        // equal to null, which lets OpenGameShieldUI load the shield again. Within the same frame
        // the field still reads as non-null.
        Destroy(mGameShieldUI);
    }

    public void LoadingGameUI()
	{
        if (mGameUI == null)
        {
            StopCoroutine("LoadGameUI");
            StartCoroutine("LoadGameUI");
        }
	}

    /// <summary>
    /// Returns null while GameUI is still loading or after it has been destroyed.
    /// </summary>
    public GameObject GetGameUI()
    {
        return mGameUI;
    }

    public void ShowGameUI3StarTips()
    {
        Debug.Log( string.Format("-----ShowGameUI3StarTips-----") );
        if( null == mGameUI )
        {
            return;
        }

        GameUI _ui = mGameUI.GetComponent<GameUI>();
        if( null != _ui )
        {
            _ui.Show3StarEndTips();
        }
    }

    public void ShowGameEndTips()
    {
        if (null == mGameUI)
        {
            return;
        }

        GameUI _ui = mGameUI.GetComponent<GameUI>();
        if (null != _ui)
        {
            _ui.ShowEndTips();
        }
    }

    /// <summary>
    /// Once loaded, the GameUI script gets this manager through InitData so it can call back into
    /// it. The panel is then placed at the origin and hidden until ShowGameUI(true) is called.
    /// </summary>
    public IEnumerator LoadGameUI()
    {
        if (mGameUI != null)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GameUI"));

        mGameUI = LoadAssetManager.Instance().GetGameObj("GameUI");

        if (mGameUI != null)
        {
            GameUI model = mGameUI.GetComponent<GameUI>();
            if(model != null)
            {
                 model.InitData(this);
            }
            else
            {
                Debug.LogError( string.Format("-----GameUI find MonoBehaviour:GameUI fail"));
            }

            mGameUI.transform.position = new Vector3(0f, 0f, 0f);

            mGameUI.SetActive(false);
        }
    }

    public void ShowGameUI(bool bShow)
    {
        if (mGameUI != null)
        {
            mGameUI.SetActive(bShow);
        }
    }

    /// <summary>
    /// Each call adds another PetAddLifeTimer component to the GameUI object, and the field keeps
    /// only the newest one, so StopPetAddLifeTimer and ResetPetAddLifeTimer act on that one alone.
    /// Nothing is added while GameUI is not loaded.
    /// </summary>
    public void ShowPetAddLifeTimer(ActionController action)
    {
        if (mGameUI != null)
        {
            mPetAddLifeTimer = mGameUI.AddComponent<PetAddLifeTimer>();
            mPetAddLifeTimer.Init(action);
        }
    }

    public void StopPetAddLifeTimer()
    {
        if (mPetAddLifeTimer != null)
        {
            mPetAddLifeTimer.Close();
        }
    }

    public void ResetPetAddLifeTimer()
    {
        if (mPetAddLifeTimer != null)
        {
            mPetAddLifeTimer.Reset();
        }
    }

    /// <summary>
    /// This does nothing when GameUI is not loaded, and it logs an error when the loaded object
    /// lacks its GameUI script.
    /// </summary>
    public void ShowGuideUI(GuideStepType eType)
    {
        if (null != mGameUI)
        {
            GameUI _ui = mGameUI.GetComponent<GameUI>();
            if (null == _ui)
            {
                Debug.LogError("Can't get 'GameUI' script on 'GameUI' node!");
                return;
            }

            _ui.ShowGuide(eType);
        }
    }

    public void CloseGameUI()
    {
        Destroy(mGameUI);
    }

    public void OpenGameOverUI()
    {
        if (null == mDeathUI)
        {
            StopCoroutine("LoadLevelOverUI");
            StartCoroutine("LoadLevelOverUI");
        }
    }

    /// <summary>
    /// Visibility is handed to the GameLevelOverUI script instead of calling SetActive, unlike
    /// ShowGameUI and ShowGameShieldUI.
    /// </summary>
    public void ShowGameOverUI(bool bShow)
    {
        if (mDeathUI != null)
        {
            GameLevelOverUI model = mDeathUI.GetComponent<GameLevelOverUI>();
            if (model != null)
            {
                model.ShowOverUIMessage(bShow);
            }
        }
    }

    public void CloseGameOverUI()
    {
        Destroy(mDeathUI);
    }

    /// <summary>
    /// Unlike GameUI, this panel stays active after it loads. It is placed at its own fixed
    /// position and given this manager through InitData.
    /// </summary>
    private IEnumerator LoadLevelOverUI()
    {
        if (mDeathUI != null)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GameLevelOverUI"));

        mDeathUI = LoadAssetManager.Instance().GetGameObj("GameLevelOverUI");

        if (mDeathUI != null)
        {
            mDeathUI.transform.position = new Vector3(0f, 10, -5);
            GameLevelOverUI model = mDeathUI.GetComponent<GameLevelOverUI>();
            if (model != null)
            {
                model.InitData(this);
            }
        }
    }

    /// <summary>
    /// This fills the same mDeathUI field as LoadLevelOverUI but from the GameOverUI prefab. Its
    /// DeathMessage script gets both the Game component and this manager.
    /// </summary>
    private IEnumerator LoadOverUI()
    {
        if (mDeathUI != null)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GameOverUI"));

        mDeathUI = LoadAssetManager.Instance().GetGameObj("GameOverUI");

        if (mDeathUI != null)
        {
            mDeathUI.transform.position = new Vector3(0f, 10, -5);
            DeathMessage model = mDeathUI.GetComponent<DeathMessage>();
            if (model != null)
            {
                model.InitData(mGameScene, this);
            }
        }
    }

	/// <summary>
	/// The game mode picks which report prefab is loaded. Both choices share mGameReportUI, so only
	/// one report can exist at a time.
	/// </summary>
	public void OpenGameReport()
	{
        if (null == mGameReportUI)
        {
            if (Master.Instance().CurGameMode == GameMode.GAME_MODE_STAGE)
            {
                StopCoroutine("DelayOpenLevelReportUI");
                StartCoroutine("DelayOpenLevelReportUI");
            }
            else
            {
                StopCoroutine("DelayOpenReport");
                StartCoroutine("DelayOpenReport");
            }
        }
	}

    private IEnumerator DelayOpenLevelReportUI()
    {
        if (null != mGameReportUI)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GameLevelReportUI"));

        mGameReportUI = LoadAssetManager.Instance().GetGameObj("GameLevelReportUI");

        if (null != mGameReportUI)
        {
            GameLevelReportUI model = mGameReportUI.GetComponent<GameLevelReportUI>();
            if (null != model)
            {
                // mGameScene comes from Awake and is null if no Game component sat on this object.
                model.InitData(mGameScene, this);
            }
        }
    }

	private IEnumerator DelayOpenReport()
    {
        if (null != mGameReportUI)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GameReportUI"));

        mGameReportUI = LoadAssetManager.Instance().GetGameObj("GameReportUI");

        if (null != mGameReportUI)
        {
            GameReportUI model = mGameReportUI.GetComponent<GameReportUI>();
            if (null != model)
            {
                model.InitData(mGameScene, this);
            }
        }
	}


    public void OpenUpCharUI()
    {
        if (null == mUpCharUI)
        {
            StopCoroutine("DelayOpenUpgradeUI");
            StartCoroutine("DelayOpenUpgradeUI");
        }
    }

    private IEnumerator DelayOpenUpgradeUI()
    {
        if (null != mUpCharUI)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("CharUpgradeUI"));

        mUpCharUI = LoadAssetManager.Instance().GetGameObj("CharUpgradeUI");

        if (mUpCharUI != null)
        {
            CharUpgradeUI model = mUpCharUI.GetComponent<CharUpgradeUI>();
            if (null != model)
            {
                // The upgrade panel is initialised with null rather than with the game scene or
                // this manager.
                model.InitData(null);
            }
 
            mUpCharUI.transform.position = new Vector3(0, 30, -15);
        }
    }



    /// <summary>
    /// When PetManager holds egg data, the collection report is shown first, and its check-pet
    /// button later opens the pet panel through HandleCheckPetBtnPressed. Otherwise the pet panel
    /// opens at once.
    /// </summary>
    public void OpenUpPetUI()
    {
        if (PetManager.Instance().mGetEggData != null)
        {
            StopCoroutine("LoadPetCollectionReportUI");
            StartCoroutine("LoadPetCollectionReportUI");
        }
        else
        {
            OpenPetUI();
        }
    }

    private void OpenPetUI()
    {
        if (null == mUpPetUI)
        {
            StopCoroutine("LoadPetUI");
            StartCoroutine("LoadPetUI");
        }
    }

    private IEnumerator LoadPetUI()
    {
        if (null != mUpPetUI)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("PetUI"));

        mUpPetUI = LoadAssetManager.Instance().GetGameObj("PetUI");

        if (mUpPetUI != null)
        {
            mUpPetUI.transform.position = new Vector3(0, 40, 0);
            PetUI model = mUpPetUI.GetComponent<PetUI>();

            //PET UI need open from game report ui.
            if((model != null) && (null != mGameReportUI))
            {
                model.Init(mGameReportUI.gameObject);
            }
        }
    }

    public void OpenBuyItemsUI()
    {
        if (null == mShopUI)
        {
            Debug.Log(string.Format("-----OpenBuyItemsUI-----"));
            StopCoroutine("LoadShopBuyUI");
            StartCoroutine("LoadShopBuyUI");
        }
    }

    private IEnumerator LoadShopBuyUI()
    {
        if (null != mShopUI)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("BuyItemsUI"));

        mShopUI = LoadAssetManager.Instance().GetGameObj("BuyItemsUI");

        if (mShopUI != null)
        {
            mShopUI.transform.position = new Vector3(0, 10, 0f);
            BuyItemsUI model = mShopUI.GetComponent<BuyItemsUI>();
            if(model != null)
            {
                // Setting this flag when the shop loads marks it as a panel that pauses the game.
                model.ISPauseGame = true;
            }
        }
    }

    /// <summary>
    /// If the shop is still loading, the pending load is stopped so the panel does not appear after
    /// it was asked to close.
    /// </summary>
    public void CloseBuyItemsUI()
    {
        if (null != mShopUI)
        {
            Destroy(mShopUI);
        }
        else
        {
            StopCoroutine("LoadShopBuyUI");
        }
    }

    /// <summary>
    /// The order of checks sets the priority between panels. An open or loaded shop blocks the
    /// pause panel entirely. An existing report restores the time scale to 1 and skips pausing.
    /// Otherwise the pause panel is either loaded or, if it already exists, reset through its
    /// GamePauseUI script.
    /// </summary>
    public void OpenPauseUI()
    {
        if (null != mShopUI)
        {
            return;
        }

        if (null != mGameReportUI)
        {
            Time.timeScale = 1;
            return;
        }

        if (null == mPauseUI)
        {
            StopCoroutine("LoadPauseUI");
            StartCoroutine("LoadPauseUI");
        }
        else
        {
            GamePauseUI gamePauseUI = mPauseUI.GetComponent<GamePauseUI>();
            if (null != gamePauseUI)
            {
                gamePauseUI.Reset();
            }
        }
    }

    private IEnumerator LoadPauseUI()
    {
        if (null != mPauseUI)
        {
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("PauseUI"));

        mPauseUI = LoadAssetManager.Instance().GetGameObj("PauseUI");

        if (mPauseUI != null)
        {
            mPauseUI.transform.position = new Vector3(0f, 20, -5);
        }
    }
    

    /// <summary>
    /// Looks up the Game component on this same GameObject. The report and death panels receive it
    /// through their InitData and Init calls.
    /// </summary>
    void Awake()
    {
        mGameScene = gameObject.GetComponent<Game>();
        if (mGameScene == null)
        {
            Debug.LogError(string.Format("GameSceneUIMgr find GameScene fail"));
        }
    }

    /// <summary>
    /// This load has no guard field and keeps no reference, so every call loads and wires up
    /// another copy of GetPetUI.
    /// </summary>
    private IEnumerator LoadPetCollectionReportUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("GetPetUI"));

        GameObject petUI = LoadAssetManager.Instance().GetGameObj("GetPetUI");
        if(   petUI != null)
        {
            petUI.transform.position = new Vector3(0, 70, 0);
            PetCollectionReportUI model = petUI.GetComponent<PetCollectionReportUI>();
            model.Init();
            // This subscription is what links the collection report to the pet panel: pressing its
            // button ends up in OpenPetUI.
            model.CheckPetBtnPressed += new DialogButtonOnClickEventHandler(HandleCheckPetBtnPressed);
        }
    }

    /// <summary>
    /// The dialog result and sender are ignored; any press opens the pet panel if it is not already
    /// loaded.
    /// </summary>
    void HandleCheckPetBtnPressed(DialogResult dialogResult, GameObject obj)
    {
        OpenPetUI();
    }

    public GameObject GetGameReportUI()
    {
        return mGameReportUI;
    }

    /// <summary>
    /// Returns whichever death panel was loaded into mDeathUI, or null before one loads.
    /// </summary>
    public GameObject GetDeathUI()
    {
        return mDeathUI;
    }
}
