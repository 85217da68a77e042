// Stand-in for the NGUI plug-in's UITweener: playing a tween enables it; nothing animates.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public void PlayForward()
	{
		enabled = true;
	}

	public void PlayReverse()
	{
		enabled = true;
	}

	/// <summary>Nothing animates, so there is no progress to reset.</summary>
	public void ResetToBeginning()
	{
	}
}
