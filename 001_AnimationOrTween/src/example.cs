using UnityEngine;

/// <summary>
/// Empty behaviour with no per-frame logic.
/// </summary>
public class example : MonoBehaviour
{

	// Use this for initialization
	void Start () {

	}
}
