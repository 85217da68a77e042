// Stand-in for the NGUI plug-in's UIProgressBar: a fill value from 0 to 1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
