/*
 * Serializable data records for role attributes, prices, star upgrades, sound ids, shop lists and
 * item templates, plus BoxAward, which rolls random box rewards. BoxAward must be filled through
 * InitBoxAwardCfgData before GetBoxRewardList is called. Each roll after the first picks its pool
 * by how many distinct rewards are already held. Item types read through ItemMgr decide which
 * entries count as below or above IT_MONEY_PRICE.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MasterUniqueAttribute
{
	public int iUID = 0;
	
	
	

	
	public int iStar;
	public int iLevel;
	public int iExp;
	
	public SkillType mSkillType;

	public string strAvatar=string.Empty;
	public string strName=string.Empty;
	public string strDescribe=string.Empty;
	public string strNameImg=string.Empty;
	public string strDescImg=string.Empty;
	public string strHasHorse=string.Empty;
	public string strHallAvatar=string.Empty;	
	
	public int iJumpAnimatorNumber;
	public float fRunSpeed;
	public float fMaxRunSpeed;
	public float fJumpSpeed;
	public float fJumpAcceleration;
	public float fFallSpeed;
	public float fChannelSpeed;
	public float fRollTime;
	
	public SMS_PAY_TYPE mBuyRoleSmsType;
	/// <summary>
	/// Only these two pay types have defaults; mBuyRoleSmsType keeps the enum's zero value unless
	/// set in the asset.
	/// </summary>
	public SMS_PAY_TYPE mUp3StarsSmsType = SMS_PAY_TYPE.UPGRADEROLE3STAR;
	public SMS_PAY_TYPE mUpFullStarsSmsType = SMS_PAY_TYPE.FULLSTAR;

	public RoleSoundEffect mRoleSoundEffect = new RoleSoundEffect();

	
	public List<SalePrice> RolePriceList_SMS = new List<SalePrice>();
	public List<SalePrice> RolePriceList_appstore = new List<SalePrice>();
	public List<SalePrice> RolePriceList_Android = new List<SalePrice>();
	
	public List<StarData> StarDataList = new List<StarData>();
}



[System.Serializable]
public class SalePrice
{
	public int iMoneyID;
	public int iPrice;

}

[System.Serializable]
public class StarData
{
	public int iStarLevel;
	public int iAddGold;
	public int iAddTime;
	public int iNextStarLv;
	public SalePrice mSMSOnePrice = new SalePrice();//短信价格
	public SalePrice mSMSAllPrice = new SalePrice();
	public SalePrice mNoSMSOnePrice = new SalePrice();//非短信价格
	public SalePrice mNoSMSAllPrice = new SalePrice();
}

[System.Serializable]
public class RoleSoundEffect
{
	public int iRoleSelect ;
	public int iRoleAddSpeed;
	public int iRoleJumpBallon;
	public int iRoleBossCommon;
	public int iRoleStage3Stars;
	public int iRoleUseSkill;
	public int iRoleRollerCar;
}

public class MasterDataBase : ScriptableObject
{
	public MasterCommonAttribute mCommonAttribute = null;
	public List<MasterUniqueAttribute> mUniqueAttribute = null;
}


[System.Serializable]
public class ShopData
{
	public enum ShopType
	{
		SHOP_NORMAL = 0,
		SHOP_GIFT,
	}
	public ShopType m_ShopType = ShopType.SHOP_NORMAL;
	public string m_strShopList = null;
	public string m_strPriceList = null;
}

public class ShopDataBase : ScriptableObject
{
	public List<ShopData> m_ShopDataList = null;
	public List<ShopData> m_PetShopDataList = null;
	public SMS_PAY_TYPE mSmsItemPackGift = SMS_PAY_TYPE.ITEMPACKGIFT;
}

[System.Serializable]
public class TemplateData
{
	[SerializeField]
	public int					m_nID;
	[SerializeField]
	public EItemType			m_EType;
	[SerializeField]
	public string				m_strName;
	[SerializeField]
	public string				m_strDesc;
	[SerializeField]
	public string				m_strImgID;
	[SerializeField]
	public int 					m_nDuration;
	[SerializeField]
	public int 					m_nValue1;
	[SerializeField]
	public int 					m_nValue2;
	public string m_strValue;
}

public class RewardData
{
	public int nID;
	public int nNO;
}
public class BoxAward 
{
	/// <summary>
	/// Reward table in configuration order. Index 0 is always granted first, and list order fixes
	/// where each weight range falls.
	/// </summary>
	private List<BoxAwardData> mDefaultBoxAwardData = new List<BoxAwardData>();

	public BoxAward()
	{
		
	}
	public Dictionary<int,RewardData> GetBoxRewardList(int nBoxCount)
	{
		Dictionary<int,RewardData> mBoxRewardList = new Dictionary<int,RewardData>();
		// A count of zero yields an empty map. A negative count still grants the first entry,
		// because the loop below then runs zero times.
		if(nBoxCount == 0)
		{
			return mBoxRewardList;
		}
		RewardData per = new RewardData();
		// Needs at least one configured entry. The Unity int Random.Range excludes its maximum, so
		// iMin 1 and iMax 4 gives 1 to 3.
		per.nID = mDefaultBoxAwardData[0].iAwardID;
		per.nNO = Random.Range(mDefaultBoxAwardData[0].iMin,mDefaultBoxAwardData[0].iMax);
		nBoxCount--;
		mBoxRewardList.Add(per.nID,per);
		for(int i = 0; i < nBoxCount; i++)
		{
			RewardData curPer = null;
			// The map is keyed by reward id, so Count is the number of distinct rewards so far.
			// Once three are held, further rolls only add to those already held.
			if(mBoxRewardList.Count == 3)//随机全部相同的
			{
				curPer = RandomHadHave(mBoxRewardList);
			}
			else if(mBoxRewardList.Count == 2)
			{
				// With two distinct rewards, the presence of one typed above IT_MONEY_PRICE limits
				// the next roll to entries typed below it.
				if(HaveSpecial(mBoxRewardList))
				{
					curPer = RandomNoSpecial();
				}
				else
				{
					curPer = RandomReward();
				}
			}
			else
			{
				curPer = RandomReward();
			}
			// A repeated id is merged by adding its amount to the stored entry, so each id appears
			// once.
			if(mBoxRewardList.ContainsKey(curPer.nID))
			{
				mBoxRewardList[curPer.nID].nNO += curPer.nNO;
			}
			else
			{
				mBoxRewardList.Add(curPer.nID,curPer);
			}
		}
		return mBoxRewardList;
	}
	private bool HaveSpecial(Dictionary<int,RewardData> data)
	{
		bool ret = false;
		// Stops at the first held reward whose template type is above IT_MONEY_PRICE. Ids with no
		// template are skipped.
		foreach(KeyValuePair <int ,RewardData> p in data)
		{
			TemplateData temp = ItemMgr.Instance().GetItemTemplateData(p.Value.nID);
			if(temp != null)
			{
				if(temp.m_EType > EItemType.IT_MONEY_PRICE)
				{
					ret = true;
					break;
				}
			}
		}
		return ret;
	}
	private RewardData RandomHadHave(Dictionary<int,RewardData> hadList)
	{
		List<BoxAwardData> ran = new List<BoxAwardData>();
		foreach(KeyValuePair <int ,RewardData> p in hadList)
		{
			TemplateData itemTemp = ItemMgr.Instance().GetItemTemplateData(p.Value.nID);
			// Only held rewards typed below IT_MONEY_PRICE are eligible, matched back to their
			// config row by id.
			if (itemTemp.m_EType < EItemType.IT_MONEY_PRICE) 
			{
				foreach(BoxAwardData mp in mDefaultBoxAwardData)
				{
					if(mp.iAwardID == p.Key)
					{
						ran.Add(mp);
						break;
					}
				}
			}
		}
		
		RewardData curPer = new RewardData();
		int totalWeight = 0;
		for(int q = 0; q < ran.Count; q++)//随机整数
		{
			// Weights are percents scaled by 100. For example, percents 30 and 20 give a total of
			// 5000 and a roll in 0 to 4999.
			totalWeight += ran[q].iPercent*100;
		}
		int intRan = Random.Range(0,totalWeight);
		int a = 0;
		int b = 0;
		for(int y = 0; y < ran.Count; y++)//判断
		{
			if(y == 0)
			{
				a = 0;
				b = ran[y].iPercent*100;
			}
			else
			{
				// Ranges are laid end to end: [0, w1], then [w1+1, w1+w2], and so on. With 30 and
				// 20 the ranges are 0–3000 and 3001–5000.
				a = b + 1;
				b = b + ran[y].iPercent*100;
			}
			// If no range matches, curPer keeps id 0 and amount 0.
			if(intRan >= a && intRan <= b)
			{
				curPer.nID = ran[y].iAwardID;
				curPer.nNO = Random.Range(ran[y].iMin,ran[y].iMax);
				break;
			}
		}
		return curPer;
	}
	private RewardData RandomNoSpecial()
	{
		List<BoxAwardData> ran = new List<BoxAwardData>();
		// Entries without a template, or typed at or above IT_MONEY_PRICE, are left out of this
		// pool.
		foreach(BoxAwardData p in mDefaultBoxAwardData)
		{
			TemplateData itemTemp = ItemMgr.Instance().GetItemTemplateData(p.iAwardID);
			if(itemTemp != null)
			{
				if (itemTemp.m_EType < EItemType.IT_MONEY_PRICE) 
				{
					ran.Add(p);
				}
			}
		}
		int totalWeight = 0;
		for(int i = 0; i < ran.Count; i++)
		{
			totalWeight += ran[i].iPercent*100;
		}
		RewardData per = new RewardData();
		int intRan = Random.Range(0,totalWeight);
		int a = 0;
		int b = 0;
		for(int q = 0; q < ran.Count; q++)
		{
			if(q == 0)
			{
				a = 0;
				b = ran[q].iPercent*100;
			}
			else
			{
				a = b + 1;
				b = b + ran[q].iPercent*100;
			}
			if(intRan >= a && intRan <= b)
			{
				per.nID = ran[q].iAwardID;
				per.nNO = Random.Range(ran[q].iMin,ran[q].iMax);
				break;
			}
		}
		return per;
	}
	private RewardData RandomReward()
	{
		RewardData per = new RewardData();
		// The fixed base assumes the percents over the whole table sum to 100. For example, 50, 30
		// and 20 map to 0–5000, 5001–8000 and 8001–10000.
		int intRan = Random.Range(0,10000);//设置random四位小数为基数一万
		int a = 0;
		int b = 0;
		for(int i = 0; i < mDefaultBoxAwardData.Count; i++)
		{
			if(i == 0)
			{
				a = 0;
				b = mDefaultBoxAwardData[i].iPercent*100;
			}
			else
			{
				a = b + 1;
				b = b + mDefaultBoxAwardData[i].iPercent*100;
			}
			// A roll that falls outside every range returns a RewardData with id 0 and amount 0.
			if(intRan >= a && intRan <= b)
			{
				per.nID = mDefaultBoxAwardData[i].iAwardID;
				per.nNO = Random.Range(mDefaultBoxAwardData[i].iMin,mDefaultBoxAwardData[i].iMax);
				break;
			}
		}
		return per;
	}
	public void InitBoxAwardCfgData(List<BoxAwardData> data)
	{
		// Appends rather than replaces, so calling this twice keeps both sets and shifts the
		// weight ranges.
		mDefaultBoxAwardData.AddRange(data);
	}
}
