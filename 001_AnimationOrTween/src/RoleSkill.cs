using UnityEngine;

/// <summary>
/// Tracks one role's skill: its SkillData from SkillManger, the role's star level and how many
/// times the skill has been used. Callers ask whether the skill may fire and what value it gives at
/// the current or next star, and they record uses. Setting ISSuccessUsingSkill on a spurt skill
/// raises UseSkillSpurtEvent. Until InitSkillData runs, mDataCfg is null, so CanUsingSkill returns
/// false and the value lookups return 0.
/// </summary>
public class RoleSkill
{
    private SkillType mSkillType = 0;
    private int mUsingSkillCount = 0;
    private int mRoleID = 0;
    private int mRoleStar = 0;
    private SkillData mDataCfg = null;

    public delegate void UseSkillSpurt(bool bUse);
    public event UseSkillSpurt UseSkillSpurtEvent;

    private bool mbSuccessUseOnceSkill = false;

    public SkillType CurSkillType()
    {
        if (mDataCfg != null)
        {
            return mDataCfg.mSkillType;
        }

        return SkillType.SKILL_NONE;
    }

    /// <summary>
    /// The setter raises the event only when the configured skill is SKILL_SPURT and a handler is
    /// attached, passing the new value.
    /// </summary>
    public bool ISSuccessUsingSkill
    {
        get { return mbSuccessUseOnceSkill; }
        set {
                mbSuccessUseOnceSkill = value;
                if (mDataCfg != null)
                {
                    if (mDataCfg.mSkillType == SkillType.SKILL_SPURT)
                    {
                        if (UseSkillSpurtEvent != null)
                        {
                            UseSkillSpurtEvent(mbSuccessUseOnceSkill);
                        }
                    }
                }
            }
    }

    /// <summary>
    /// The star comes from the owned role's data, or else from the role's unique-attribute config.
    /// If both are missing, the previous star is kept and an error is logged. The use count is
    /// reset.
    /// </summary>
    public void InitSkillData(SkillType skill, int iRoleID)
    {
        mSkillType = skill;
        mRoleID = iRoleID;
        RoleData RoleData = Master.Instance().GetRoleList().GetRoleData(mRoleID);
        if (RoleData != null)
        {
            mRoleStar = RoleData.iStar.Value;
        }
        else
        {
            MasterUniqueAttribute cfg = Master.Instance().GetUniqueAttribute(mRoleID);
            if (cfg != null)
            {
                mRoleStar = cfg.iStar;
            }
            else
            {
                Debug.LogError(string.Format("Find MasterUniqueAttribute fail, ID [{0}]", mRoleID));
            }
        }
        mUsingSkillCount = 0;
        mDataCfg = SkillManger.Instance().GetSkillData(mSkillType);
    }

    public void UpdateRollStar(int iStar)
    {
        mRoleStar = iStar;
    }

    public void Reset()
    {
        mUsingSkillCount = 0;
        // Goes through the property so spurt listeners are told about the reset.
        ISSuccessUsingSkill = false;
    }

    /// <summary>
    /// Rejects a mismatched or SKILL_NONE type, a missing config, or a star below the first level's
    /// requirement. One-shot skills (SKILL_FUNCTION_ONE) are allowed only while the use count is 0;
    /// other skills have no limit.
    /// </summary>
    public bool CanUsingSkill(SkillType skill)
    {
        if (skill != mSkillType)
        {
            return false;
        }

        if (mSkillType == SkillType.SKILL_NONE)
        {
            return false;
        }

        if (mDataCfg != null)
        {
            // For example, a role at star 2 cannot use a skill whose first level needs star 3.
            if (mDataCfg.mSkillLevel[0].iStar > mRoleStar)
            {
                return false;
            }

            if (mDataCfg.mSkillFunction == SkillFunction.SKILL_FUNCTION_ONE)
            {
                if (mUsingSkillCount >= 1)
                {
                    return false;
                }

                return true;
            }

            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Only a spurt skill that has been used successfully returns false; every other case returns
    /// true.
    /// </summary>
    public bool PetCanAddLifeCauseSkill()
    {
        if (mSkillType == SkillType.SKILL_SPURT)
        {
            if (mbSuccessUseOnceSkill)
            {
                return false;
            }

            return true;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Returns the value of the level entry whose star exactly equals the role's star. No match, or
    /// only null entries, gives 0.
    /// </summary>
    public int GetSkillAddValue(SkillType skillType)
    {
        int iValue = 0;
        if (skillType != mSkillType)
        {
            return 0;
        }

        if (mSkillType == SkillType.SKILL_NONE)
        {
            return 0;
        }

        if (mDataCfg != null)
        {
            for (int index = 0; index < mDataCfg.mSkillLevel.Length; ++index)
            {
                if (mDataCfg.mSkillLevel[index] != null && mDataCfg.mSkillLevel[index].iStar == mRoleStar)
                {
                    iValue = mDataCfg.mSkillLevel[index].iValue;
                    break;
                }
            }
        }

        return iValue;
    }

     public int GetSkillNextAddValue(SkillType skillType)
    {
        int iValue = 0;
        if (skillType != mSkillType)
        {
            return 0;
        }

        if (mSkillType == SkillType.SKILL_NONE)
        {
            return 0;
        }

        // The next star is capped at 5: star 2 looks up the star-3 entry, while star 5 looks up
        // star 5 again.
        int next_star = mRoleStar;
        if (next_star < 5)
            next_star++;

        if (mDataCfg != null)
        {
            for (int index = 0; index < mDataCfg.mSkillLevel.Length; ++index)
            {
                if (mDataCfg.mSkillLevel[index] != null && mDataCfg.mSkillLevel[index].iStar == next_star)
                {
                    iValue = mDataCfg.mSkillLevel[index].iValue;
                    break;
                }
            }
        }

        return iValue;
    }


     /// <summary>
     /// CanUsingSkill reads this count for one-shot skills.
     /// </summary>
     public void UpdateSkillUsingCount(int iUsingCount)
     {
         mUsingSkillCount += iUsingCount;
     }

    /// <summary>
    /// Compares with the type given at init, not the config's type returned by CurSkillType.
    /// </summary>
    public bool CurSkillIsTagSkill(SkillType skillTag)
    {
        if (this.mSkillType == skillTag)
            return true;
        return false;
    }
}
