// Stand-in for the NGUI plug-in's UITweener: the play direction and progress of a tween, without animating.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	// 1 plays forward, -1 in reverse; the factor is the progress from 0 to 1.
	int mDirection = 1;
	float mFactor;

	public void PlayForward()
	{
		mDirection = 1;
		enabled = true;
	}

	public void PlayReverse()
	{
		mDirection = -1;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction.</summary>
	public void ResetToBeginning()
	{
		mFactor = mDirection > 0 ? 0f : 1f;
	}
}
