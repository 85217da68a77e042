/*
 * Intro scene controller: the skip button, or a call to AnimationFinished, starts loading the
 * "Hall" scene asynchronously.
 */
using UnityEngine;

public class StartAnimation : MonoBehaviour
{
	public GameObject RootGameObject;

	public GameObject SkipButton;

	// Use this for initialization
	void Start()
	{
		if(SkipButton != null)
		{
			// The skip handler is attached only when a button is assigned.
			UIEventListener.Get(SkipButton).onClick += SkipButton_OnClick;
		}
	}

	private void SkipButton_OnClick(GameObject sender)
	{
		Debug.Log("SkipButton On Clicked!");
		AnimationFinished();
	}
	
	public void AnimationFinished()
	{
		Application.LoadLevelAsync("Hall");
	}
}
