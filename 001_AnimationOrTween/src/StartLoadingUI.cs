/*
 * Drives the startup loading screen. A progress bar moves one step forward each time a
 * LoadAssetManager reports that a database load finished. The bar jumps to full once LoadingOK is
 * called, and the screen then removes itself. Init must be called to subscribe to the load event,
 * and OnDestroy undoes that subscription. Before removal, if the stored database version differs
 * from the current app version, the new version is saved and a full-screen movie plays.
 */
using System;
using System.Collections;
using UnityEngine;


public class StartLoadingUI : MonoBehaviour 
{
	//成功提示对象
	public GameObject     mFirstRunText;
    //进度条对象
	private UIProgressBar  mUIProgress;
    //LoadingOK
    private bool bLoadingOK = false;


    //进度
    private int nProgress = 0;

    //进度数量
    float nValueMax = 20.0f;

    //LoadingAssetManager
    private LoadAssetManager m_LoadAssetManager = null;
    //LoadingOK
    public void LoadingOK()
    {
        bLoadingOK = true;
        // The flag is set before the coroutine starts, so any later UpdateProgress call fills the
        // bar instead of stepping it.
        StartCoroutine("DelayDestory");
    }
    IEnumerator DelayDestory()
    {
        // The stored version is overwritten just below, so the movie plays only on the first run
        // after the app version changes.
        if (Master.Instance().GetPerpetualQuality().DBAppVersion != Master.Instance().GetCommonAttribute().strVersion)
        {
            LocalDataBaseHandle.HandleMasterItem("Version", Master.Instance().GetCommonAttribute().strVersion);

            Debug.Log("开机动画场景");

            yield return StartCoroutine(WaitMoviePlay());
        }
        yield return new WaitForSeconds(0.2f);
        // The short wait before destroying gives the full bar time to show.
        UnityEngine.GameObject.Destroy(this.gameObject);
    }
    // Use this for initialization
    void Start () 
	{
        //初始化进度条
        Utility.InitComponent<UIProgressBar>("Camera/Panel/Progressbar", this.transform, ref mUIProgress);
        if (null == mUIProgress)
        {
            UnityEngine.Debug.LogError(string.Format("-----StartLoadingUI Init fail!"));
        }
        mUIProgress.value = 0.0f;
    }

    public void ShowFirstRunText()
    {
        if (mFirstRunText != null)
        {
            mFirstRunText.SetActive(true);
        }
    }

	public void Init(LoadAssetManager assetMananger)
	{
		m_LoadAssetManager = assetMananger;
		if(m_LoadAssetManager != null)
		{
			m_LoadAssetManager.OnLoadDBComplete += HandleOnLoadDBComplete;
		}
	}

	void HandleOnLoadDBComplete ()
	{
        UpdateProgress();
	}

	//更新进度
    public void UpdateProgress()
    {
        if (mUIProgress == null)
            return;

        if (bLoadingOK)
        {
            mUIProgress.value = 1;
        }
        else
        {
            nProgress++;
            // Each call adds one twentieth of the bar, so the fifth call shows 5 / 20 = 0.25.
            mUIProgress.value = nProgress*1.0f / nValueMax;
        }
    }

	void OnDestroy()
	{
		if(m_LoadAssetManager != null)
		{
			// Unsubscribing keeps the manager from calling back into this destroyed object.
			m_LoadAssetManager.OnLoadDBComplete -= HandleOnLoadDBComplete;
		}
	}
    IEnumerator WaitMoviePlay()
    {
        Debug.Log("Start");
        yield return StartCoroutine(PlayHandHeld());
        Debug.Log("End");
    }
    IEnumerator PlayHandHeld()
    {
        Handheld.PlayFullScreenMovie("StartAnimation.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
        yield return null;
    }
}
