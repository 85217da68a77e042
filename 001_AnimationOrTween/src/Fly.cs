/*
 * Temporarily moves the character onto a flying plane model for a set time. On Start, a coroutine
 * pauses falling and loads the plane by PlaneName. It then hides the kart, parents the plane under
 * this object and moves the Avatar child onto the plane's seat bone. Update raises the object to
 * Height and counts toward FlyTime, then destroys the component. OnDestroy puts the avatar back,
 * restores the kart, destroys the plane, resumes falling and reports the Fly action ended. Height,
 * FlyTime and PlaneName must be set before Start runs.
 */
using System.Collections;
using UnityEngine;

public class Fly : MonoBehaviour
{
    private static readonly string s_strSeatNodeName = "Bone005";

    private ActionController m_action = null;

    private GameObject m_Master = null;
    private GameObject m_Plane = null;
    private Transform m_SeatNode = null;

    private float m_fHeight = 0f;
    private string m_strPlaneName = string.Empty;

    private float m_fTotalTime = 0f;
    private float m_fTime = 0f;
    private readonly float m_fUpSpeed = 8f;

    public float Height
    {
        get { return m_fHeight; }
        set { m_fHeight = value; }
    }

    public float FlyTime
    {
        get { return m_fTotalTime; }
        set { m_fTotalTime = value; }
    }

    public string PlaneName
    {
        get { return m_strPlaneName; }
        set { m_strPlaneName = value; }
    }

    IEnumerator LoadPlane()
    {
        m_action = this.gameObject.GetComponentInChildren<ActionController>();
        // Falling is paused before the asynchronous load, so gravity does not act during the
        // loading frames.
        m_action.FallPause(true);

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(PlaneName));
        m_Plane = LoadAssetManager.Instance().GetGameObj(PlaneName);
        // On load failure the component destroys itself. OnDestroy then skips the restore steps
        // because m_Plane is null, but still resumes falling and reports the end.
        if (m_Plane == null)
        {
            Object.Destroy(this);
            yield break;
        }

        if (m_action.KartNode != null)
        {
            m_action.KartNode.SetActive(false);
        }

        m_Plane.name = Master.Instance().HorseTag;
        m_Plane.tag = Master.Instance().HorseTag;
        m_Plane.transform.parent = this.transform;
        m_Plane.transform.localPosition = Vector3.zero;
        m_Plane.transform.localRotation = Quaternion.identity;
        m_Plane.transform.localScale = Vector3.one;

        // Searches the whole plane hierarchy, root included, and takes the first transform with
        // the seat bone's name.
        Transform[] pairents = m_Plane.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < pairents.Length; ++i)
        {
            if (pairents[i].name.Equals(s_strSeatNodeName))
            {
                m_SeatNode = pairents[i];
                break;
            }
        }

        if (m_SeatNode == null)
        {
            Debug.LogError("Can't find '" + s_strSeatNodeName + "' node in '" + PlaneName + "' model!");
            Object.Destroy(this);
            yield break;
        }

        Transform masterTrans = this.gameObject.transform.FindChild(Master.Instance().AvatarTag);
        if (masterTrans == null)
        {
            Debug.Break();
            Debug.LogError("Can't find 'Avatar' node in 'Master' node!");
            Object.Destroy(this);
            yield break;
        }

        m_Master = masterTrans.gameObject;
        m_Master.transform.parent = m_SeatNode;
        m_Master.transform.localPosition = Vector3.zero;
        m_Master.transform.localRotation = Quaternion.identity;
        m_Master.transform.localScale = Vector3.one;

        m_action.GetAvatarAnimator().SetBool("Fly", true);
    }

    void Start()
    {
        StartCoroutine(LoadPlane());
    }

    void OnDestroy()
    {
        if (m_Plane != null)
        {
            if (m_Master != null)
            {
                m_Master.transform.parent = this.transform;
                m_Master.transform.localPosition = Vector3.zero;
                m_Master.transform.localRotation = Quaternion.identity;
                m_Master.transform.localScale = Vector3.one;
            }

            if (m_action.KartNode != null)
            {
                m_action.KartNode.SetActive(true);
                Animator animator = m_action.GetKartAnimator();                
                if (animator != null)
                {                    
                    // The kart was inactive during the flight, so its Speed integer is refreshed
                    // from the current speed.
                    animator.SetInteger("Speed", (int)Master.Instance().CurSpeed);
                }
            }

            Object.Destroy(m_Plane);
        }

        m_action.GetAvatarAnimator().SetBool("Fly", false);
        m_action.FallPause(false);
        m_action.OnActionEnded(ActionController.ActionType.Fly);
    }

    void Update()
    {
        m_fTime += Time.timeScale == 0f ? 0f : Time.smoothDeltaTime;
        // The timer counts from the first frame, including loading frames. A FlyTime of zero ends
        // the flight on the first Update.
        if (m_fTime >= FlyTime)
        {
            Object.Destroy(this);
            m_fTime = 0f;
            return;
        }

        if (this.transform.localPosition.y < m_fHeight)
        {
            float y = m_fUpSpeed * Time.deltaTime;
            // Clamps the last climb step so the target height is met exactly. For example, at
            // Height 3 and y 2.9, a 0.128 step moves only 0.1.
            if (y > m_fHeight - this.transform.localPosition.y)
                y = m_fHeight - this.transform.localPosition.y;
            this.transform.Translate(Vector3.up * y, Space.Self);
        }
    }
}
