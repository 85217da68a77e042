/*
 * Shows one of three status tips above a thief, together with a background, and hides all of them
 * 2 seconds later. While any tip or the background is active, further requests are ignored, so
 * only one tip shows at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 小偷头上的提示
/// </summary>
public class ThiefTipsUI : MonoBehaviour 
{
    public GameObject m_tip1;
    public GameObject m_tip2;
    public GameObject m_tip3;
    public GameObject m_background;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ShowTips(Thief.ThiefStatus status)
    {
        if (HasNullElement())
        {
            return;
        }

        if (!IsAllHide())
        {
            return;
        }

        // Statuses other than these three show nothing, but the hide coroutine still starts.
        switch (status)
        {
            case Thief.ThiefStatus.THIEF_STATUS_ROB:
                m_tip1.SetActive(true);
                m_background.SetActive(true);
                break;
            case Thief.ThiefStatus.THIEF_STATUS_RUN_FAST:
                m_tip2.SetActive(true);
                m_background.SetActive(true);
                break;
            case Thief.ThiefStatus.THIEF_STATUS_CATCH:
                m_tip3.SetActive(true);
                m_background.SetActive(true);
                break;
            default:
                break;
        }

        StartCoroutine(HideTips());
    }

    IEnumerator HideTips()
    {
        // The wait uses scaled time, so hiding is delayed while timeScale is 0.
        yield return new WaitForSeconds(2.0f);
        m_tip1.SetActive(false);
        m_tip2.SetActive(false);
        m_tip3.SetActive(false);
        m_background.SetActive(false);
    }

    /// <summary>
    /// 因为控制脚本挂在父节点,可能有些为空
    /// </summary>
    /// <returns></returns>
    bool HasNullElement()
    {
        if (m_tip1 == null ||
        m_tip2 == null ||
        m_tip3 == null ||
            m_background == null)
        {
            Debug.LogError("ThiefTipsUI has null element");
            return true;
        }

        return false;
    }

    bool IsAllHide()
    {
        // activeSelf reads each object's own flag, so a tip counts as shown even when a parent is
        // inactive.
        if (m_tip1.activeSelf ||
        m_tip2.activeSelf ||
        m_tip3.activeSelf ||
            m_background.activeSelf)
        {
            return false;
        }

        return true;
    }
}
