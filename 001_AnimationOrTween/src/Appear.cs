/*
 * Plays the level's opening as a component added by ActionController. Start disables swipes, reads
 * the mission config, hides the kart, attaches the optional prop, triggers the avatar and kart
 * animations, and places the character at the start of the road spline. Update watches the
 * avatar's "Start" state. Once that state is almost finished, it restores the kart and swipes and
 * calls OnActionEnded(Appear), which starts Fall and Run, then removes the component. A mission
 * with no opening animation, or whose prop can't be found, skips straight to that handover.
 */
using UnityEngine;

public class Appear : MonoBehaviour
{
    private ActionController m_action = null;
    private GameObject m_AppearObj = null;

    void Start()
    {
        m_action = gameObject.GetComponentInChildren<ActionController>();
        // Swipes stay off for the opening; EndAppear and the end of Update switch them back on.
        m_action.IsAcceptFingerLeft = false;
        m_action.IsAcceptFingerRight = false;
        m_action.IsAcceptFingerUp = false;
        m_action.IsAcceptFingerDown = false;

        MissionConfig mission = MissionManager.Instance().GetMissionConfig(Master.Instance().CurMissionID);
        if (mission == null)
        {
            Debug.LogError("Can't get mission config [mission id = " + Master.Instance().CurMissionID + "]");
            Destroy(this);
            return;
        }

        //开场主角移动动作类型
        if (string.IsNullOrEmpty(mission.strAppearAnimationName))
        {
            EndAppear();
            Destroy(this);
            return;
        }

        if (m_action.KartNode != null)
        {
            m_action.KartNode.SetActive(false);
        }

        //开场追加道具
        if (!string.IsNullOrEmpty(mission.strAppearPropName))
        {
            // The prop is found by its scene name and reparented to this character at its local
            // origin so it moves with it; OnDestroy removes it when the opening ends.
            m_AppearObj = GameObject.Find(mission.strAppearPropName);
            if (m_AppearObj == null)
            {
                if (m_action.KartNode != null)
                {
                    m_action.KartNode.SetActive(true);
                }
                EndAppear();
                Destroy(this);
                return;
            }
            m_AppearObj.transform.parent = transform;
            m_AppearObj.transform.localPosition = Vector3.zero;
            m_AppearObj.transform.localRotation = Quaternion.identity;
            m_AppearObj.transform.localScale = Vector3.one;
        }

        //开场坐骑动画
        Animator kart = m_action.GetKartAnimator();
        if (kart != null)
        {
            kart.SetTrigger(mission.strAppearAnimationName);
        }

        //开场人物动画
		m_action.GetAvatarAnimator().SetTrigger(mission.strAppearAnimationName); 

        //开场摄像机初始化视角
        m_action.GetCameraController().Appear(true);

        //初始化位置
        Vector3 pos = RoadManager.Instance().GetPathSpline().GetPositionOnSpline(0);
        // Spline parameter 0 is the start of the road path; position and rotation are applied to
        // the parent, not to this object.
        transform.parent.position = pos;

        //初始化朝向
        Quaternion quat = RoadManager.Instance().GetPathSpline().GetQuaternionOnSpline(0);
        transform.parent.rotation = quat;

        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_JUMP_BALLON);
    }
	
    void Update()
    {
        AnimatorStateInfo info = m_action.GetAvatarAnimator().GetCurrentAnimatorStateInfo(0);
        if (info.IsName("Start"))
        {
            // Reaching 0.99 of normalised time counts as finished; only the "Start" state on layer
            // 0 is checked.
            if (info.normalizedTime >= 0.99f)
            {
                if (m_action.KartNode != null)
                {
                    m_action.KartNode.SetActive(true);
                }

                m_action.IsAcceptFingerLeft = true;
                m_action.IsAcceptFingerRight = true;
                m_action.IsAcceptFingerUp = true;
                m_action.IsAcceptFingerDown = true;
                m_action.OnActionEnded(ActionController.ActionType.Appear);
                Destroy(this);
            }
        }
    }

    private void EndAppear()
    {
        // Same handover as the end of Update, used when the opening is skipped; the caller
        // destroys the component afterwards.
        m_action.IsAcceptFingerLeft = true;
        m_action.IsAcceptFingerRight = true;
        m_action.IsAcceptFingerUp = true;
        m_action.IsAcceptFingerDown = true;
        m_action.OnActionEnded(ActionController.ActionType.Appear);
    }

    void OnDestroy()
    {
        if (m_AppearObj != null)
        {
            Destroy(m_AppearObj);
        }
    }
}
