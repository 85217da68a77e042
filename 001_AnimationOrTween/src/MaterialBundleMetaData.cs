/*
 * Material bundle metadata with its shader and texture dependencies; OnEnable replaces a null
 * texture list with an empty list and a null shader with a new ShaderMetaData instance.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class MaterialBundleMetaData : BundleMetaData
{
	public ShaderMetaData m_DependShader;
	public List<TextureMetaData> m_DependTexturelList;
	
	void OnEnable()
	{
		if(m_DependTexturelList == null)
		{
			m_DependTexturelList = new List<TextureMetaData>();
		}
		if(m_DependShader == null)
		{
			m_DependShader = ScriptableObject.CreateInstance<ShaderMetaData>();
		}
	}
	public override string GetTypePrefix()
	{
		return "Materials_";
	}
}
