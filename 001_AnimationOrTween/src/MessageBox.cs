/*
 * Keeps a single dialog manager. At Awake it loads the "GeneralDialogBox" asset once and keeps an
 * inactive copy. After that, each Show call creates a fresh dialog from the same asset name. Every
 * dialog is tracked in m_dlgList until a button click, DelTop or OnDestroy destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessageBox : MonoBehaviour
{
    private static MessageBox    s_Instance = null;

    private bool    m_bIsInitialized;
    private GameObject m_entity = null;
    private List<GameObject> m_dlgList = new List<GameObject>();

    private string m_UIname = "GeneralDialogBox";


    public static MessageBox Instance()
    {
        // Created through Loader.KernelManager on first use and then cached.
        if (s_Instance == null)
            s_Instance = Loader.KernelManager.Instance().AddKernel<MessageBox>();
        return s_Instance;
    }

    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    //-- text             提示框文本
    //-- handleMethod     点击按钮后执行的方法
    //-- msgBoxType       提示框的类型，如MESSAGE_BOX_ONE(一个按钮)、MESSAGE_BOX_TWO(两个按钮)
    //-- closeTime        提示框自动关闭时间，为0表示一致在(无自动关闭按钮)
    public void Show(string message)
    {
        Show(message,null,MessageBoxType.MESSAGE_BOX_ONE,0);
    }

    public void Show(string message, DialogButtonOnClickEventHandler handleMethod)
    {
        Show(message,handleMethod,MessageBoxType.MESSAGE_BOX_ONE,0);
    }

    public void Show(string message, DialogButtonOnClickEventHandler handleMethod, MessageBoxType msgBoxType)
    {
        Show(message, handleMethod, msgBoxType, 0);
    }

    public void Show(string message, DialogButtonOnClickEventHandler handleMethod, float closeTime)
    {
        Show(message, handleMethod, MessageBoxType.MESSAGE_BOX_ONE, closeTime);
    }

    public void Show(string message, DialogButtonOnClickEventHandler handleMethod, MessageBoxType msgBoxType, float closeTime)
    {
        // If this returns null, nothing is shown or tracked.
        GameObject dlgBox = LoadAssetManager.Instance().GetGameObj(m_UIname);
        if (dlgBox != null)
        {
            dlgBox.transform.position = new Vector3(20000, 20000, 0);
            m_dlgList.Add(dlgBox);
            MessageBoxUI mbui = dlgBox.GetComponent<MessageBoxUI>();
            if (mbui != null)
            {
                // The internal handler that untracks and destroys the dialog and the caller's
                // handleMethod are both subscribed on this dialog's MessageBoxUI.
                mbui.ButtonOnClickEvent += new DialogButtonOnClickEventHandler(Button_OnClick);
                mbui.HandleMethod += handleMethod;
                mbui.SetMessageBox(msgBoxType, message, closeTime);
            }
        }
    }

	public void Awake () {		
        StartCoroutine(LoadEntity());
	}
	
	public void OnDestroy () {
        // Destroys every dialog still alive and then the hidden copy, so none outlive the manager.
        for (int i = 0; i < m_dlgList.Count; ++i)
        {
            if (m_dlgList[i] != null)
                Destroy(m_dlgList[i] as Object);
        }

        m_dlgList.Clear();

        if (m_entity != null)
            Destroy(m_entity as Object);
	}

    public void DelTop()
    {
        // Takes the most recently shown dialog; with an empty list the index is -1 and the list
        // throws, so at least one dialog must be open.
        GameObject obj = m_dlgList[m_dlgList.Count - 1];

        if (obj != null)
        {
            m_dlgList.Remove(obj);
            Destroy(obj as Object);
        }
        else
        {
            Debug.LogError("get m_dlgList last obj is null");
        }
    }

    /////////////////////////////////////////
    // private methods

    //-- 加载Entity对象
    private IEnumerator LoadEntity()
    {
        //Loading resources
        if (m_entity == null)
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(m_UIname));
            m_entity = LoadAssetManager.Instance().GetGameObj(m_UIname);
            // The loaded copy survives scene loads and is kept inactive.
            Object.DontDestroyOnLoad(m_entity as Object);

            m_entity.SetActive(false);
        }

        // Reached only after the load coroutine has finished.
        m_bIsInitialized = true;
    }

    //-- 从box消息框中点击按钮后产生的事件，一般是取消此box消息框
    private void Button_OnClick(DialogResult dialogResult, GameObject obj)
    {
        Debug.Log("dialogResult = " + dialogResult);
        // Untracks and destroys the dialog whose button was clicked.
        m_dlgList.Remove(obj);
        Destroy(obj as Object);
    }
}
