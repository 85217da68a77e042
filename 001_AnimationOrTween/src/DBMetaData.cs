/*
 * Bundle metadata type whose names use the DBs_ prefix.
 */
using UnityEngine;
[System.Serializable]
public class DBMetaData : BundleMetaData
{
	public override string GetTypePrefix()
	{
		return "DBs_";
	}
}
