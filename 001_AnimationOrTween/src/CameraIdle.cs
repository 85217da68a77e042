/*
 * Keeps the child Animator's Idle bool true from the moment this component is added until it is
 * destroyed.
 */
using UnityEngine;

public class CameraIdle : MonoBehaviour
{
    Animator m_animator;

    void Awake()
    {
        m_animator = gameObject.GetComponentInChildren<Animator>();
        m_animator.SetBool("Idle", true);
    }

    void OnDestroy()
    {
        m_animator.SetBool("Idle", false);
    }
}
