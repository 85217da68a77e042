/*
 * Toggles the m_SpeedUp object as a speed-up effect. It uses the Animator found in this object or
 * its children at start to keep the effect off while the Boss1 flag is set.
 */
using UnityEngine;

public class CameraEffect : MonoBehaviour {
    private Animator m_Animator;
    public GameObject m_SpeedUp;

    void Start () {
        m_Animator = this.gameObject.GetComponentInChildren<Animator>();
        if (null == m_Animator)
            throw new System.ArgumentException("Camera has not 'Animator' component!");
    }

    /// <summary>
    /// 开始速度UP
    /// </summary>
    public void StartEffect_SpeedUp()
    {
        // The effect is switched off first, so it ends up off when Boss1 is set, even if it was
        // showing.
        StopEffect_SpeedUp();
        if (m_SpeedUp != null && !m_Animator.GetBool("Boss1"))
            m_SpeedUp.SetActive(true);
    }

    /// <summary>
    /// 停止速度UP
    /// </summary>
    public void StopEffect_SpeedUp()
    {
        if (m_SpeedUp != null)
            m_SpeedUp.SetActive(false);
    }
}
