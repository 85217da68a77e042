/*
 * Shows one chest reward as an icon with an "X count" label and plays its position and scale
 * entrance tweens.
 */
using UnityEngine;

public class GameReportAwardItem : MonoBehaviour {
	
	private UISprite		mUSItem				= null;
	private UILabel			mULCount			= null;

	private TweenPosition	mTwPos				= null;
	private TweenScale		mTwScale			= null;

	private RewardData 		mData 				= null;

	/// <summary>
	/// Called right after AddComponent; if any part is missing it logs and returns before setting
	/// the icon or text.
	/// </summary>
	public void InitData(RewardData data) {
		mData = data;
		Utility.InitComponent<UISprite>(gameObject, ref mUSItem);
		Utility.InitComponent<UILabel>("Label", transform, ref mULCount);
		mTwPos = gameObject.GetComponent<TweenPosition>();
		mTwScale = gameObject.GetComponent<TweenScale>();

		if(null == mUSItem || null == mULCount || null == mTwPos || null == mTwScale) {
			Debug.LogError(string.Format("-----GameReportAwardItem Init fail,obj is null"));
			return;
		}

		TemplateData tmpData = ItemMgr.Instance().GetItemTemplateData(mData.nID);
		if (tmpData != null)
		{
			mUSItem.spriteName = tmpData.m_strImgID;
		}
		
		mULCount.text = string.Format("X{0}", mData.nNO);
	}

	// Use this for initialization
	void Start () {
		// Replays both tweens from their start only when both were found, so the item animates in
		// once it is shown.
		if(null != mTwPos && null != mTwScale) {
			mTwPos.enabled = true;
			mTwScale.enabled = true;
			mTwPos.ResetToBeginning();
			mTwScale.ResetToBeginning();
		}
	}
}
