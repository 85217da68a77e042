/*
 * Static rules popup: Start wires the close and OK buttons, and both simply destroy it.
 * WeeklyBattleUI then sees its stored reference as null and can open the popup again.
 */
using System.Net.Sockets;
using UnityEngine;

public class WeeklyBattleRuleUI : MonoBehaviour
{
	private GameObject mBtnClose;
    private GameObject mBtnOK;


    void OnBtnClose(GameObject obj)
    {
		Destroy(this.gameObject);
    }

	void OnBtnOK(GameObject obj)
	{
		Destroy(this.gameObject);
	}

    // Use this for initialization
    void Start()
    {
        Utility.InitGameObject("Camera/Panel/CloseButton", this.transform, ref mBtnClose);
        Utility.InitGameObject("Camera/Panel/OKButton", this.transform, ref mBtnOK);
        // With either button missing nothing is wired, and the popup has no way to close itself.
        if (null == mBtnClose || null == mBtnOK)
        {
            Debug.LogError(string.Format("-----WeeklyBattleRuleUI init fail, obj is null"));
            return;
        }
        UIEventListener.Get(mBtnClose).onClick += OnBtnClose;
        UIEventListener.Get(mBtnOK).onClick += OnBtnOK;
    }
}
