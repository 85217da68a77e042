using UnityEngine;

/// <summary>
/// On the hall map's "Main Camera": slides the camera between where it starts (0) and the
/// sibling "Camera1" (1).
/// </summary>
public class HallCamera : MonoBehaviour
{
    public float m_fSlideTime = 0.5f;

    private Vector3 mStartPosition;
    private Transform mEnd = null;
    private float mCurrent = 0.0f;
    private float mTarget = 0.0f;

    void Awake()
    {
        mStartPosition = transform.position;
        if (transform.parent != null)
        {
            mEnd = transform.parent.Find("Camera1");
        }
    }

    public void SlideTo(float fTarget)
    {
        mTarget = Mathf.Clamp01(fTarget);
    }

    void Update()
    {
        if (mEnd == null || mCurrent == mTarget)
        {
            return;
        }
        float fStep = Time.deltaTime / m_fSlideTime;
        mCurrent = (mCurrent < mTarget) ? Mathf.Min(mCurrent + fStep, mTarget) : Mathf.Max(mCurrent - fStep, mTarget);
        transform.position = Vector3.Lerp(mStartPosition, mEnd.position, mCurrent);
    }
}
