/*
 * Keeps the child Animator's Down bool true from the moment this component is added until it is
 * destroyed.
 */
using UnityEngine;

public class CameraGoDown : MonoBehaviour
{
    Animator m_animator;

    void Awake()
    {
        m_animator = gameObject.GetComponentInChildren<Animator>();
        m_animator.SetBool("Down", true);
    }

    void OnDestroy()
    {
        m_animator.SetBool("Down", false);
    }
}
