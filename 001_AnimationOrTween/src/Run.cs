/*
 * Moves the runner's parent transform along the road manager's path spline each frame: it advances
 * a distance by the chosen speed and snaps position and rotation to the spline at that distance.
 * The speed comes from ForceSpeed when that is nonzero, otherwise from Master's CurSpeed, and is
 * capped at the attribute maximum. Road trigger colliders, met through OnTriggerEnter or a
 * per-step raycast, speed the run up, load more road, swap the spline to a branch chosen by the
 * action controller's channel, or start braking at the road end. Two coroutines run for the
 * component's life: one batches distance and time into Master, the other plays random look-back
 * animations.
 */
using UnityEngine;
using System.Collections;

public class Run : MonoBehaviour
{
    /// <summary>
    /// A nonzero value overrides Master's CurSpeed in Update, and zero hands control back to it;
    /// RoadEnd drives it down while braking, and Pause resets it to zero.
    /// </summary>
    public float ForceSpeed
    {
        get
        {
            return m_fForceSpeed;
        }
        set
        {
            m_fForceSpeed = value;
        }
    }
    /// <summary>
    /// Speed applied in the last unpaused Update, after the source was chosen and capped.
    /// </summary>
    public float NormalSpeed;
    /// <summary>
    /// Copy of ForceSpeed taken at the start of each unpaused Update.
    /// </summary>
    public float ExternalSpeed;

    /// <summary>
    /// Replaces the controller that Awake found among the children.
    /// </summary>
    public ActionController Action
    {
        set
        {
            m_action = value;
        }
    }
    
    private bool m_bIsPaused;
    private bool m_bRoadEnded;

    private ActionController m_action;
    /// <summary>
    /// Distance travelled along the current path spline; it is reset whenever a route or continue
    /// trigger swaps the spline.
    /// </summary>
    private double m_dDistance;
    private float m_fForceSpeed;
    /// <summary>
    /// Base run speed, loaded from the unique attribute in Awake; each RoadEnter speed-up is a
    /// fraction of this base rather than of the current speed.
    /// </summary>
    private float m_fOriginalRunSpeed = 3f;
    private float m_fMaxSpeed = 40f;
    /// <summary>
    /// Distance and time not yet added to Master; Census adds them and zeroes them every 0.1 s.
    /// </summary>
    private float m_fTempDistance;
    private float m_fTempTimeSpace;
    /// <summary>
    /// Parent position after the previous moving step, used as the start of the raycast that
    /// catches triggers crossed between frames.
    /// </summary>
    private Vector3 m_LastPosition = Vector3.zero;
    private Ray m_ray = new Ray();
    /// <summary>
    /// Mask with only the RoadController layer bit set, built in Awake.
    /// </summary>
    private int m_iLayerMask = 0;

    /// <summary>
    /// Pause run.
    /// </summary>
    public void Pause()
    {
        // Zeroing ForceSpeed makes Update read Master's CurSpeed again after unpausing; Update
        // does nothing while the flag is set.
        m_bIsPaused = true;
        ForceSpeed = 0f;
    }

