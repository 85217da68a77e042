/*
 * Moves the character vertically each frame with constant-acceleration motion, then snaps it onto
 * ground found by three short downward raycasts against the Terrain layer. m_fFallSpeed is signed,
 * with positive meaning downward. Jump and Spring set it negative to launch the character upward,
 * Drop sets it to the configured fall speed, and Update integrates it until a ray hit lands the
 * character. Landing clears the jump or spring state, resets the animator bools on the avatar and
 * the optional kart, and reports the finished action to the ActionController. IsPausing freezes
 * all of this, gravity included.
 */
using UnityEngine;

public class Fall : MonoBehaviour
{
    private ActionController m_action = null;

    private bool m_bIsPause = false;

    /// <summary>
    /// Names the animator bool for the current airborne pose. Landing and Drop clear whichever name
    /// was set last, so Jump and Spring replace it before setting it true.
    /// </summary>
    private string m_strJumpAnimator = "Jump1";
    private int m_iJumpAnimatorNumber = 0;

    private float m_fOriginalJumpSpeed = 4f;
    /// <summary>
    /// Lowered during the rising part of a jump, and set back to m_fGravity in Update once the
    /// character starts descending.
    /// </summary>
    private float m_fAcceleration = 0; // 重力加速度
    private float m_fJumpAcceleration = 0; // 跳跃加速度
    private float m_fOriginalFallSpeed = 4f;
    private float m_fFallSpeed = 0;                  // 下落速度
    private float m_fGravity = 9.8f; // 重力加速度A
    private bool m_bIsSpring = false;              // 是否弹跳
    private bool m_bIsJumping = false;              // 是否跳跃

    private Transform m_RayMiddleTrans = null;         // 射线检测中间点
    private Transform m_RayLeftTrans = null;         // 射线检测左边点
    private Transform m_RayRightTrans = null;         // 射线检测右边点

    private Ray m_ray = new Ray();
    private int m_iLayerMask = 0;

    public bool IsPausing
    {
        get { return m_bIsPause; }
        set { m_bIsPause = value; }
    }

    public bool IsSpring
    {
        get { return m_bIsSpring; }
    }

    public bool IsJumping
    {
        get { return m_bIsJumping; }
    }

    /// <summary>
    /// 弹起位移
    /// </summary>
    public void Spring(float fJumpSpeed)
    {
        // A spring can interrupt a jump in progress. The jump animation is cleared and the Jump
        // action is reported ended first, so landing only has the spring state to clean up.
        if (m_bIsJumping)
        {
            m_action.GetAvatarAnimator().SetBool(m_strJumpAnimator, false);

            Animator animator = m_action.GetKartAnimator();
            if (animator != null)
            {
                animator.SetBool(m_strJumpAnimator, false);
            }

            m_bIsJumping = false;
            m_action.OnActionEnded(ActionController.ActionType.Jump);
        }

        // Launches upward at the given speed under full gravity, without the jump-acceleration
        // reduction that Jump applies.
        m_fFallSpeed = -fJumpSpeed;
        m_fAcceleration = m_fGravity;
        m_bIsSpring = true;
        m_action.GetMasterEffect().StartEffect_TriggerSpring();

        // 坐骑处于上马和下马的时候，掉陷阱变成这个动画
        if (m_action.IsRiding() == false)
        {
            // While riding, no spring animation is set and m_strJumpAnimator keeps its previous
            // name.
            m_strJumpAnimator = "TanHuangJump";
            m_action.GetAvatarAnimator().SetBool(m_strJumpAnimator, true);

            Animator animator = m_action.GetKartAnimator();
            if (animator != null)
            {
                animator.SetBool(m_strJumpAnimator, true);
            }
        }
    }

    /// <summary>
    /// 跳跃
    /// </summary>
    public void Jump()
    {
        // A jump is ignored while already jumping, so there is no second jump in the air.
        if (m_bIsJumping)
            return;
        m_fFallSpeed = -m_fOriginalJumpSpeed;
        // The rise uses gravity minus the jump acceleration, clamped to at least 1. For example,
        // gravity 9.8 and jump acceleration 5 give 4.8, so a jump speed of 4 peaks after about
        // 0.83 s.
        m_fAcceleration = m_fGravity - m_fJumpAcceleration;
        if (m_fAcceleration <= 1f)
        {
            m_fAcceleration = 1f;
            Debug.LogError("Jump acceleration is too small!");
        }
        m_bIsJumping = true;

        // 坐骑处于上马和下马的时候，跳跃变成这个动画
        if (m_action.IsRiding() == false)
        {
            // The int overload of Random.Range excludes the upper bound, so with
            // iJumpAnimatorNumber 3 this picks Jump1, Jump2 or Jump3.
            m_strJumpAnimator = "Jump" + Random.Range(1, m_iJumpAnimatorNumber + 1);

            m_action.GetAvatarAnimator().SetBool(m_strJumpAnimator, true);

            Animator animator = m_action.GetKartAnimator();
            if (animator != null)
            {
                animator.SetBool(m_strJumpAnimator, true);
            }
        }
    }

    public void Drop()
    {
        // Replaces any upward speed with the downward fall speed and clears the current airborne
        // animation. m_bIsJumping stays set until Update lands the character.
        m_fFallSpeed = m_fOriginalFallSpeed;
        m_action.GetAvatarAnimator().SetBool(m_strJumpAnimator, false);

        Animator animator = m_action.GetKartAnimator();
        if (animator != null)
        {
            animator.SetBool(m_strJumpAnimator, false);
        }
    }

