/*
 * One buff entry that shows an icon and drains a progress bar from full to empty over the buff's
 * time, then removes itself. InitData sets the type, duration and grid and restarts the drain
 * coroutine. When the drain ends, or ForceStop is called, the next Update destroys the object and
 * asks the grid to reposition.
 */
using UnityEngine;
using System.Collections;

public class BuffProgressItem : MonoBehaviour
{
    public UISprite mIcon = null;
    public UIProgressBar mUIProgress = null;

    private BufferType mBufferType = BufferType.BUF_DOUBLEGOLD;

    private float fDurationTime = 0.0f;
    private bool mISForever = false;
    private bool mIsOver = false;

    private UIGrid mController = null;

    public BufferType EBuffType
    {
        get { return mBufferType; }
    }

    public bool ISForever
    {
        get { return mISForever; }
    }

    /// <summary>
    /// Only sets a flag. The destroy happens in Update, which skips forever items.
    /// </summary>
    public void ForceStop()
    {
        mIsOver = true;
    }

    public void InitData(BufferType bufType, float fTime, bool bForever, UIGrid contronller)
    {
        mBufferType = bufType;
        fDurationTime = fTime;
        mISForever = bForever;
        mIsOver = false;
        mController = contronller;

        if (null == mUIProgress || null == mIcon)
        {
            Debug.LogError(string.Format("-----BuffProgressItem err, obj is null"));
            return;
        }

        switch (bufType)
        {
            case BufferType.BUF_SHIELD:
                mIcon.spriteName = "DJ3";
                break;
            case BufferType.BUF_DOUBLEGOLD:
                mIcon.spriteName = "DJ4";
                break;
            case BufferType.BUF_MAGNET:
                mIcon.spriteName = "DJ1";
                break;
            case BufferType.BUF_AIRPLANE:
                mIcon.spriteName = "DJ2";
                break;
            default:
                break;
        }

        // The bar starts full. Restarting the coroutine by name drops any drain still running from
        // an earlier InitData, so a refreshed buff counts down from its new time.
        mUIProgress.value = 1.0f;

        StopCoroutine("DelayShowProgress");
        StartCoroutine("DelayShowProgress");
    }

    IEnumerator DelayShowProgress()
    {
        if (mISForever)
        {
            yield break;
        }

        // The bar moves in ten equal steps. For a 5 second buff each wait is 0.5 s, the value goes
        // 1.0, 0.9 and so on down to 0.0, and mIsOver is set after the step that reaches zero.
        float fOneTime = fDurationTime / 10.0f;
        float fPassTime = 0.0f;

        while (true)
        {
            float fValue = (fDurationTime - fPassTime) / fDurationTime;
            
            mUIProgress.value = fValue;

            if (fPassTime >= fDurationTime)
            {
                mIsOver = true;
                yield break;
            }

            yield return new WaitForSeconds(fOneTime);
            fPassTime += fOneTime;
        }
    }

    void Update()
    {
        if (mISForever)
        {
            return;
        }

        if (mIsOver)
        {
            if (mController != null)
            {
                mController.repositionNow = true;
            }

            // Destroy takes effect at the end of the frame. The grid was flagged first so that the
            // remaining entries close the gap.
            Object.Destroy(gameObject);
            mIsOver = false;
            return;
        }
    }
}