    /// <summary>
    /// Replay run.
    /// </summary>
    public void Replay()
    {
        // ForceSpeed is left unchanged, so movement resumes at Master's CurSpeed, and the
        // animators receive that speed truncated to an int.
        m_bIsPaused = false;

        m_action.GetAvatarAnimator().SetInteger("Speed", (int)Master.Instance().CurSpeed);
        if ( m_action.KartNode != null )
        {
            m_action.KartNode.SetActive(true);
            
            Animator kartAni = m_action.GetKartAnimator();
            if( kartAni != null )
            {
                kartAni.SetInteger("Speed", (int)Master.Instance().CurSpeed);
            }
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Turns the layer index into a single-bit mask, e.g. layer 9 gives 512, so the raycast in
        // Update tests only that layer.
        m_iLayerMask = 1 << LayerMask.NameToLayer("RoadController");
        m_action = gameObject.GetComponentInChildren<ActionController>();
        // Master's CurSpeed starts at the attribute run speed; the animator's Speed parameter gets
        // its int part, so 3.7 becomes 3.
        m_fOriginalRunSpeed = Master.Instance().GetUniqueAttribute().fRunSpeed;
        Master.Instance().CurSpeed = m_fOriginalRunSpeed;
        m_fMaxSpeed = Master.Instance().GetUniqueAttribute().fMaxRunSpeed;
        m_action.GetAvatarAnimator().SetInteger("Speed", (int)Master.Instance().CurSpeed);
        Animator kartAni = m_action.GetKartAnimator();
        if( kartAni != null )
        {
            kartAni.SetInteger("Speed", (int)Master.Instance().CurSpeed);
        }

        // m_dDistance is still 0 here, so the parent is placed at the spline's start and
        // m_LastPosition matches it for the first raycast.
        Vector3 vPosition = RoadManager.Instance().GetPathSpline().GetPositionOnSpline(m_dDistance);
        transform.parent.position = vPosition;
        Quaternion quaternion = RoadManager.Instance().GetPathSpline().GetQuaternionOnSpline(m_dDistance);
        transform.parent.rotation = quaternion;
        m_LastPosition = transform.parent.position;

        // Both loops run until OnDestroy stops them.
        StartCoroutine(RunLookBack());
        StartCoroutine(Census());
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        // Stops the census and look-back loops, and any braking coroutine, before the animators'
        // speed is set to zero.
        StopAllCoroutines();

        m_action.GetAvatarAnimator().SetInteger("Speed", 0);

        Animator kartAni = m_action.GetKartAnimator();
        if( kartAni != null )
        {
            kartAni.SetInteger("Speed", 0);
        }
    }

    /// <summary>
    /// Raises the update event.
    /// </summary>
    void Update()
    {
        if (m_bIsPaused)
        {
            return;
        }

        // A zero timescale gives no movement; smoothDeltaTime evens out frame-time spikes.
        float dt = Time.timeScale == 0 ? 0 : Time.smoothDeltaTime;

        NormalSpeed = 0;
        ExternalSpeed = ForceSpeed;

        // ForceSpeed wins over Master's CurSpeed whenever it is nonzero, as during RoadEnd
        // braking.
        if (ForceSpeed != 0)
        {
            NormalSpeed = ForceSpeed;
        }
        else
        {
            NormalSpeed = Master.Instance().CurSpeed;
        }

        // Speed is capped only from above: CurSpeed 50 with a maximum of 40 moves at 40, which at
        // dt 0.02 is 0.8 units this frame.
        if (NormalSpeed > m_fMaxSpeed)
        {
            NormalSpeed = m_fMaxSpeed;
        }
        if (NormalSpeed != 0)
        {
            float delta = NormalSpeed * dt;
            m_dDistance += delta;

            int segIdx;
            double segParam;
            // Turns the accumulated distance into a segment index and parameter, which both the
            // position and the rotation lookups use.
            RoadManager.Instance().GetPathSpline().RecalculateParameter(m_dDistance, out segIdx, out segParam);

            {
                Vector3 vPosition = RoadManager.Instance().GetPathSpline().GetPositionOnSpline(segIdx, segParam);
                transform.parent.position = vPosition;
                Quaternion quaternion = RoadManager.Instance().GetPathSpline().GetQuaternionOnSpline(segIdx, segParam);
                transform.parent.rotation = quaternion;
            }

            // Distance and time count toward Master's totals only while the runner is short of the
            // spline's end.
            if (m_dDistance < RoadManager.Instance().GetPathSpline().GetSplineLength())
            {
                m_fTempDistance += delta;
                m_fTempTimeSpace += dt;
            }

            // Casts from the previous position toward the new one on the RoadController layer, so
            // a trigger passed over in one step still reaches RunTriggerCollider; only the single
            // hit the cast returns is handled.
            Vector3 vLastStepInfo = transform.parent.position - m_LastPosition;
            m_ray.origin = m_LastPosition;
            m_ray.direction = vLastStepInfo.normalized;

            RaycastHit hit;
            bool b = Physics.Raycast(m_ray, out hit, vLastStepInfo.sqrMagnitude, m_iLayerMask);
            if (b)
            {
                RunTriggerCollider(hit.collider);
            }

            // Updated only on steps that moved, so the next cast starts where the last movement
            // ended.
            m_LastPosition = transform.parent.position;
        }
    }

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTriggerEnter(Collider other)
    {
        // Same handling as the raycast path, so a trigger can arrive either way.
        RunTriggerCollider(other);
    }

    /// <summary>
    /// Runs the trigger collider.
    /// </summary>
    /// <param name="other">Other.</param>
    private void RunTriggerCollider(Collider other)
    {
        // Every tag below except RoadEnd destroys its trigger on contact, so later frames don't
        // meet it again.
        if (other.gameObject.tag.Equals("RoadEnter"))
        {
            Destroy(other.gameObject);
            // Adds a fixed share of the base speed: with base 3 and a returned 0.1, CurSpeed grows
            // by 0.3 at each RoadEnter.
            Master.Instance().CurSpeed += (m_fOriginalRunSpeed * RoadManager.Instance().GetRoadSpeedupPercentageOfMasterStand());
        }
        else if (other.gameObject.tag.Equals("RoadArrange"))
        {
            Destroy(other.gameObject);
            // Requests one new road from the road manager.
            RoadManager.Instance().LoadNewRoads(1);
        }
        else if (other.gameObject.tag.Equals("RoadRoute"))
        {
            // The trigger is destroyed before the Road lookup, so it is gone even when no Road
            // parent is found.
            Destroy(other.gameObject);

            SplineNode[] nodes;
            Road road = other.GetComponentInParent<Road>();

            if (road == null)
            {
                Debug.LogError("Error - Trigger 'RoadRoute' 1!");
                return;
            }

            // Wall channels follow the branch on their side; Middle only tells the manager to skip
            // and keeps the current spline.
            switch (m_action.Channel)
            {
                case RoadChannel.LeftWall:
                case RoadChannel.Left:
                    nodes = road.GetSplineNodesLeft();
                    road.SetNextAnchorRoute(RoadChannel.Left);

                    RoadManager.Instance().SkipRouteRoad(RoadChannel.Left);
                    break;

                case RoadChannel.Right:
                case RoadChannel.RightWall:
                    nodes = road.GetSplineNodesRight();
                    road.SetNextAnchorRoute(RoadChannel.Right);

                    RoadManager.Instance().SkipRouteRoad(RoadChannel.Right);
                    break;

                case RoadChannel.Middle:
                    RoadManager.Instance().SkipRouteRoad(RoadChannel.Middle);
                    return;

                default:
                    Debug.LogError("Error - Trigger 'RoadRoute' 2!");
                    return;
            }

            // Rebuilds the path spline from the chosen branch's nodes; all later distance math
            // uses this new spline.
            RoadManager.Instance().GetPathSpline().Clear();
            RoadManager.Instance().GetPathSpline().AddNodes(nodes);

            // The new distance is the straight-line gap from the runner to the spline's first
            // point, so a runner 5 units away gets 5; the runner is then snapped to that distance
            // along the branch.
            Vector3 t = transform.parent.position - RoadManager.Instance().GetPathSpline().GetPositionOnSpline(0);
            m_dDistance = t.magnitude;

            {
                int segIdx;
                double segParam;
                RoadManager.Instance().GetPathSpline().RecalculateParameter(m_dDistance, out segIdx, out segParam);

                Vector3 vPosition = RoadManager.Instance().GetPathSpline().GetPositionOnSpline(segIdx, segParam);
                transform.parent.position = vPosition;
                Quaternion quaternion = RoadManager.Instance().GetPathSpline().GetQuaternionOnSpline(segIdx, segParam);
                transform.parent.rotation = quaternion;
            }
        }
        else if (other.gameObject.tag.Equals("RoadPrompt"))
        {
            Destroy(other.gameObject);
            m_action.Prompt();
        }
        else if (other.gameObject.tag.Equals("RoadContinue"))
        {
            Destroy(other.gameObject);
            // Same branch swap as RoadRoute, but there is no Middle case, so Middle falls into the
            // error branch; the road manager skips the end road before the spline is rebuilt.
            SplineNode[] nodes;
            Road road = other.GetComponentInParent<Road>();

            if (road == null)
            {
                Debug.LogError("Error - Trigger 'RoadContinue' 1!");
                return;
            }

            switch (m_action.Channel)
            {
                case RoadChannel.LeftWall:
                case RoadChannel.Left:
                    nodes = road.GetSplineNodesLeft();
                    road.SetNextAnchorRoute(RoadChannel.Left);
                    break;

                case RoadChannel.Right:
                case RoadChannel.RightWall:
                    nodes = road.GetSplineNodesRight();
                    road.SetNextAnchorRoute(RoadChannel.Right);
                    break;

                default:
                    Debug.LogError("Error - Trigger 'RoadRoute' 2!");
                    return;
            }

            RoadManager.Instance().SkipEndRoad();

            RoadManager.Instance().GetPathSpline().Clear();
            RoadManager.Instance().GetPathSpline().AddNodes(nodes);

            Vector3 t = transform.parent.position - RoadManager.Instance().GetPathSpline().GetPositionOnSpline(0);
            m_dDistance = t.magnitude;
            {
                int segIdx;
                double segParam;
                RoadManager.Instance().GetPathSpline().RecalculateParameter(m_dDistance, out segIdx, out segParam);

                Vector3 vPosition = RoadManager.Instance().GetPathSpline().GetPositionOnSpline(segIdx, segParam);
                transform.parent.position = vPosition;
                Quaternion quaternion = RoadManager.Instance().GetPathSpline().GetQuaternionOnSpline(segIdx, segParam);
                transform.parent.rotation = quaternion;
            }

            // Runs only after the runner has been snapped onto the new branch.
            m_action.Continue();
        }
        else if (other.gameObject.tag.Equals("RoadEnd"))
        {
            // RoadEnd is not destroyed, so only the first hit starts the braking coroutine.
            if (!m_bRoadEnded)
            {
                m_bRoadEnded = true;
                StartCoroutine(RoadEnd());
            }
        }
    }

    /// <summary>
    /// Roads the end.
    /// </summary>
    private IEnumerator RoadEnd()
    {
        // Terminate runs at the start of braking; TerminateFinished runs only after the speed
        // reaches zero.
        m_action.Terminate();

        float fStopDistance = 10f;
        float fStopTime = 1f;

        // Moving the speed into ForceSpeed and zeroing CurSpeed keeps Update moving at the braking
        // speed and lets it stop once ForceSpeed reaches zero.
        ForceSpeed = Master.Instance().CurSpeed;
        Master.Instance().CurSpeed = 0f;
        // Uniform deceleration that brings the current speed to 0 after fStopTime.
        float acceleratedSpeed = -ForceSpeed / fStopTime;
        float interval = 0.05f;
        // Each 0.05 s tick removes a twentieth of the starting speed, so 20 drops by 1 per tick
        // and stops after about 20 ticks; a starting speed of 0 skips the loop, and Pause zeroing
        // ForceSpeed also ends it.
        while (ForceSpeed > 0f)
        {
            yield return new WaitForSeconds(interval);
            float v = ForceSpeed + acceleratedSpeed * interval;
            ForceSpeed = v;
        }

        // Clears any small value below zero left by the last tick.
        ForceSpeed = 0f;

        m_action.GetAvatarAnimator().SetInteger("Speed", 0);

        Animator kartAni = m_action.GetKartAnimator();
        if( kartAni != null )
        {
            kartAni.SetInteger("Speed", 0);
        }
        

        m_action.TerminateFinished();
    }

    /// <summary>
    /// Census this instance.
    /// </summary>
    private IEnumerator Census()
    {
        // Adds the per-frame totals to Master ten times a second; the zero checks skip the write
        // when nothing has built up.
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if (m_fTempDistance != 0f)
            {
                Master.Instance().CurDistance += m_fTempDistance;
                m_fTempDistance = 0f;
            }

            if (m_fTempTimeSpace != 0f)
            {
                Master.Instance().CurRunTimeSpace += m_fTempTimeSpace;
                m_fTempTimeSpace = 0f;
            }
        }
    }

    /// <summary>
    /// Runs the LookBack.
    /// </summary>
    private IEnumerator RunLookBack()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);

            // Range(0, 13) yields 0 to 12, so roughly one second in thirteen plays a look-back;
            // Range(1, 3) then picks RunLookBack1 or RunLookBack2 for both animators.
            int random = Random.Range(0, 13);
            if (random == 0)
            {
                random = Random.Range(1, 3);
                m_action.GetAvatarAnimator().SetTrigger("RunLookBack" + random);
                
                Animator kartAni = m_action.GetKartAnimator();
                if( kartAni != null )
                {
                    kartAni.SetTrigger("RunLookBack" + random);
                }
            }
        }
    }
}
