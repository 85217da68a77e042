/*
 * Each frame, after other objects move and also in edit mode, fits this camera's viewport and
 * orthographic size to the screen rectangle that two world-space markers span in a source camera.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	private Camera mCam;

	private void Start()
	{
		mCam = base.camera;
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	private void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 vector = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 vector2 = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// On a 1000x500 screen, markers at (100,400) and (300,100) give x 0.1, y 0.2, width
			// 0.2 and height 0.6; y comes from bottomRight because screen y grows upward.
			Rect rect = new Rect(vector.x / (float)Screen.width, vector2.y / (float)Screen.height, (vector2.x - vector.x) / (float)Screen.width, (vector.y - vector2.y) / (float)Screen.height);
			// fullSize scales with viewport height, so height 0.6 with fullSize 1 gives size 0.6.
			float num = fullSize * rect.height;
			// Assigning only on change avoids setting the camera every frame.
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}
			if (mCam.orthographicSize != num)
			{
				mCam.orthographicSize = num;
			}
		}
	}
}
