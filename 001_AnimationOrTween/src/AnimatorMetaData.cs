/*
 * Animator bundle metadata that lists the clip metadata it depends on; OnEnable replaces a null
 * list with an empty one.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class AnimatorMetaData :BundleMetaData
{
	public List<AnimationClipMetaData> m_DependClipList;
	
	void OnEnable()
	{
		if(m_DependClipList == null)
		{
			m_DependClipList = new List<AnimationClipMetaData>();
		}
	}
	public override string GetTypePrefix()
	{
		return "Animators_";
	}
}
