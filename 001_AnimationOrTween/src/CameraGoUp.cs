/*
 * Keeps the child Animator's Up bool true from the moment this component is added until it is
 * destroyed.
 */
using UnityEngine;

public class CameraGoUp : MonoBehaviour
{
    Animator m_animator;

    void Awake()
    {
        m_animator = gameObject.GetComponentInChildren<Animator>();
        m_animator.SetBool("Up", true);
    }

    void OnDestroy()
    {
        m_animator.SetBool("Up", false);
    }
}
