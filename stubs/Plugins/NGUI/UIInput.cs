// Stand-in for the NGUI plug-in's UIInput: a text field that keeps what was typed.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}
}
