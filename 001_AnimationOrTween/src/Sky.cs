/*
 * Keeps an object's world rotation fixed and puts it and all its children on the "Skybox" layer.
 */
using UnityEngine;

/// <summary>
/// 摄像机控制脚本
/// </summary>
public class Sky : MonoBehaviour 
{
	Quaternion m_FixRotation = Quaternion.identity;

	public void Reset()
	{
		SetSkyLayer();
	
		// Requires a parent. Until Reset runs, Update holds the rotation at identity.
		m_FixRotation = transform.parent.rotation;
	}


	void Update()
	{
		// Overwritten every frame, so the parent's later turns never rotate this object.
		transform.rotation = m_FixRotation;
	}

	void SetSkyLayer()
	{
		Transform[] Temp = gameObject.GetComponentsInChildren<Transform>();
		if (Temp != null)
		{
			for (int i = 0; i < Temp.Length; i++)
			{
				Temp[i].gameObject.layer = LayerMask.NameToLayer("Skybox");
			}
		}
	}
}
