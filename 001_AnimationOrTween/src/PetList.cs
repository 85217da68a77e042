using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handle Pet instance data and save it
/// to database
/// </summary>
public class PetInstanceData
{
	public int iPetID = 0; 
	/// <summary>
	/// The fields are SafeInt and are read and written through Value.
	/// </summary>
	public SafeInt iLevel = new SafeInt (0);
	public SafeInt iCollect = new SafeInt (0);
	public SafeInt iBornTime = new SafeInt (0);
	public SafeInt iFood = new SafeInt (0);
}
/// <summary>
/// Keeps the player's pet instances by pet id, loaded once from the local database.
/// </summary>
public class PetList
{
	private bool mISLoadPetList = false;
	private Dictionary<int, PetInstanceData> mCurrentPetDic = new Dictionary<int, PetInstanceData>();

	/// <summary>
	/// Determines whether Player has this nPetID.
	/// </summary>
	/// <returns><c>true</c> if has pet the specified nPetID; otherwise, <c>false</c>.</returns>
	/// <param name="nPetID">If set to <c>true</c> n pet I.</param>
	public bool HasPet(int nPetID)
	{
		if (mCurrentPetDic.ContainsKey(nPetID))
			return true;

		return false;
	}
	/// <summary>
	/// Gets the pet instance data.
	/// </summary>
	/// <returns>The pet instance data.</returns>
	/// <param name="nPetID">N pet I.</param>
	public PetInstanceData GetPetInstanceData(int nPetID)
	{
		if (mCurrentPetDic.ContainsKey(nPetID))
		{
			return mCurrentPetDic[nPetID]; 
		}
		return null;
	}
	/// <summary>
	/// Gets the or create pet instance data.
	/// </summary>
	/// <returns>The or create pet instance data.</returns>
	/// <param name="nPetID">N pet I.</param>
	public PetInstanceData GetOrCreatePetInstanceData(int nPetID)
	{
		if (mCurrentPetDic.ContainsKey(nPetID))
		{
			return mCurrentPetDic[nPetID];
		}
		Debug.Log("Creat pet Instance data " + nPetID);
		PetInstanceData data = new PetInstanceData();
		data.iPetID = nPetID;
		// A new pet is inserted into the database straight away so later Update calls have a row
		// to change.
		mCurrentPetDic.Add(data.iPetID, data);
		LocalDataBaseHandle.HandlePetDataItem(data, SQLHandle.Insert);
		return data;
	}
	
	/// <summary>
	/// To know which pet collected
	/// </summary>
	/// <returns>The collected count.</returns>
	public int GetPetCollectedCount()
	{
		int nCount = 0;
		foreach(int iPetId in mCurrentPetDic.Keys)
		{
			// Level 1 is the broken egg, so only pets at level 2 or above count as collected.
			if(mCurrentPetDic[iPetId].iLevel.Value > 1)
			{
				nCount++;
			}
		}
		return nCount;
	}
	
	
	/// <summary>
	/// check the egg is hatched
	/// </summary>
	/// <returns><c>true</c>, if hatch pet egg was ised, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	public bool IsHatchPetEgg(int id)
	{
		bool ishatch = false;
		if (mCurrentPetDic.ContainsKey(id) && mCurrentPetDic[id].iLevel.Value > 1)
			ishatch = true;
		return ishatch;
	}
	/// <summary>
	/// Determines whether this instance is get pet egg the specified id.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public bool IsGetPetEgg(int id)
	{
		bool isget = false;
		if (mCurrentPetDic.ContainsKey(id))
		{
			PetData data = PetManager.Instance().GetPetData(id);
			// This needs an exact match with m_nGetNum; an overfilled count reads as not got. It
			// also assumes GetPetData returns a template for every stored id.
			if(mCurrentPetDic[id].iCollect.Value == data.m_nGetNum)
			{
				isget = true;
			}
		}
		return isget;
	}
	
	/// <summary>
	/// Loadings the pet list.
	/// From local database
	/// </summary>
	public void LoadingPetList()
	{
		// The flag makes later calls no-ops, so rows added to the database afterwards are not
		// re-read here.
		if(mISLoadPetList)
			return;
		
		List<PetInstanceData> listPetData = LocalDataBaseHandle.LoadPetDataFromDB();
		foreach(PetInstanceData petdata in listPetData)
		{
			// The indexer lets a later row with the same id replace an earlier one instead of
			// throwing.
			mCurrentPetDic[petdata.iPetID] = petdata;
		}
		mISLoadPetList = true;
	}
	/// <summary>
	/// Saves the pet list.
	/// </summary>
	public void SavePetList()
	{
		foreach(KeyValuePair<int, PetInstanceData> data in mCurrentPetDic)
		{
			LocalDataBaseHandle.HandlePetDataItem(data.Value, SQLHandle.Update);
		}
	}
	/// <summary>
	/// Clears the pet list.
	/// </summary>
	public void ClearPetList()
	{
		foreach(KeyValuePair<int, PetInstanceData> data in mCurrentPetDic)
		{
			// This deletes the database rows; the dictionary is emptied afterwards and the load
			// flag is left as it is.
			LocalDataBaseHandle.HandlePetDataItem(data.Value, SQLHandle.Delete);
		}
		mCurrentPetDic.Clear();
	}
	
	/* Get Current Pet Add Data */
	public PetLevelData GetCurrentPetAddData()
	{
		int petId = Master.Instance().CurrentPetID;
		if (petId == 0)
			return null;
		if (mCurrentPetDic.ContainsKey(petId))
		{		
			int petLevel = mCurrentPetDic[petId].iLevel.Value;
			PetData typePet = PetManager.Instance().GetPetData(petId);
			// Eggs give no bonus. The level must also be a valid index into the template's level
			// list.
			if (petLevel > 1 && typePet != null && typePet.m_LevelList.Count > petLevel)
			{
				return typePet.m_LevelList[petLevel];
			}
			return null;
		}
		Debug.LogError("mCurrentPetDic don't contain " + petId);
		return null;
	}
}
