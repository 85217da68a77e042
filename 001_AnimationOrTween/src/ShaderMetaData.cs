/*
 * Shader bundle metadata whose names use the Shaders_ prefix.
 */
using UnityEngine;
[System.Serializable]
public class ShaderMetaData : BundleMetaData
{

	public override string GetTypePrefix()
	{
		return "Shaders_";
	}
}
