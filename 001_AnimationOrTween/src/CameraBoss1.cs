/*
 * Keeps the child Animator's Boss1 bool true from the moment this component is added until it is
 * destroyed.
 */
using UnityEngine;

public class CameraBoss1 : MonoBehaviour
{
    Animator m_animator;

    void Awake()
    {
        m_animator = gameObject.GetComponentInChildren<Animator>();
        m_animator.SetBool("Boss1", true);
    }

    void OnDestroy()
    {
        m_animator.SetBool("Boss1", false);
    }
}
