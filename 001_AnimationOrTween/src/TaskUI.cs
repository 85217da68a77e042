/*
 * Shows the live task progress of the current mission in the game HUD: star count, task value and
 * a progress bar. Start checks the inspector references, sets the icon from the first task of
 * either the stage mission or the weekly battle reward data, and fetches the TaskProgress object.
 * Each Update advances that object, reads the current star, value and percent from it, and passes
 * them to ShowTaskProgress. ShowTaskProgress plays a sound and raises CurMissionStarsChangeEvent
 * when the star count changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskUI : MonoBehaviour
{
    public UIProgressBar m_progressBar;               //进度条
    public UILabel m_label;                           //显示任务值的label
    public UISprite m_Icon;
    public GameObject m_star1;                         //一星燃烧效果
    public GameObject m_star2;
    public GameObject m_star3;
    public GameObject m_3StarTip;

    private int m_currentStar;                         //当前颗星星
    private int m_currentValue;                        //当前任务值
    private float m_currentRate;                        //当前完成进度
    private TaskProgress m_TaskData;                       //进度数据数据
    /// <summary>
    /// Set once the three-star tip is shown, so the tip and the three-star event happen once per
    /// component lifetime.
    /// </summary>
    bool m_bShow3StarTips;

    public event CurMissionStarsChange CurMissionStarsChangeEvent;

    /// <summary>
    /// Starts at -1 so the first frame at 1 or 2 stars counts as a change.
    /// </summary>
    int nCurStar = -1;

    //显示进度
    void ShowTaskProgress(int iStar, int iValue, float fPercent)
    {
        //显示星星
        ShowStar(iStar);

        //显示当前值
        m_label.text = iValue.ToString();

        //显示进度条
        m_progressBar.value = fPercent / 100.0f;
    }
    //显示星星
    void ShowStar(int iStar)
    {
        // Only the effect for the current count is switched on, and nothing here switches one off:
        // a jump from 0 straight to 2 lights star 2 without star 1, and a count of 0 changes
        // nothing.
        switch (iStar)
        {
            case 0:
                break;
            case 1:
                if (nCurStar != iStar)
                {
                    AudioMgr.Instance().PlaySoundEffect(AudioType.AD_GAMEUI_STAR);
                    if (CurMissionStarsChangeEvent != null)
                    {
                        CurMissionStarsChangeEvent(1);
                    }
                }
                m_star1.SetActive(true);
                break;
            case 2:
                if (nCurStar != iStar)
                {
                    AudioMgr.Instance().PlaySoundEffect(AudioType.AD_GAMEUI_STAR);

                    if (CurMissionStarsChangeEvent != null)
                    {
                        CurMissionStarsChangeEvent(2);
                    }
                }
                m_star2.SetActive(true);
                break;

            case 3:
                // At three stars the sound plays on each change to 3, while the tip and the event
                // are guarded by m_bShow3StarTips rather than by nCurStar.
                if (nCurStar != iStar)
                {
                    AudioMgr.Instance().PlaySoundEffect(AudioType.AD_GAMEUI_STAR);
                    
                }
                m_star3.SetActive(true);
                if (!m_bShow3StarTips)
                {
                    StartCoroutine("DelayShow3StarTips");
                        if (CurMissionStarsChangeEvent != null)
                        {
                            CurMissionStarsChangeEvent(3);
                        }
                    
                    m_bShow3StarTips = true;
                }
                break;
            default:
                break;
        }
        nCurStar = iStar;
    }

    private IEnumerator DelayShow3StarTips()
    {
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_STAGE3STARS);
        m_3StarTip.SetActive(true);
        // The tip stays up for 2 seconds of scaled time before it is hidden.
        yield return new WaitForSeconds(2f);
        m_3StarTip.SetActive(false);
    }

    void Start()
    {
        if (null == m_progressBar)
        {
            Debug.LogError("m_progressBar is null");
            return;
        }

        if (null == m_label)
        {
            Debug.LogError("m_label is null");
            return;
        }

        // Any missing reference ends Start early, before the icon is set.
        if (null == m_star1 || null == m_star2 || null == m_star3
            || null == m_Icon || null == m_3StarTip)
        {
            Debug.LogError("m_star is null");
            return;
        }
        m_3StarTip.SetActive(false);

        //根据当前关卡读取一星任务值，设置icon
        int iMissionID = Master.Instance().CurMissionID;
        MissionConfig missionConfig = MissionManager.Instance().GetMissionConfig(iMissionID);
        if (null == missionConfig)
        {
            Debug.LogError(string.Format("-----Find MissionConfig [{0}] fail", iMissionID));
            return;
        }
        TaskConfig taskConfig = null;
        // Outside stage mode, the first task comes from the weekly battle reward data instead of
        // the mission config.
        if (Master.Instance().CurGameMode == GameMode.GAME_MODE_STAGE)
        {
            taskConfig = TaskManager.Instance().GetTaskConfig(missionConfig.iFirstTaskID);
        }
        else
        {
            taskConfig = TaskManager.Instance().GetTaskConfig(WeekBattleMgr.Instance().GetWeekBattleRewardData().iFirstTaskID);
        }
        if (taskConfig != null)
        {
            m_Icon.spriteName = taskConfig.sTaskIcon;
        }
        //设置初始值
        m_currentStar = 0;
        m_currentValue = 0;
        m_currentRate = 0.0f;

        //获取任务进度数据
        m_TaskData = Master.Instance().GetTaskProgress();
    }

    void Update()
    {
        // If the progress object was not ready in Start it is fetched here, and display begins on
        // the following frame.
        if (null == m_TaskData)
        {
            //获取任务进度数据
            m_TaskData = Master.Instance().GetTaskProgress();
            return;
        }

        m_TaskData.Update();
        //获取当前任务进度
        m_TaskData.GetCurTaskProgress(ref m_currentStar, ref m_currentValue, ref m_currentRate);
        //显示进度情况
        ShowTaskProgress(m_currentStar, m_currentValue, m_currentRate);
    }
}
