/*
 * Keeps one waiting indicator. It is loaded from the "WaitingUI" asset when the component starts,
 * kept across scenes, and stays hidden until ShowUI turns it on or off.
 */
using UnityEngine;
using System.Collections;

public class ShowWaitUI : MonoBehaviour
{
    private static ShowWaitUI s_Instance = null;

    private bool m_bIsInitialized;
    private GameObject mWaitingUI = null;

    private string m_UIname = "WaitingUI";

    public static ShowWaitUI Instance()
    {
        if (s_Instance == null)
            s_Instance = Loader.KernelManager.Instance().AddKernel<ShowWaitUI>();
        return s_Instance;
    }

    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    public void ShowUI(bool bShow)
    {
        if (mWaitingUI != null)
            mWaitingUI.SetActive(bShow);
        else
        {
            Debug.LogError(string.Format("-----mWaitingUI is null!"));
        }
    }

    void Start()
    {
       // Runs the load once at Start; until it finishes, ShowUI logs an error instead of showing
       // anything.
       StartCoroutine("LoadWaitUI");
    }

    #region private
    private IEnumerator LoadWaitUI()
    {
        if (mWaitingUI == null)
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(m_UIname));
            mWaitingUI = LoadAssetManager.Instance().GetGameObj(m_UIname);

            if (mWaitingUI != null)
            {
                mWaitingUI.transform.position = new Vector3(0, 100, 0);
                mWaitingUI.SetActive(false);

                Object.DontDestroyOnLoad(mWaitingUI as Object);
            }
        }
        // Set after the load attempt even when no object came back, in which case ShowUI keeps
        // logging errors.
        m_bIsInitialized = true;
    }
    #endregion
}
