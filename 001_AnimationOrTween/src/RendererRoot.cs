/*
 * Relays Unity's visibility callbacks, raised when any camera starts or stops rendering this
 * object's renderer, as EnterViewport and LeaveViewport events.
 */
using UnityEngine;


public class RendererRoot : MonoBehaviour {
    public event OnEnterViewport EnterViewport;
    public event OnLeaveViewport LeaveViewport;

    void OnBecameVisible() //当摄像机能看到的时候会运行的代码
    {
        if (EnterViewport != null)
            EnterViewport ();
    }

    void OnBecameInvisible() //当摄像机离开自己才会运行的代码
    {
        if (LeaveViewport != null)
            LeaveViewport ();
    }
}
