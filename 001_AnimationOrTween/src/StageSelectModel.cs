/*
 * Three small components for a stage select screen, each holding a stage index. StageItem and
 * StageLockClick pass their index to StageSelectUI on click: one opens the stage detail and the
 * other shows the lock message. StageItemShow finds its child objects in Start and labels the
 * stage with its one-based number. It then reads the mission records and shows either the earned
 * stars with the unlocked frame, or zero stars with the lock frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageItem : MonoBehaviour
{
    StageSelectUI mSelectStageModel = null;
    int nStageIndex;

    public void InitData(StageSelectUI model, int nStage)
    {
        mSelectStageModel = model;
        nStageIndex = nStage;
    }

    /// <summary>
    /// Called on click; it does nothing until InitData has set the model.
    /// </summary>
    void OnClick()
    {
        if (null != mSelectStageModel)
        {
            mSelectStageModel.OpenStageDetailUI(nStageIndex);
        }
    }
}

public class StageItemShow : MonoBehaviour
{
    GameObject mStage;
    GameObject mStar1;
    GameObject mStar2;
    GameObject mStar3;
    UILabel mULNum;
    GameObject mstage_F;
    GameObject mstage_lock_F;

    private List<GameObject> mStarList = new List<GameObject>();
    private int nStageIndex;

    /// <summary>
    /// Must be called before Start, because Start writes the label from this index; if the index is
    /// left at 0, the label reads 1.
    /// </summary>
    public void InitData(int iStage)
    {
        nStageIndex = iStage;
    }

    void Start()
    {
        Utility.InitGameObject("Stage", transform, ref mStage);
        Utility.InitGameObject("Stage/GameObject/Star1", transform, ref mStar1);
        Utility.InitGameObject("Stage/GameObject/Star2", transform, ref mStar2);
        Utility.InitGameObject("Stage/GameObject/Star3", transform, ref mStar3);
        Utility.InitComponent<UILabel>("Stage/GameObject/Text", transform, ref mULNum);
        Utility.InitGameObject("stage_F", transform, ref mstage_F);
        Utility.InitGameObject("stage_lock_F", transform, ref mstage_lock_F);

        if (null == mStar1
            || null == mStar2
            || null == mStar3
            || null == mULNum
            || null == mstage_F
            || null == mstage_lock_F
            || null == mStage)
        {
            Debug.LogError(string.Format("-----StageItem InitData fail,obj is null"));
            return;
        }

        mStage.SetActive(true);
        mstage_F.SetActive(false);
        mstage_lock_F.SetActive(false);
        mULNum.text = (nStageIndex + 1).ToString();

        // The order in this list matches ShowStar's index, so Star1 lights first.
        mStarList.Add(mStar1);
        mStarList.Add(mStar2);
        mStarList.Add(mStar3);

        ShowMessage();
    }

    /// <summary>
    /// Public so the entry can be refreshed after the records change; it relies on Start having
    /// filled mStarList and found both frames.
    /// </summary>
    public void ShowMessage()
    {
        mstage_F.SetActive(false);
        mstage_lock_F.SetActive(false);

        if (Master.Instance().GetMissionRecords().IsMissionUnlocked(nStageIndex) == true)
        {
            MissionRecords.Record record = Master.Instance().GetMissionRecords().GetMissionRecord(nStageIndex);
            ShowStar(record.iStars);
            mstage_F.SetActive(true);
        }
        else
        {
            ShowStar(0);
            mstage_lock_F.SetActive(true);
        }
    }

    /// <summary>
    /// Turns on the child named Star in each slot below nStar, so 2 lights Star1 and Star2 and
    /// hides Star3. A value of 0 or less hides every star, and a value above 3 shows all of them.
    /// Slots without that child are skipped.
    /// </summary>
    void ShowStar(int nStar)
    {
        for (int i = 0; i < mStarList.Count; ++i)
        {
            Transform tTran = mStarList[i].transform.Find("Star");
            if (tTran == null)
            {
                continue;
            }
            if (i < nStar)
            {
                tTran.gameObject.SetActive(true);
            }
            else
            {
                tTran.gameObject.SetActive(false);
            }
        }
    }
}

public class StageLockClick : MonoBehaviour
{
    int nStageIndex;

    StageSelectUI mSelectStageModel = null;

    public void InitData(StageSelectUI model, int nStage)
    {
        mSelectStageModel = model;
        nStageIndex = nStage;
    }

    void OnClick()
    {
        if (null != mSelectStageModel)
        {
            mSelectStageModel.ShowLockMessage(nStageIndex);
        }
    }
}
