/*
 * Runs a one-time swipe tutorial when the object tagged as the master enters this trigger and the
 * saved guide step is still 0 or less. OnTriggerEnter shows the guide UI. For a direction step it
 * sets m_bStop, so Update ramps Time.timeScale down to 0, and it blocks the three other swipe
 * directions on the ActionController. OnFingerHandle waits for the matching swipe, then restores
 * time, hides the guide and unsubscribes itself. Item and Travel steps only show a tip, which
 * TimingClose hides after TipesTime.
 */
using System.Collections;
using UnityEngine;

public class GuideTrigger : MonoBehaviour
{
    public GuideStepType GuideStep;
    /// <summary>
    /// Seconds over which time is slowed to a stop; RecoverFinger also uses it to size its wait.
    /// </summary>
    public float StopTime = 0.3f;
    /// <summary>
    /// Seconds an Item or Travel tip stays up before TimingClose hides it.
    /// </summary>
    public float TipesTime = 3f;
    ActionController m_action;
    GameSceneUIMgr m_GameUI;
    /// <summary>
    /// True while time is being slowed; Update clears it once timeScale reaches 0, so it is also
    /// false after the freeze is complete.
    /// </summary>
    bool m_bStop;
    /// <summary>
    /// Seconds counted during the slowdown since the trigger was entered; RecoverFinger subtracts
    /// it from StopTime.
    /// </summary>
    float m_fTimeEscaped;

    void Update()
    {
        if (!m_bStop)
        {
            return;
        }

        float currenttimedelta = Time.timeScale == 0 ? 0f : Time.smoothDeltaTime;
        m_fTimeEscaped += currenttimedelta;
        // Each frame lowers timeScale by the frame's delta divided by StopTime, clamped to 0..1;
        // with StopTime 0.3 and a delta of 0.03, the scale drops by 0.1 that frame.
        float fStopAcceSpeed = currenttimedelta / StopTime;
        fStopAcceSpeed = Mathf.Clamp01(fStopAcceSpeed);
        Time.timeScale = Mathf.Clamp01(Time.timeScale - fStopAcceSpeed);

        // Once time is fully frozen the slowdown ends, so a later matching swipe takes the
        // immediate re-enable branch in OnFingerHandle.
        if (Time.timeScale == 0)
        {
            m_bStop = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.tag.Equals(Master.Instance().MasterTag))
        {
            return;
        }

        // A positive saved guide step means the tutorial is already done, so the trigger does
        // nothing.
        if (Master.Instance().GetPerpetualQuality().GuideStep > 0)
        {
            return;
        }
        Game.s_bIsFingerGuiding = true;

        m_action = other.gameObject.GetComponent<ActionController>();
        if (null == m_action)
        {
            Debug.LogError("GuideTrigger - Can't get 'ActionController' script!");
            return;
        }

        // The handler is subscribed before the scene lookups, so it stays attached even if a
        // lookup below fails and returns.
        m_action.FingerHandleEvent += OnFingerHandle;

        GameObject objGame = GameObject.Find("Game");
        if (null == objGame)
        {
            Debug.LogError("GuideTrigger - Can't find 'Game' node!");
            return;
        }

        m_GameUI = objGame.GetComponent<GameSceneUIMgr>();
        if (null == m_GameUI)
        {
            Debug.LogError("GuideTrigger - Can't get 'GameSceneUIMgr' script on 'Game' node!");
            return;
        }

        m_GameUI.ShowGuideUI(GuideStep);

        m_fTimeEscaped = 0;

        // Each direction step leaves only its own swipe direction accepted.
        switch (GuideStep)
        {
            case GuideStepType.Up:
                m_bStop = true;
                m_action.IsAcceptFingerDown = false;
                m_action.IsAcceptFingerLeft = false;
                m_action.IsAcceptFingerRight = false;
                break;
            case GuideStepType.Down:
                m_bStop = true;
                m_action.IsAcceptFingerUp = false;
                m_action.IsAcceptFingerLeft = false;
                m_action.IsAcceptFingerRight = false;
                break;
            case GuideStepType.Left:
                m_bStop = true;
                m_action.IsAcceptFingerDown = false;
                m_action.IsAcceptFingerUp = false;
                m_action.IsAcceptFingerRight = false;
                break;
            case GuideStepType.Right:
                m_bStop = true;
                m_action.IsAcceptFingerDown = false;
                m_action.IsAcceptFingerLeft = false;
                m_action.IsAcceptFingerUp = false;
                break;

            case GuideStepType.Item:
                StopCoroutine(TimingClose());
                StartCoroutine(TimingClose());
                break;

            case GuideStepType.Travel:
                StopCoroutine(TimingClose());
                StartCoroutine(TimingClose());
                //处理引导步骤，传送门进入的话，不发送新的GuideTrigger，使用老的GuideTrigger，但是传送门需要传送后重置步骤 guideStep
                Master.Instance().GuideStep = 1;
                break;
        }

        // Item and Travel wait for no swipe, so their finger guiding ends here.
        if (!m_bStop)
        {
            Game.s_bIsFingerGuiding = false;
            m_action.FingerHandleEvent -= OnFingerHandle;
        }
    }

