using UnityEngine;

/// <summary>
/// The opposite of the Disable If script: Activate an object if the specified condition is met.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// The object that is set active or inactive.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// The state of the target object when this button is pressed or clicked.
	/// </summary>

	public bool state = true;

	void OnClick ()
	{
		// Each click sets the target to the fixed state rather than toggling it. A null target is
		// ignored.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
