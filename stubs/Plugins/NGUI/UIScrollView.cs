// Stand-in for the NGUI plug-in's UIScrollView: only the drag-start notification.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	[NonSerialized] public Action onDragStarted;
}
