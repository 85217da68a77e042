/*
 * Drives one chest on the stage map. PlayAnimator raises the Ani2 flag and locks map dragging and
 * stage clicks. Update feeds that flag to the Animator every frame. Once the Chest2_Ani2 state
 * nearly finishes, Update unlocks dragging and clicks and hides the chest. A child named
 * Flashlight serves as a switchable effect.
 */
using UnityEngine;

public class HallStageChestAnimator : MonoBehaviour {

    /// <summary>
    /// Never cleared here; hiding the chest stops Update, so the unlock step runs once.
    /// </summary>
    public bool bPlayAni2 = false;

    private Animator mAnimator = null;
    private HallStageDragView mDragView = null;
    private StageSelectUI mStageUI = null;
    private GameObject mParticleEffect = null;

	/// <summary>
	/// Passing bShow as false hides the chest at once. Null references are only logged, and later
	/// calls skip them.
	/// </summary>
	public void InitData(HallStageDragView dragview, StageSelectUI stageUI, bool bShow)
    {
        mDragView = dragview;
        mStageUI = stageUI;
        if (null == mDragView || null == mStageUI)
        {
            Debug.LogError(string.Format("-----HallStageChestAnimator InitData fail, UI model is null!"));
        }

        this.gameObject.SetActive(bShow);
    }

	public void StartFlash()
	{
        if (mParticleEffect != null)
		{
			mParticleEffect.SetActive(true);
		}
	}
	
	public void StopFlash()
	{
        if (mParticleEffect != null)
		{
			mParticleEffect.SetActive(false);
		}
	}
	
    public void PlayAnimator()
    {
        bPlayAni2 = true;

        if (null != mDragView)
        {
            mDragView.ISListenerFingerMove = false;
        }

		if (mStageUI != null)
		{
			mStageUI.CanClick = false;
		}
    }

    void Start()
    {
        mAnimator = this.GetComponent<Animator>();
		
		// StartFlash and StopFlash do nothing if this lookup fails.
		Utility.InitGameObject("Flashlight", this.transform, ref mParticleEffect);
        if (mParticleEffect == null)
		{
			Debug.LogError("get child gameobject is fail");
			return;
		}
		
        mParticleEffect.SetActive(false);
    }

    void Update()
    {
        // Retries the lookup every frame until an Animator is present.
        if (null == mAnimator)
        {
            mAnimator = this.GetComponent<Animator>();
            return;
        }

        if (bPlayAni2)
        {
            mAnimator.SetBool("Ani2", true);
        }
        else
        {
            mAnimator.SetBool("Ani2", false);
        }

        AnimatorStateInfo curSate = mAnimator.GetCurrentAnimatorStateInfo(0);
        if (curSate.IsName("Chest2_Ani2"))
        {
            // At a normalizedTime of 0.99 or more the clip counts as done: dragging and clicks
            // come back and the chest is hidden.
            if (curSate.normalizedTime >= 0.99f)
            {
                if (null != mDragView)
                {
                    mDragView.ISListenerFingerMove = true;
                }

                if (mStageUI != null)
		        {
			        mStageUI.CanClick = true;
		        }

                this.gameObject.SetActive(false);
            }
        }
    }
}
