/*
 * Drives the camera's animation modes by adding and destroying small mode components on the
 * CameraRoot object, which Awake moves under this object. Turning a mode on first clears every
 * active mode with StopAll and then adds that mode's component. Turning a mode off destroys its
 * component, and the shown mode classes then reset their own Animator parameter. All mode methods
 * need Awake to have found CameraRoot.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// This is the root of the camera rig. Mode components are added here and look for their
    /// Animator among its children.
    /// </summary>
    GameObject m_RootNode;
    public GameObject RootNode { get { return m_RootNode; } }

    /// <summary>
    /// Once Unity destroys a component, these fields compare equal to null, which is what lets a
    /// mode be turned on again. Destroy waits until the end of the frame, so until then a field
    /// still compares non-null.
    /// </summary>
    CameraIdle m_idle;
    CameraFly m_fly;
    CameraBoss1 m_boss1;
    CameraAppear m_appear;
    CameraRollerCaster m_roller;
    CameraGoUp m_up;
    CameraGoDown m_down;
    CameraTurnLeft m_left;
    CameraTurnRight m_right;

    /// <summary>
    /// For the shown mode classes, destroying the component makes its OnDestroy set its Animator
    /// bool back to false.
    /// </summary>
    public void StopAll()
    {
        if (m_idle != null)
        {
            Destroy(m_idle);
        }
        if (m_fly != null)
        {
            Destroy(m_fly);
        }
        if (m_boss1 != null)
        {
            Destroy(m_boss1);
        }
        if (m_appear != null)
        {
            Destroy(m_appear);
        }
        if (m_roller != null)
        {
            Destroy(m_roller);
        }
        if (m_up != null)
        {
            Destroy(m_up);
        }
        if (m_down != null)
        {
            Destroy(m_down);
        }
        if (m_left != null)
        {
            Destroy(m_left);
        }
        if (m_right != null)
        {
            Destroy(m_right);
        }
    }

    /// <summary>
    /// Unlike the other modes, this one returns its component so the caller can drive it. Switching
    /// it off calls End on the component instead of destroying it, and the off path returns null.
    /// </summary>
    public CameraRollerCaster RollerCaster(bool bOnOff)
    {
        if (bOnOff)
        {
            // StopAll runs only when this mode is not already on, so a second call with true keeps
            // the component that is running. The other mode methods share this rule.
            if (m_roller == null)
            {
                StopAll();
                m_roller = m_RootNode.AddComponent<CameraRollerCaster>();
            }

            return m_roller;
        }
        else
        {
            if (m_roller != null)
            {
                m_roller.End();
            }
        }
        return null;
    }

    public void Idle(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_idle == null)
            {
                StopAll();
                m_idle = m_RootNode.AddComponent<CameraIdle>();
            }
        }
        else
        {
            if (m_idle != null)
            {
                Destroy(m_idle);
            }
        }
    }

    public void Fly(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_fly == null)
            {
                StopAll();
                m_fly = m_RootNode.AddComponent<CameraFly>();
            }
        }
        else
        {
            if (m_fly != null)
            {
                Destroy(m_fly);
            }
        }
    }

    public void Boss1(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_boss1 == null)
            {
                StopAll();
                m_boss1 = m_RootNode.AddComponent<CameraBoss1>();
            }
        }
        else
        {
            if (m_boss1 != null)
            {
                Destroy(m_boss1);
            }
        }
    }

    public void Appear(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_appear == null)
            {
                StopAll();
                m_appear = m_RootNode.AddComponent<CameraAppear>();
            }
        }
        else
        {
            if (m_appear != null)
            {
                Destroy(m_appear);
            }
        }
    }


    public void GoUp(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_up == null)
            {
                StopAll();
                m_up = m_RootNode.AddComponent<CameraGoUp>();
            }
        }
        else
        {
            if (m_up != null)
            {
                Destroy(m_up);
            }
        }
    }

    public void GoDown(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_down == null)
            {
                StopAll();
                m_down = m_RootNode.AddComponent<CameraGoDown>();
            }
        }
        else
        {
            if (m_down != null)
            {
                Destroy(m_down);
            }
        }
    }


    public void TurnLeft(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_left == null)
            {
                StopAll();
                m_left = m_RootNode.AddComponent<CameraTurnLeft>();
            }
        }
        else
        {
            if (m_left != null)
            {
                Destroy(m_left);
            }
        }
    }

    public void TurnRight(bool bOnOff)
    {
        if (bOnOff)
        {
            if (m_right == null)
            {
                StopAll();
                m_right = m_RootNode.AddComponent<CameraTurnRight>();
            }
        }
        else
        {
            if (m_right != null)
            {
                Destroy(m_right);
            }
        }
    }
    
    /// <summary>
    /// Finds the rig by the scene name CameraRoot and makes it a child of this object with zero
    /// local position, identity rotation and unit scale, so the rig follows this transform exactly.
    /// </summary>
    void Awake()
    {
        m_RootNode = GameObject.Find("CameraRoot");
        
        if (m_RootNode == null)
        {
            Debug.LogError("Can't find the node of name 'CameraRoot'!");
            return;
        }
        m_RootNode.transform.parent = gameObject.transform;

        m_RootNode.transform.localPosition = Vector3.zero;
        m_RootNode.transform.localRotation = Quaternion.identity;
        m_RootNode.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Removes the mode components and then the CameraRoot rig that Awake took over.
    /// </summary>
    void OnDestroy()
    {
        StopAll();
        Destroy(m_RootNode);
    }

}