    void Awake()
    {
        // Bit mask that limits the ground raycasts to the Terrain layer.
        m_iLayerMask = 1 << LayerMask.NameToLayer("Terrain");
        m_RayMiddleTrans = this.transform.FindChild("Ray");
        // All three ray points are required. Without any one of them the component removes itself
        // before Update ever runs.
        if (m_RayMiddleTrans == null)
        {
            Debug.LogError("Can't find 'Ray' node under 'Master' node!");
            Object.Destroy(this);
            return;
        }

        m_RayLeftTrans = this.transform.FindChild("Ray1");
        if (m_RayLeftTrans == null)
        {
            Debug.LogError("Can't find 'Ray1' node under 'Master' node!");
            Object.Destroy(this);
            return;
        }

        m_RayRightTrans = this.transform.FindChild("Ray2");
        if (m_RayRightTrans == null)
        {
            Debug.LogError("Can't find 'Ray2' node under 'Master' node!");
            Object.Destroy(this);
            return;
        }

        m_action = this.gameObject.GetComponentInChildren<ActionController>();
        m_fGravity = Master.Instance().GetCommonAttribute().fGravity;
        m_fAcceleration = m_fGravity;
        m_fJumpAcceleration = Master.Instance().GetUniqueAttribute().fJumpAcceleration;
        m_fOriginalJumpSpeed = Master.Instance().GetUniqueAttribute().fJumpSpeed;
        m_fOriginalFallSpeed = Master.Instance().GetUniqueAttribute().fFallSpeed;
        m_iJumpAnimatorNumber = Master.Instance().GetUniqueAttribute().iJumpAnimatorNumber;
    }

    void Update()
    {
        if (IsPausing)
            return;
        // A time scale of zero gives a zero step, so nothing moves while time is stopped.
        float fDeltaTime = Time.timeScale == 0f ? 0f : Time.smoothDeltaTime;

        // Displacement is v·dt + ½·a·dt², applied before the speed is advanced by a·dt. A positive
        // value moves the character down its local axis.
        Vector3 fallMovement = Vector3.down * (m_fFallSpeed + 0.5f * m_fAcceleration * fDeltaTime) * fDeltaTime;
        this.transform.Translate(fallMovement, Space.Self);
        m_fFallSpeed += m_fAcceleration * fDeltaTime;

        // 下落过程中，检测是否有碰撞
        if (m_fFallSpeed >= 0f)
        {
            // 空格一起一落处理
            m_fAcceleration = m_fGravity;

            // 10 marks "no hit": every ray is capped at length 1, so any real hit distance is at
            // most 1.
            float distance = 10f;
            m_ray.origin = m_RayMiddleTrans.position;
            m_ray.direction = -m_RayMiddleTrans.up;
            RaycastHit hit;
            // The middle ray is tried first. The side rays are used only when it misses, and the
            // nearer of their hits wins.
            bool bIsHit = Physics.Raycast(m_ray, out hit, 1f, m_iLayerMask);
            if (!bIsHit)
            {
                m_ray.origin = m_RayLeftTrans.position;
                m_ray.direction = -m_RayLeftTrans.up;
                bIsHit = Physics.Raycast(m_ray, out hit, 1f, m_iLayerMask);
                if (bIsHit)
                    distance = hit.distance;

                m_ray.origin = m_RayRightTrans.position;
                m_ray.direction = -m_RayRightTrans.up;
                bIsHit = Physics.Raycast(m_ray, out hit, 1f, m_iLayerMask);
                if (bIsHit)
                    distance = Mathf.Min(distance, hit.distance);
            }
            else
            {
                distance = hit.distance;
            }

            // With no ground within 1 unit, falling continues. Otherwise the speed is zeroed and
            // the character is lifted by 1 − distance: a hit at 0.4 raises it 0.6, leaving the
            // ground 1 unit below the ray point.
            if (distance == 10f)
                return;

            // Update fall speed to 0
            m_fFallSpeed = 0f;

            // Move the player to the surface of the ground
            this.transform.Translate(Vector3.up * (1 - distance), Space.Self);
            // This block runs on every grounded frame, but the flags make the animator reset and
            // the action report happen once per jump or spring.
            if (m_bIsJumping)
            {
                m_action.GetAvatarAnimator().SetBool(m_strJumpAnimator, false);

                Animator animator = m_action.GetKartAnimator();
                if (animator != null)
                {
                    animator.SetBool(m_strJumpAnimator, false);
                }

                m_bIsJumping = false;
                m_action.OnActionEnded(ActionController.ActionType.Jump);
            }

            if (m_bIsSpring)
            {
                m_action.GetAvatarAnimator().SetBool(m_strJumpAnimator, false);

                Animator animator = m_action.GetKartAnimator();
                if (animator != null)
                {
                    animator.SetBool(m_strJumpAnimator, false);
                }

                // Stops the effect started in Spring before reporting the Spring action ended.
                m_action.GetMasterEffect().StopEffect_TriggerSpring();                

                m_bIsSpring = false;
                m_action.OnActionEnded(ActionController.ActionType.Spring);
            }
        }
    }
}
