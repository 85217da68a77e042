/*
 * Scrolls a stage map along local z. Drag gestures set a smoothed velocity, and its y part moves
 * the map, clamped so the accumulated offset stays between fMoveUp and fMoveDown. Each move
 * re-places the master at the current mission's bone point. For user drags, each move also tells
 * the stage UI whether that point lies past the down or up marker. ShowMaster2Center and its
 * unlock variant auto-scroll toward the center marker with drag input off. InitData hides chests
 * for large missions already reached. Start must run first so the marker positions and direction
 * sign are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HallStageDragView : MonoBehaviour {
    /// <summary>
    /// Scales the drag delta, measured in centimeters, into a target velocity.
    /// </summary>
    public float sensitivity = 20;
    /// <summary>
    /// Lerp rate toward the target velocity; a higher value stops the map sooner after release.
    /// </summary>
    public float dragDeceleration = 10;
    
    // start script section ------------
	public bool allowUserInput = false;
    private bool useFingerMoveVelocity;
    /// <summary>
    /// These bound fMoveDistance: positive moves stop at fMoveUp and negative moves stop at
    /// fMoveDown.
    /// </summary>
    public float fMoveUp = 0;
    public float fMoveDown = 50;
    // end script section ------------
    
    private Vector2 defaultVelocity = Vector2.zero;
    private DragGesture dragGesture = null;

    /// <summary>
    /// Accumulated z offset of the map; it changes by the same amount as localPosition.z.
    /// </summary>
    private float fMoveDistance = 0;
	private Transform mTFDownPoint = null;
	private Transform mTFCenterPoint = null;
	private Transform mTFUpPoint = null;
	private Vector3 mUpPoint = Vector3.zero;
    private Vector3 mCenterPoint = Vector3.zero;
	private Vector3 mDwPoint = Vector3.zero;
	/// <summary>
	/// True when the down marker has a larger z than the up marker. It flips the comparisons so
	/// they work with either orientation.
	/// </summary>
	private bool bDirectionSign = false;
	/// <summary>
	/// Signed distance between the bone point and the center marker, set before DelayAutoMove runs.
	/// </summary>
	private float fAutoMoveDistance = 0.0f;

    private Hall mHallScene = null;
    private StageSelectUI mStageUI = null;

    public List<GameObject> mChests = new List<GameObject>();
    private List<int> mLargeMissions = new List<int>();
    private int nMaxMissionID = 0;

    /// <summary>
    /// Set when an auto-move should end by playing the unlock animation.
    /// </summary>
    private bool bISFirstJoinStage = false;
    public bool ISFirstJoinStage 
    {
        get { return bISFirstJoinStage; }
        set { bISFirstJoinStage = value; }
    }

	public bool ISListenerFingerMove {
		get { return allowUserInput; }
		set
        {
            allowUserInput = value;
        }
	}

    /// <summary>
    /// Counts the large missions already reached and hides that many chests from the start of the
    /// list. When the unlock mission differs from the max mission, a large mission equal to the max
    /// counts; otherwise only smaller ones count. Example: large missions 5, 10, 15 with max 10 and
    /// unlock 12 count two, so chests 0 and 1 hide and chest 2 shows. With unlock 10 only chest 0
    /// hides.
    /// </summary>
    public void InitData(Hall hallscene, StageSelectUI ui)
    {
        mHallScene = hallscene;
        mStageUI = ui;
        if (mChests.Count == 0)
        {
            Debug.LogError(string.Format("HallMap StageMap Chests is null!"));
        }
        
        nMaxMissionID = Master.Instance().GetMissionRecords().GetMaxMissionIndex();
        mLargeMissions = MissionManager.Instance().GetLargeMissions();
		int unlockMissionID = Master.Instance().GetPerpetualQuality().UnlockMissionID;
        
        // Starts at -1, so it ends as the index of the last reached chest.
        int nMaxLargeMissionID = -1;
        for (int i = 0; i < mLargeMissions.Count; ++i)
        {
            if (unlockMissionID != nMaxMissionID)
            {
                if (mLargeMissions[i] <= nMaxMissionID)
                {
                    nMaxLargeMissionID++;
                }
            }
            else
            {
                if (mLargeMissions[i] < nMaxMissionID)
                {
                    nMaxLargeMissionID++;
                }
            }
        }

        // Only as many chests as both lists allow receive an animator.
        for (int i = 0; i < mLargeMissions.Count; ++i)
        {
            if (i < mChests.Count)
            {
                HallStageChestAnimator animator = mChests[i].AddComponent<HallStageChestAnimator>();
                if (animator != null)
                {
                    animator.InitData(this, mStageUI, i != -1 && i <= nMaxLargeMissionID ? false : true);
                }
            }
            else
            {
                break;
            }
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Adds the DragRecognizer that Dragging and OnDrag rely on.
        gameObject.AddComponent<DragRecognizer>();
		
		// init components
		Utility.InitTransform("DownPoint", this.transform, ref mTFDownPoint);
        Utility.InitTransform("UpPoint", this.transform, ref mTFUpPoint);
		Utility.InitTransform("CenterPoint", this.transform, ref mTFCenterPoint);
		if (mTFDownPoint == null || mTFUpPoint == null || mTFCenterPoint == null)
		{
			Debug.LogError(string.Format("-----Find point fail!"));
			return;
		}
		// World positions are cached once, so later moves of the map do not change these values.
		mDwPoint = mTFDownPoint.position;
        mUpPoint = mTFUpPoint.position;
        mCenterPoint = mTFCenterPoint.position;
		if (mDwPoint.z > mUpPoint.z)
		{
			bDirectionSign = true;
		}
		else
		{
			bDirectionSign = false;
		}
    }
	
	public bool Dragging
	{
		get { return dragGesture != null; }
	}
	
	/// <summary>
	/// Keeps the gesture while it is active and clears it on Ended; Dragging reports exactly this.
	/// </summary>
	void OnDrag(DragGesture gesture)
	{
		if (gesture.Phase != ContinuousGesturePhase.Ended)
			dragGesture = gesture;
		else
			dragGesture = null;
	}

    // Update is called once per frame
    void Update()
    {
		// With input off, both the velocity update and the move are skipped.
		if (allowUserInput)
			useFingerMoveVelocity = true;
		else
            useFingerMoveVelocity = false;
		
        if (useFingerMoveVelocity)
        {
            Vector2 targetVelocity = Vector2.zero;
            float deceleration = dragDeceleration;
            // if we're dragging the camera, base the target velocity on the 'drag' delta

            if (Dragging)
            {
                // Example: sensitivity 20 and a 0.5 cm drag delta give a target of 10. With
                // deltaTime 0.02 and deceleration 10 the lerp factor is 0.2, so velocity goes from
                // 0 to 2 and the map moves 0.04 that frame. After release the target is zero and
                // velocity decays at the same rate.
                targetVelocity = sensitivity * dragGesture.DeltaMove.Centimeters();
            }
            // always interpolate the current velocity towards the target velocity
            defaultVelocity = Vector2.Lerp(
                defaultVelocity, // from current velocity...
                targetVelocity,  // towards the target velocity ...
                Time.deltaTime * deceleration);	// at the desired deceleration rate ...

            // now apply the camera velocity
            Vector2 deltaMove = Time.deltaTime * defaultVelocity;
            // Only the vertical drag component scrolls the map.
            MoveMap(deltaMove.y, true);
        }
    }

    /// <summary>
    /// Clamps fDis so fMoveDistance stays within fMoveUp to fMoveDown, moves the map by -fDis on z,
    /// then re-places the master. Example with fMoveUp 0 and fMoveDown 50: at offset 10, a move of
    /// 15 is cut to 10, leaving offset 0. At offset 45, a move of -8 is cut to -5, leaving 50. Past
    /// a bound in the move's direction, the call returns without moving.
    /// </summary>
    private void MoveMap(float fDis, bool bUpdatePoint)
    {
        if (fDis > -0.000001f && fDis < 0.000001f)
        {
            return;
        }

        if (fDis > 0)
        {
            if (fMoveDistance >= fMoveUp)
            {
                if (fDis > fMoveDistance - fMoveUp)
                {
                    fDis = fMoveDistance - fMoveUp;
                }
            }
            else
            {
                return;
            }
        }
        else
        {
            if (fMoveDistance <= fMoveDown)
            {
                float fStageSweepingMoveDown = fMoveDistance - fMoveDown;
                if (fDis < fStageSweepingMoveDown)
                {
                    fDis = fStageSweepingMoveDown;
                }
            }
            else
            {
                return;
            }
        }

        // Clamping at a bound can reduce the step to zero.
        if (fDis > -0.000001f && fDis < 0.000001f)
        {
            return;
        }

        fMoveDistance -= fDis;

        Vector3 pos = this.transform.localPosition;
        pos.z -= fDis;
        this.transform.localPosition = pos;

        if (null == mHallScene)
        {
            return;
        }

        // The master is re-placed at the current mission's bone point after every move, including
        // auto-moves.
        Transform bonePoint = mHallScene.GetBonePoint(Master.Instance().CurMissionID);
        mHallScene.SetMasterBorn(bonePoint);

        // Auto-moves skip the button update; DelayAutoMove sets the buttons once when it finishes.
        if (!bUpdatePoint)
        {
            return;
        }

        if (mStageUI != null)
        {
            // Sends (false, true) when the bone point is past the down marker, (true, false) when
            // it is past the up marker, and both false otherwise.
            if (bDirectionSign)
            {
                if (bonePoint.position.z > mDwPoint.z)
                {
                    mStageUI.UpdateBtnCharShow(false, true);
                }
                else if (bonePoint.position.z < mUpPoint.z)
                {
                    mStageUI.UpdateBtnCharShow(true, false);
                }
                else
                {
                    mStageUI.UpdateBtnCharShow(false, false);
                }
            }
            else
            {
                if (bonePoint.position.z < mDwPoint.z)
                {
                    mStageUI.UpdateBtnCharShow(false, true);
                }
                else if (bonePoint.position.z > mUpPoint.z)
                {
                    mStageUI.UpdateBtnCharShow(true, false);
                }
                else
                {
                    mStageUI.UpdateBtnCharShow(false, false);
                }
            }
        }
    }
    
    /// <summary>
    /// Turns drag input off. It starts DelayAutoMove only if the bone point is past the down marker
    /// or on the up side of the center marker, and DelayAutoMove turns input back on.
    /// </summary>
    public void ShowMaster2Center()
	{
		ISListenerFingerMove = false;
        if (null == mHallScene)
        {
            return;
        }

        Transform bonePoint = mHallScene.GetBonePoint(Master.Instance().CurMissionID);
        if (null == bonePoint)
        {
            return;
        }
		bool bNeedMove = false;
		if (bDirectionSign)
		{
			if (bonePoint.position.z > mDwPoint.z)
			{
				bNeedMove = true;
			}
			else if (bonePoint.position.z < mCenterPoint.z)
			{
				bNeedMove = true;
			}
		}
		else
		{
			if (bonePoint.position.z < mDwPoint.z)
			{
				bNeedMove = true;
			}
			else if (bonePoint.position.z > mCenterPoint.z)
			{
				bNeedMove = true;
			}
		}
        // The sign follows bDirectionSign to match the marker orientation.
        if (bDirectionSign)
        {
            fAutoMoveDistance = bonePoint.position.z - mCenterPoint.z;
        }
        else
        {
            fAutoMoveDistance = mCenterPoint.z - bonePoint.position.z;
        }

        if (bNeedMove)
        {
            StartCoroutine("DelayAutoMove");
        }
	}

    /// <summary>
    /// Sets the current mission, then runs the same checks as ShowMaster2Center. If no move is
    /// needed the unlock animation plays now; otherwise it plays when the auto-move ends.
    /// </summary>
    public void ShowMaster2CenterAndPlayUnlockAnimator(int nMissionID)
    {
        Master.Instance().CurMissionID = nMissionID;
        ISListenerFingerMove = false;
        if (null == mHallScene)
        {
            return;
        }

        Transform bonePoint = mHallScene.GetBonePoint(Master.Instance().CurMissionID);
        if (null == bonePoint)
        {
            return;
        }
        bool bNeedMove = false;
        if (bDirectionSign)
        {
            if (bonePoint.position.z > mDwPoint.z)
            {
                bNeedMove = true;
            }
            else if (bonePoint.position.z < mCenterPoint.z)
            {
                bNeedMove = true;
            }
        }
        else
        {
            if (bonePoint.position.z < mDwPoint.z)
            {
                bNeedMove = true;
            }
            else if (bonePoint.position.z > mCenterPoint.z)
            {
                bNeedMove = true;
            }
        }
        if (bDirectionSign)
        {
            fAutoMoveDistance = bonePoint.position.z - mCenterPoint.z;
        }
        else
        {
            fAutoMoveDistance = mCenterPoint.z - bonePoint.position.z;
        }

        if (bNeedMove)
        {
            bISFirstJoinStage = true;
            StartCoroutine("DelayAutoMove");
        }
        else 
        {
            PlayUnlockAnimator();
        }
    }

	/// <summary>
	/// Locks stage clicks, then moves a share of fAutoMoveDistance each frame over a duration
	/// chosen by distance. Up to 50 takes 0.5 s, up to 200 takes 1 s, and more takes 2 s. Example:
	/// 120 over 1 s at smoothDeltaTime 0.02 moves 2.4 per frame. Steps pass through the same
	/// clamps, so a bound can stop the scroll short.
	/// </summary>
	private IEnumerator DelayAutoMove()
	{
		if (mStageUI != null)
		{
			mStageUI.CanClick = false;
		}

        bool bTag = true;
        float fTime = 1.0f;
        float fPassTime = 0.0f;
        if (Mathf.Abs(fAutoMoveDistance) <= 50.0f)
        {
            fTime = 0.5f;
        }
        else if (Mathf.Abs(fAutoMoveDistance) <= 200.0f)
        {
            fTime = 1.0f;
        }
        else
        {
            fTime = 2.0f;
        }
        while (bTag)
        {
            fPassTime += Time.smoothDeltaTime;
            float fDis = Time.smoothDeltaTime / fTime * fAutoMoveDistance;

            AutoMoveStageMap(fDis);

            yield return null;

            // The time test comes after the yield, so the loop always makes at least one step.
            if (fPassTime >= fTime)
            {
                bTag = false;
            }
        }

        // Restores input and clicks and clears both buttons. If the unlock variant started this
        // move, it also plays the pending unlock.
        ISListenerFingerMove = true;
		if (mStageUI != null)
		{
			mStageUI.UpdateBtnCharShow(false, false);
		}

		if (mStageUI != null)
		{
			mStageUI.CanClick = true;
		}

        if (bISFirstJoinStage)
        {
            bISFirstJoinStage = false;
            PlayUnlockAnimator();
        }
	}

    /// <summary>
    /// Plays the star-unlock effect on the first active chest only, and only when the unlock
    /// mission is unlocked and its config requires stars.
    /// </summary>
    public void PlayUnlockAnimator()
    {
        if (Master.Instance().GetMissionRecords().IsMissionUnlocked(Master.Instance().GetPerpetualQuality().UnlockMissionID))
        {
            MissionConfig config = MissionManager.Instance().GetMissionConfig(
                Master.Instance().GetPerpetualQuality().UnlockMissionID);
            if (config == null)
            {
                return;
            }
            if (config.iUnlockStars > 0)
            {
                for (int i = 0; i < mChests.Count; ++i)
                {
                    if (mChests[i].activeSelf)
                    {
                        Debug.Log(string.Format("=====Show Unlock Ani 1"));
                        StartCoroutine(mStageUI.StarOpenLock(mChests[i]));
                        break;
                    }
                }
            }
        }
        else
        {
            Debug.Log(string.Format("=====Not Show Unlock Ani"));
        }
    }

	/// <summary>
	/// Applies the same bounds as MoveMap and moves without the button update. Beyond a bound in
	/// the move's direction it does nothing.
	/// </summary>
	private void AutoMoveStageMap(float fDistance)
	{
		if (fDistance > 0)
        {
            if (fMoveDistance >= fMoveUp)
            {
               if (fDistance > fMoveDistance - fMoveUp)
                {
                    fDistance = fMoveDistance - fMoveUp;
                }

               MoveMap(fDistance, false);
            }
        }
		else
        {
            if (fMoveDistance <= fMoveDown)
            {
                float fStageSweepingMoveDown = fMoveDistance - fMoveDown;
                if (fDistance < fStageSweepingMoveDown)
                {
                    fDistance = fStageSweepingMoveDown;
                }

                MoveMap(fDistance, false);
            }
        }
    }
}
