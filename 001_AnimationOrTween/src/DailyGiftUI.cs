/*
 * Runs a seven-day login gift panel. Start binds the two buttons and the seven day slots, then
 * fills the slots from the gift database for the player's current cycle and claim count. Clicking
 * Get grants the current day's gift once, advances and saves the progress counters, and closes the
 * panel two seconds later. Clicking Close shuts it at once without claiming. Either way the panel
 * is hidden and destroyed, and then a pet-collection call runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyGiftUI : MonoBehaviour 
{
	private UIButton getButton;
	private UIButton closeButton;
	
	private DailyGiftItem giftItem1;
	private DailyGiftItem giftItem2;
	private DailyGiftItem giftItem3;
	private DailyGiftItem giftItem4;
	private DailyGiftItem giftItem5;
	private DailyGiftItem giftItem6;
	private DailyGiftItem giftItem7;

    /// <summary>
    /// Set on the first Get click, so repeat clicks during the two-second close delay grant nothing
    /// more.
    /// </summary>
    private bool isGeted = false;
	
	/// <summary>
	/// Filled by ShowAlreadyGetIconsByIndex. GetButton_OnClick indexes it by the day counter, so it
	/// must hold seven entries before any click.
	/// </summary>
	private List<GiftData> giftDataList = new List<GiftData>();

	void Start() 
	{
		Utility.InitComponent<UIButton>("Camera/Panel/GetButton", this.transform, ref getButton);
		Utility.InitComponent<UIButton>("Camera/Panel/CloseButton", this.transform, ref closeButton);
		// If either button is null, Start stops here: the slots are never filled and no click
		// handlers are bound.
		if (getButton == null || closeButton == null)
		{
			Debug.Log("Some button is null in DailyGiftUI.cs!");
			return;
		}
		
		Utility.InitComponent<DailyGiftItem>("Camera/Panel/Day1", this.transform, ref giftItem1);
		Utility.InitComponent<DailyGiftItem>("Camera/Panel/Day2", this.transform, ref giftItem2);
		Utility.InitComponent<DailyGiftItem>("Camera/Panel/Day3", this.transform, ref giftItem3);
		Utility.InitComponent<DailyGiftItem>("Camera/Panel/Day4", this.transform, ref giftItem4);
		Utility.InitComponent<DailyGiftItem>("Camera/Panel/Day5", this.transform, ref giftItem5);
		Utility.InitComponent<DailyGiftItem>("Camera/Panel/Day6", this.transform, ref giftItem6);
		Utility.InitComponent<DailyGiftItem>("Camera/Panel/Day7", this.transform, ref giftItem7);
		
		UIEventListener.Get(getButton.gameObject).onClick += GetButton_OnClick;
        UIEventListener.Get(closeButton.gameObject).onClick += CloseButton_OnClick;
		
		// GetDailyGiftCount is the zero-based day to claim next, and CycleDailyGiftCount selects
		// which gift each day shows.
		ShowAlreadyGetIconsByIndex(Master.Instance().GetPerpetualQuality().GetDailyGiftCount, Master.Instance().GetPerpetualQuality().CycleDailyGiftCount);
	}
		
	/// <summary>
	/// For slot k (0 to 6), the second argument is true when k is below index, and the third is
	/// true only when k equals index. With index 2, days one and two get the second flag, day three
	/// gets the third, and days four to seven get neither.
	/// </summary>
	private void ShowAlreadyGetIconsByIndex(int index, int cycelIndex)
	{
		int tmepIndex = index;
		giftDataList = GetTrueDailyGiftList(cycelIndex);
		if (giftDataList.Count != 7)
		{
			// The panel is removed with no delay when the list does not hold exactly seven gifts.
			StartCoroutine(HideAndDestroyThisAfterSecond(0f));
			return;
		}
		giftItem1.SetDailyGiftItem(giftDataList[0], index > 0, tmepIndex == 0);
		giftItem2.SetDailyGiftItem(giftDataList[1], index > 1, tmepIndex == 1);
		giftItem3.SetDailyGiftItem(giftDataList[2], index > 2, tmepIndex == 2);
		giftItem4.SetDailyGiftItem(giftDataList[3], index > 3, tmepIndex == 3);
		giftItem5.SetDailyGiftItem(giftDataList[4], index > 4, tmepIndex == 4);
		giftItem6.SetDailyGiftItem(giftDataList[5], index > 5, tmepIndex == 5);
		giftItem7.SetDailyGiftItem(giftDataList[6], index > 6, tmepIndex == 6);
	}
	
	/// <summary>
	/// Builds the seven per-day gifts, one from each day's list, all resolved for the same cycle.
	/// </summary>
	private List<GiftData> GetTrueDailyGiftList(int cycelIndex)
	{
		GiftDataBase database = GiftDataManager.Instance().GiftDataBase;
		List<GiftData> returnList = new List<GiftData>();
		returnList.Add(GetGiftDataByCycelIndex(database.Daily1GiftList, cycelIndex));
		returnList.Add(GetGiftDataByCycelIndex(database.Daily2GiftList, cycelIndex));
		returnList.Add(GetGiftDataByCycelIndex(database.Daily3GiftList, cycelIndex));
		returnList.Add(GetGiftDataByCycelIndex(database.Daily4GiftList, cycelIndex));
		returnList.Add(GetGiftDataByCycelIndex(database.Daily5GiftList, cycelIndex));
		returnList.Add(GetGiftDataByCycelIndex(database.Daily6GiftList, cycelIndex));
		returnList.Add(GetGiftDataByCycelIndex(database.Daily7GiftList, cycelIndex));
		return returnList;
	}
	
	/// <summary>
	/// Returns the last entry whose Index is at most cycelIndex. It reads in list order and stops
	/// at the first larger Index, so each list is expected to be sorted by Index. Example: with
	/// Indices 0, 3, 6 and cycelIndex 4 it returns the Index 3 entry. A cycelIndex below every
	/// Index falls back to entry 0, and an empty list throws on the first read.
	/// </summary>
	private GiftData GetGiftDataByCycelIndex(List<GiftData> giftDataList, int cycelIndex)
	{
		GiftData returnData = giftDataList[0];
		for (int i=0; i<giftDataList.Count; i++)
		{
			if (giftDataList[i].Index <= cycelIndex)
			{
				returnData = giftDataList[i];
			}
			else
			{
				break;
			}
		}
		return returnData;
	}
    
	private void GetButton_OnClick(GameObject sender)
	{
        if (isGeted == true)
            return;
        isGeted = true;
		
		Master.PerpetualQuality pq = Master.Instance().GetPerpetualQuality(); 
		// Read before UpdateDailyGiftData advances the counter, so this is today's gift.
		GiftData giftData = giftDataList[pq.GetDailyGiftCount];
		// Pet gifts only advance progress here. Item gifts are first added to the package and
		// reported. If no item template is found, progress is left unchanged, though the panel
		// still closes.
		if (giftData.IsPetData)
		{
			UpdateDailyGiftData(pq);
		}
		else
		{
			TemplateData templateData = ItemMgr.Instance().GetItemTemplateData(giftData.DataBaseID);
			if (templateData != null)
			{
				Master.Instance().GetPackage().UpdateItemCount(giftData.DataBaseID, giftData.Count);
				StatisticManager.Instance().ReportEvent_items(giftData.DataBaseID, giftData.Count, EStatGetWay.DailyGift);
				UpdateDailyGiftData(pq);
			}
		}
        StartCoroutine(HideAndDestroyThisAfterSecond(2));
	}
    
    /// <summary>
    /// Marks today's slot, advances the day, and wraps after day seven. Example: count 6 becomes 7,
    /// so it resets to 0 and CycleDailyGiftCount goes up by one. It then stamps the claim time from
    /// server time, sets the next claim as the following day's short date string, and saves all
    /// four values.
    /// </summary>
    private void UpdateDailyGiftData(Master.PerpetualQuality pq)
    {
        SetCurrentGeted(pq.GetDailyGiftCount);
        pq.GetDailyGiftCount++;
        if (pq.GetDailyGiftCount > 6)
        {
            pq.CycleDailyGiftCount++;
            pq.GetDailyGiftCount = 0;
        }

        pq.LastGetDailyGiftTime = pq.ServerTime.ToString();
        pq.NextGetDailyGiftTime = pq.ServerTime.AddDays(1).ToShortDateString();
        LocalDataBaseHandle.HandleMasterItem("CycleDailyGiftCount", pq.CycleDailyGiftCount.ToString());
        LocalDataBaseHandle.HandleMasterItem("GetDailyGiftCount", pq.GetDailyGiftCount.ToString());
        LocalDataBaseHandle.HandleMasterItem("LastGetDailyGiftTime", pq.LastGetDailyGiftTime);
        LocalDataBaseHandle.HandleMasterItem("NextGetDailyGiftTime", pq.NextGetDailyGiftTime);
        Debug.Log(string.Format("LastGetDailyGiftTime:{0} NextGetDailyGiftTime:{1} count:{2}", pq.LastGetDailyGiftTime, pq.NextGetDailyGiftTime, pq.GetDailyGiftCount));
    }
    
    /// <summary>
    /// Maps a zero-based day to its slot; any index other than 0 to 5 lands on day seven.
    /// </summary>
    private void SetCurrentGeted(int index)
	{
		DailyGiftItem dgi = null;
		if (index == 0)
		{dgi = giftItem1;}
		else if (index == 1)
		{dgi = giftItem2;}
		else if (index == 2)
		{dgi = giftItem3;}
		else if (index == 3)
		{dgi = giftItem4;}
		else if (index == 4)
		{dgi = giftItem5;}
		else if (index == 5)
		{dgi = giftItem6;}
		else
		{dgi = giftItem7;}
		dgi.SetAlreadyGet(true, false);
	}
	
	/// <summary>
	/// Waits, then hides and destroys the panel, then asks PetManager to collect login pets.
	/// Destroy takes effect later in the frame, so the last call still runs.
	/// </summary>
	private IEnumerator HideAndDestroyThisAfterSecond(float second)
	{
		yield return new WaitForSeconds(second);
		gameObject.SetActive(false);
		Destroy(gameObject);
		PetManager.Instance().CollectPetOfTypeLogin();
	}

	private void CloseButton_OnClick (GameObject sender)
	{
		// Closes with no delay and claims nothing.
		StartCoroutine(HideAndDestroyThisAfterSecond(0));
	}
}
