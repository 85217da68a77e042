/*
 * Fires the current mission's appear trigger on a child Animator when added, then removes itself,
 * so CameraController can add it again later.
 */
using UnityEngine;

public class CameraAppear : MonoBehaviour
{
    Animator m_animator;

    void Awake()
    {
        m_animator = gameObject.GetComponentInChildren<Animator>();

        MissionConfig missionConfig = MissionManager.Instance().GetMissionConfig(Master.Instance().CurMissionID);
        if (missionConfig != null)
        {
            m_animator.SetTrigger(missionConfig.strAppearAnimationName);
        }
        
        Destroy(this);
    }
}
