/*
 * Drives one row of the achievements list. SetData finds the row's child widgets, fills in the
 * text, progress and reward icon from an AchievementsData, and shows the grey button, the claim
 * button or the Got icon according to its state. Clicking the claim button asks AchievementsMgr to
 * claim by the stored type and ID, then switches the row to the Got icon. InitData supplies the
 * parent UI, whose tips marker is hidden once nothing is left to claim.
 */
using UnityEngine;

public class AchievementsNode : MonoBehaviour
{
    private AchievementAndQuestUI       mUI;

    private UILabel                     mDes;
    private UILabel                     mFinishNumber;

    private UISprite                    mRewardIcon;
    private UILabel                     mRewardNumber;


    private GameObject                  mGetRewardButton;
    private GameObject                  mGetRewardButtonGrey;
    private UISprite                    mReceiveIcon;

    private AchievementsMgr.AchievementsType mType;
    private int AchievementID;
	// Use this for initialization
    public void InitData(AchievementAndQuestUI UI)
    {
        mUI = UI;
    }
	
    void OnDestroy()
    {
        // Removes the click handler that SetData added to the claim button.
        UIEventListener.Get(mGetRewardButton).onClick -= OnButtonReceive;
    }

    public void SetData(AchievementsData data)
    {
	    Utility.InitComponent<UILabel>("AchievemenText", transform, ref mDes);
	    Utility.InitComponent<UILabel>("ProgressText/Label", transform, ref mFinishNumber);
	    Utility.InitComponent<UILabel>("AwardText/Label", transform, ref mRewardNumber);
        Utility.InitComponent<UISprite>("AwardText/Icon", transform, ref mRewardIcon);
	    Utility.InitGameObject("GetAwardButton", transform, ref mGetRewardButton);
	    Utility.InitGameObject("CannotGetButton", transform, ref mGetRewardButtonGrey);
	    Utility.InitComponent<UISprite>("Got", transform, ref mReceiveIcon);

        // If any of these widgets is missing, the row is left unfilled and no click handler is
        // attached.
        if ((mDes == null) || (mFinishNumber == null)|| (mRewardNumber == null) ||
            (mRewardIcon == null)|| (mGetRewardButton == null) || (mGetRewardButtonGrey == null))
        {
            Debug.LogError("AchievementsNode error");
            return;
        }

        UIEventListener.Get(mGetRewardButton).onClick += OnButtonReceive;

        // The Got icon starts hidden; the state below decides whether it shows.
        mReceiveIcon.gameObject.SetActive(false);
        mGetRewardButtonGrey.SetActive(false);
        mGetRewardButton.SetActive(false);

        // Type and ID are kept because the click handler claims by them rather than holding the
        // record.
        mType = data.eAchievementsType;
        AchievementID = data.AchievementsID;

        mDes.text = data.AchievementsDesc;
        // The format string comes from string table entry 1 and is filled with the progress, then
        // the target.
        mFinishNumber.text = string.Format(StringManager.Instance().GetStringData(1), data.iFinishNumber.Value, data.iNumber.Value);

        TemplateData templateData = ItemMgr.Instance().GetItemTemplateData(data.RewardItemID.Value);
        // Without item template data the method stops here, leaving the buttons hidden and the
        // reward icon unset.
        if(templateData == null)
        {
            Debug.LogError("templateData null,ID:" + data.RewardItemID);
            return;
        }

        mRewardIcon.spriteName = templateData.m_strImgID;
        mRewardNumber.text = data.RewardNum.Value.ToString();

        // The state picks the control: NOT_FINISH shows the grey button, FINISH shows the claim
        // button, and RECEIVE shows only the Got icon.
        if(data.IsFinish == AchievementsData.RewardState.REWARD_TYPE_NOT_FINISH)
        {
            mGetRewardButtonGrey.SetActive(true);
            mGetRewardButton.SetActive(false);
        }
        else if(data.IsFinish == AchievementsData.RewardState.REWARD_TYPE_FINISH)
        {
            mGetRewardButtonGrey.SetActive(false);
            mGetRewardButton.SetActive(true);
        }
        else if(data.IsFinish == AchievementsData.RewardState.REWARD_TYPE_RECEIVE)
        {
            mGetRewardButtonGrey.SetActive(false);
            mGetRewardButton.SetActive(false);
            mReceiveIcon.gameObject.SetActive(true);
        }

            
    }

    void OnButtonReceive(GameObject obj)
    {
        // ReceiveReward returns false for records not in FINISH state, and the row is then left
        // unchanged.
        if(AchievementsMgr.Instance().ReceiveReward(mType, AchievementID))
        {
            mGetRewardButtonGrey.SetActive(false);
            mGetRewardButton.SetActive(false);
            mReceiveIcon.gameObject.SetActive(true);
            // mUI stays null unless InitData was called, and in that case the tips marker is never
            // hidden here.
            if(AchievementsMgr.Instance().GetReceiveNum() == 0 && (mUI !=null))
            {
                mUI.mAchievementsTips.SetActive(false);
            }
        }
    }
}
