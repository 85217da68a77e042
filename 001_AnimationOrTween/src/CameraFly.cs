/*
 * Keeps the child Animator's Fly bool true from the moment this component is added until it is
 * destroyed.
 */
using UnityEngine;

public class CameraFly : MonoBehaviour
{
    Animator m_animator;

    void Awake()
    {
        m_animator = gameObject.GetComponentInChildren<Animator>();
        m_animator.SetBool("Fly", true);
    }

    void OnDestroy()
    {
        m_animator.SetBool("Fly", false);
    }
}