    private void OnFingerHandle(FingerGestures.SwipeDirection dir)
    {
        // Swipes in another of these four directions are ignored and keep the handler subscribed;
        // direction values outside these four cases fall through and end the guide.
        switch (dir)
        {
            case FingerGestures.SwipeDirection.Down:
                if (GuideStep != GuideStepType.Down)
                {
                    return;
                }
                break;
            case FingerGestures.SwipeDirection.Up:
                if (GuideStep != GuideStepType.Up)
                {
                    return;
                }
                break;
            case FingerGestures.SwipeDirection.Left:
                if (GuideStep != GuideStepType.Left)
                {
                    return;
                }

                break;
            case FingerGestures.SwipeDirection.Right:
                if (GuideStep != GuideStepType.Right)
                {
                    return;
                }
                break;

        }


        Game.s_bIsFingerGuiding = false;

        // m_bStop is still true only if the swipe came during the slowdown; in that case
        // RecoverFinger restores acceptance in stages, otherwise all four directions reopen at
        // once.
        if (m_bStop)
        {
            StartCoroutine(RecoverFinger(dir));
        }
        else
        {
            m_action.IsAcceptFingerDown = true;
            m_action.IsAcceptFingerLeft = true;
            m_action.IsAcceptFingerRight = true;
            m_action.IsAcceptFingerUp = true;

        }

        // Clearing m_bStop stops Update from lowering timeScale again after it is reset to 1 here.
        m_bStop = false;
        Time.timeScale = 1;
        m_GameUI.ShowGuideUI(GuideStepType.Null);

        // Unsubscribing makes the guide finish after one accepted swipe.
        m_action.FingerHandleEvent -= OnFingerHandle;
    }

    IEnumerator RecoverFinger(FingerGestures.SwipeDirection dir)
    {
        // Yielding 1 waits one frame, so the flags below are set only after this frame's swipe
        // handling.
        yield return 1;

        switch (dir)
        {
            case FingerGestures.SwipeDirection.Down:
                m_action.IsAcceptFingerDown = true;
                m_action.IsAcceptFingerLeft = false;
                m_action.IsAcceptFingerRight = false;
                m_action.IsAcceptFingerUp = false;
                break;
            case FingerGestures.SwipeDirection.Up:
                m_action.IsAcceptFingerDown = false;
                m_action.IsAcceptFingerLeft = true;
                m_action.IsAcceptFingerRight = true;
                m_action.IsAcceptFingerUp = true;
                break;
            case FingerGestures.SwipeDirection.Left:
                m_action.IsAcceptFingerDown = true;
                m_action.IsAcceptFingerLeft = true;
                m_action.IsAcceptFingerRight = false;
                m_action.IsAcceptFingerUp = true;
                break;
            case FingerGestures.SwipeDirection.Right:
                m_action.IsAcceptFingerDown = true;
                m_action.IsAcceptFingerLeft = false;
                m_action.IsAcceptFingerRight = true;
                m_action.IsAcceptFingerUp = true;
                break;

        }

        // Waits for the rest of StopTime plus 0.3 s, but at least 0.3 s: with StopTime 0.3 and 0.1
        // s elapsed the wait is 0.5 s; with 0.4 s elapsed it is clamped to 0.3 s.
        float time = StopTime - m_fTimeEscaped + 0.3f;
        if (time <= 0.3f)
        {
            time = 0.3f;
        }

        yield return new WaitForSeconds(time);

        // After the wait, every direction is accepted again.
        m_action.IsAcceptFingerDown = true;
        m_action.IsAcceptFingerLeft = true;
        m_action.IsAcceptFingerRight = true;
        m_action.IsAcceptFingerUp = true;

    }

    IEnumerator TimingClose()
    {
        yield return new WaitForSeconds(TipesTime);

        // Passing Null to ShowGuideUI clears the guide display, as OnFingerHandle also does.
        m_GameUI.ShowGuideUI(GuideStepType.Null);
    }
} 
