/*
 * While this component exists, the child Animator's "Left" bool is set; destroying the component
 * clears it.
 */
using UnityEngine;

/// <summary>
/// 摄像机控制脚本
/// </summary>
public class CameraTurnLeft : MonoBehaviour 
{
	Animator m_animator;
	
	void Awake()
	{
		m_animator = gameObject.GetComponentInChildren<Animator>();
		m_animator.SetBool("Left", true);
	}
	
	void OnDestroy()
	{
		m_animator.SetBool("Left", false);
	}
}
