/*
 * Mesh bundle metadata that lists its material dependencies; OnEnable replaces a null list with an
 * empty one.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class MeshFBXMetaData : BundleMetaData
{
	public List<MaterialBundleMetaData> m_DependMaterialList;
	
	void OnEnable()
	{
		if(m_DependMaterialList == null)
		{
			m_DependMaterialList = new List<MaterialBundleMetaData>();
		}
	}
	
	public override string GetTypePrefix()
	{
		return "MeshFBXs_";
	}
}
