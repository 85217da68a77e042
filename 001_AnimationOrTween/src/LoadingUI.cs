/*
 * Fills a loading screen with either a randomly chosen tip or the current mission's three star
 * goals. Callers pick the mode with IsShowStageTips before the object is enabled. OnDisable resets
 * the mode to false, so each showing falls back to random tips unless the call is made again.
 * Start caches the star panel nodes and builds the star list, and both Start and OnEnable refresh
 * the chosen view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadingUI : MonoBehaviour
{
    public Transform tipsTransform;
    public Transform tipsMission;
    private GameObject mStar1;
    private GameObject mStar2;
    private GameObject mStar3;
    private UILabel mULStageDesc;
    private UIProgressBar mStarProgress;
    private UISprite mIcon;
    private List<GameObject> mStarList = new List<GameObject>();
    //标记是关卡界面还是状态界面
    private bool mIsShowStageTips = false;
    // Use this for initialization
    void Start()
    {
        Utility.InitGameObject("Camera/Panel/StageDetailPanel/StarProgress/Star1", transform, ref mStar1);
        Utility.InitGameObject("Camera/Panel/StageDetailPanel/StarProgress/Star2", transform, ref mStar2);
        Utility.InitGameObject("Camera/Panel/StageDetailPanel/StarProgress/Star3", transform, ref mStar3);
        Utility.InitComponent<UILabel>("Camera/Panel/StageDetailPanel/StageTargetText", transform, ref mULStageDesc);
        Utility.InitComponent<UIProgressBar>("Camera/Panel/StageDetailPanel/StarProgress", transform, ref mStarProgress);
        Utility.InitComponent<UISprite>("Camera/Panel/StageDetailPanel/StarProgress/Icon", transform, ref mIcon);

        if (null == mStar2
            || null == mStar3
            || null == mULStageDesc
            || null == mStarProgress
            || null == mStarProgress
      )
        {
            Debug.LogError(string.Format("-----LoadingUI Init data fail,obj is null"));
            return;
        }
        // The list order decides which task each star shows: index 0 shows the first task, 1 the
        // second and 2 the third.
        mStarList.Add(mStar1);
        mStarList.Add(mStar2);
        mStarList.Add(mStar3);
        // On first activation OnEnable runs before Start, while the star list is still empty, so
        // Start refreshes the view again.
        if (mIsShowStageTips)   //未选择，为默认值false
        {
            SetShowStageTips();
        }
        else
        {
            SetShowTipsItem();
        }
    }

    //传入，关卡界面或者不是关卡界面
    public void IsShowStageTips(bool bShowStageTips)
    {
        // Takes effect only on the next OnEnable or Start; it does not refresh a panel that is
        // already visible.
        mIsShowStageTips = bShowStageTips;
    }

    void OnEnable()
    {

        if (mIsShowStageTips)
        {
            SetShowStageTips();
        }
        else
        {
            SetShowTipsItem();
        }
    }

    void OnDisable()
    {
        mIsShowStageTips = false;
    }

    //设置随机显示
    void SetShowTipsItem()
    {
        // 无关卡目标时随机显示
        if (null == tipsTransform || tipsMission == null)
            return;


        //随机显示 tips
        tipsTransform.gameObject.SetActive(true);
        tipsMission.gameObject.SetActive(false);

        // Random.Range with int bounds excludes the upper bound, so with 4 children the index is 0
        // to 3 and exactly one child stays active; with no children nothing is shown.
        int cout = tipsTransform.childCount;
        int random = UnityEngine.Random.Range(0, cout);
        for (int i = 0; i < cout; i++)
        {
            tipsTransform.GetChild(i).gameObject.SetActive(i == random);
        }
    }

    void SetShowStageTips()
    {
        //默认关卡目标
        if (null == tipsTransform || tipsMission == null)
            return;

        tipsTransform.gameObject.SetActive(false);
        tipsMission.gameObject.SetActive(true);

        // Both the player's record and the config of the current mission are needed; if either is
        // missing, the panel is in stage mode but keeps its previous contents.
        var missionrec = Master.Instance().GetMissionRecords().GetMissionRecord(Master.Instance().CurMissionID);
        var mission = MissionManager.Instance().GetMissionConfig(Master.Instance().CurMissionID);
        if (missionrec == null || mission == null)
            return;
        //修改关卡目标数据
        for (int i = 0; i < mStarList.Count; i++)
        {
            GameObject cmpTarget = null;
            UILabel labelStar = null;
            Utility.InitGameObject("Star", mStarList[i].transform, ref cmpTarget);
            Utility.InitComponent<UILabel>("Label", mStarList[i].transform, ref labelStar);
            if (cmpTarget == null || labelStar == null)
                continue;
            // A star is lit when its index is below the earned count: with iStars 2, stars 0 and 1
            // are lit and star 2 is dark.
            if (missionrec.iStars == 0)
            {
                cmpTarget.SetActive(false);
            }
            else if (i <= missionrec.iStars - 1)
            {
                cmpTarget.SetActive(true);
            }
            else
            {
                cmpTarget.SetActive(false);
            }

            // 关卡目标描述

            TaskConfig taskConfig = null;
            if (i == 0)
            {
                taskConfig = TaskManager.Instance().GetTaskConfig(mission.iFirstTaskID);
            }
            else if (i == 1)
            {
                taskConfig = TaskManager.Instance().GetTaskConfig(mission.iSecondTaskID);
            }
            else
            {
                taskConfig = TaskManager.Instance().GetTaskConfig(mission.iThirdTaskID);
            }
            if (taskConfig != null)
            {
                // Each star label shows the target value of its task.
                labelStar.text = taskConfig.iTaskValue.ToString();
            }
        }

        TaskConfig curTaskConfig = TaskManager.Instance().GetTaskConfig(mission.iFirstTaskID);
        if (curTaskConfig != null)
        {
            mIcon.spriteName = curTaskConfig.sTaskIcon;
        }

        // Starts from a fixed string-table entry and replaces it with the next unearned task's
        // description, formatted with that task's target value; at 3 stars no task is chosen and
        // the fixed entry stays.
        string stageDesc = StringManager.Instance().GetStringData(0x0001B);
        TaskConfig cTaskConfig = null;
        if (missionrec.iStars == 0)
        {
            cTaskConfig = TaskManager.Instance().GetTaskConfig(mission.iFirstTaskID);
        }
        else if (missionrec.iStars == 1)
        {
            cTaskConfig = TaskManager.Instance().GetTaskConfig(mission.iSecondTaskID);
        }
        else if (missionrec.iStars == 2)
        {
            cTaskConfig = TaskManager.Instance().GetTaskConfig(mission.iThirdTaskID);
        }
        if (cTaskConfig != null)
        {
            stageDesc = String.Format(cTaskConfig.sTaskDescribe, cTaskConfig.iTaskValue);
        }
        mULStageDesc.text = stageDesc;
    }
}
