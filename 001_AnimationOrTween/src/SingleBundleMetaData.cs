/*
 * Metadata for a standalone object bundle, with dependency lists for UI atlases, meshes,
 * materials, animators and audio clips, plus a single font reference. OnEnable turns each null
 * list into an empty one, so code that walks these lists needs no null check; the font reference
 * is left as it is.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class SingleBundleMetaData : BundleMetaData
{
	
	public List<UIAtlasMetaData> m_DependUIAtlasList;
	public List<MeshFBXMetaData> m_DependMeshList;
	public List<MaterialBundleMetaData> m_DependMaterialList;
	public FontMetaData m_DependFont;
	public List<AnimatorMetaData> m_DependAnimatorList;
	public List<AudioClipMetaData> m_DependAudioClipList;
	
	void OnEnable()
	{
		if(m_DependUIAtlasList == null)
		{
			m_DependUIAtlasList = new List<UIAtlasMetaData>();
		}
		if(m_DependMeshList == null)
		{
			m_DependMeshList = new List<MeshFBXMetaData>();
		}
		if(m_DependMaterialList == null)
		{
			m_DependMaterialList = new List<MaterialBundleMetaData>();
		}
		if(m_DependAnimatorList == null)
		{
			m_DependAnimatorList = new List<AnimatorMetaData>();
		}
		if(m_DependAudioClipList == null)
		{
			m_DependAudioClipList = new List<AudioClipMetaData>();
		}
	}
	public override string GetTypePrefix()
	{
		return "SingleObject_";
	}
}
