/*
 * ScriptableObject asset holding mission configs and one-key unlock entries. Copy returns a new
 * list that shares the same MissionConfig instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionConfigDatabase : ScriptableObject
{
	public List<MissionConfig> missions;
    public List<MissionOnekeyUnlock> mMissionOnekeyUnlocks;
    public List<MissionConfig> Copy()
    {
        List<MissionConfig> tmp = new List<MissionConfig>();
        for (int i = 0; i < missions.Count; ++i)
            tmp.Add(missions[i]);

        return tmp;
    }
}
