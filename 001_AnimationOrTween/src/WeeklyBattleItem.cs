/*
 * One row of the weekly world rank list. WeeklyBattleUI clones a row, adds this component and
 * calls InitData before activating it, so Start finds the data already set. Start shows rank, name
 * and score, and swaps the rank number for a medal sprite for ranks 1 to 3. It also highlights the
 * row that is the player's own.
 */
using UnityEngine;


public class WeeklyBattleItem : MonoBehaviour 
{
    private UILabel mULRank;
    private UILabel mULName;
    private UILabel mULScore;
    private UISprite mRankIcon;
    private UISprite mBackground;

    private WorldRankData mRankData = null;


	public void InitData(WorldRankData data)
    {
        mRankData = data;
    }
    // Use this for initialization
    void Start()
    {
        Utility.InitComponent<UILabel>("Rank", this.transform, ref mULRank);
        Utility.InitComponent<UILabel>("Name", this.transform, ref mULName);
        Utility.InitComponent<UILabel>("Score", this.transform, ref mULScore);
        Utility.InitComponent<UISprite>("RankIcon", this.transform, ref mRankIcon);
        Utility.InitComponent<UISprite>("Sprite", this.transform, ref mBackground);

        if (null == mULRank || null == mULName || null == mULScore || null == mRankIcon || null == mBackground)
        {
            Debug.LogError(string.Format("-----WeeklyBattleItem init data fail, obj is null!"));
            return;   
        }
		// The medal icon starts hidden; only ranks 1, 2 and 3 turn it on and hide the number label
		// instead.
		mRankIcon.gameObject.SetActive(false);

        if (mRankData != null)
        {
            mULRank.text = mRankData.iRank.ToString();
            mULScore.text = mRankData.iScore.ToString();
            mULName.text = mRankData.sName;
            if (mRankData.iRank == 1)
            {
				mRankIcon.gameObject.SetActive(true);
                mRankIcon.spriteName = "ZS-1";
                mULRank.gameObject.SetActive(false);
            }
            else if (mRankData.iRank == 2)
            {
				mRankIcon.gameObject.SetActive(true);
                mRankIcon.spriteName = "ZS-2";
                mULRank.gameObject.SetActive(false);
            }
            else if (mRankData.iRank == 3)
            {
				mRankIcon.gameObject.SetActive(true);
                mRankIcon.spriteName = "ZS-3";
                mULRank.gameObject.SetActive(false);
            }

            if (WeekBattleMgr.Instance().RoleName.Equals(mRankData.sName))
            {
                WorldRankData rankData = WeekBattleMgr.Instance().RoleWorldRankData();
                // Name and rank must both match the player's own entry, so a row with the same
                // name at a different rank keeps its normal background.
                if (rankData != null && rankData.iRank == mRankData.iRank)
                {
                    mBackground.spriteName = "YH-ghgh";
                }
            }
        }
        else
        { 
            // Without InitData the row keeps its prefab texts and only logs.
            Debug.LogError(string.Format("-----WeeklyBattleItem Show  Message fail,WorldRankData is null!"));
            return;
        }
    }
}
