/*
 * Serializable skill tables: each SkillData maps a skill type and function to per-star SkillLevel
 * values, and a ScriptableObject asset stores them as a list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SkillLevel
{
    public int iStar;
    public int iValue;
}

[System.Serializable]
public class SkillData
{
    public SkillType mSkillType;
    public SkillFunction mSkillFunction;
    /// <summary>
    /// Three null slots by default; RoleSkill skips null entries when searching.
    /// </summary>
    public SkillLevel[] mSkillLevel = new SkillLevel[3];
}

public class SkillDatabase : ScriptableObject
{
    public List<SkillData> mSkillData;
}
