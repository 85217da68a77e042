/*
 * Serializable record of one pet's settings, display strings, model asset keys and per-level
 * entries, listed in PetDataBase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PetData
{
    public int m_nID;
    public int m_nLv;
    public int m_nBornSecond;
    public int m_nGetNum;
    public int m_nSkillConditionNum;
    public int m_nSkillNum;
    public float m_nSkillLastTime;

    public EPetGetType m_eGetType;
    public EPetSkillType m_eSkillType;

    public string m_strName;
    public string m_strGetDesc;
    public string m_strSkillDesc;
    public string m_strBeforeGetModel;
    public string m_strEggModel;
    public string m_strEggBrokenModel;
    public string m_strPetModel;
    public string m_strPetPos;
    public List<PetLevelData> m_LevelList;
}
/// <summary>
/// One entry of PetData.m_LevelList, holding integer values for a single level.
/// </summary>
[Serializable]
public class PetLevelData
{
    public int m_nItemFoodId;
    public int m_nFoodNum;
    public int m_nItemMax;
    public int m_nGoldAdd;
    public int m_nScoreAdd;
}
