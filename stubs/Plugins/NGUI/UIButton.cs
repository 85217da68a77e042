// Stand-in for the NGUI plug-in's UIButton: whether it takes clicks, mirrored on its collider.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	[SerializeField] bool mIsEnabled = true;

	public bool isEnabled
	{
		get { return mIsEnabled; }
		set
		{
			mIsEnabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}
}
