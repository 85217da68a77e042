/*
 * Drives a runner character by adding and removing one MonoBehaviour per action (Appear, Run,
 * Fall, Left, Right, Roll, Die, Ride, Fly, Attack) on its own GameObject. It keeps one field per
 * action, and a non-null field is the only "is doing it" state. Touch input comes from a
 * FingerMotionDetector found in Awake and is turned into a swipe direction. Four accept flags gate
 * each direction, which then maps to Roll, Jump, MoveLeft or MoveRight. Action components report
 * back through OnActionEnded. Death, revival, riding and flying run as coroutines that destroy
 * clashing actions, wait one frame, then add the new component.
 */
using System;
using System.Collections;
using UnityEngine;

public class ActionController : MonoBehaviour
{
    public enum ActionType
    {
        Run,       // 奔跑
        Fall,      // 跳跃/下坠
        Left,      // 左移
        Right,     // 右移
        Roll,      // 翻滚
        Jump,      // 跳跃
        Spring,    // 弹性板跳跃
        Die,       // 死亡
        Fly,       // 飞行设备
        Ride,      // 骑马驰骋
        Attack,    // 攻击
        Appear     // 开局
    }

    public enum DeadType
    {
        Normal,    // 一般死亡
        Impact,    // 撞击死亡
        River,     // 河中死亡
        Abyss      // 坠崖死亡
    }

    private enum FingerDetectState
    {
        None,
        Detecting
    }

    /// <summary>
    /// When true, GetSwipeDirection swaps Left and Right for horizontal swipes; vertical swipes are
    /// unaffected.
    /// </summary>
    private bool m_bIsReverseFingerHorizontal = false;
    public bool IsReverseFingerHorizontal
    {
        get { return m_bIsReverseFingerHorizontal; }
        set { m_bIsReverseFingerHorizontal = value; }
    }

    /// <summary>
    /// GetChannelStopX turns this lane into a local x position, and ReliveCoroutine overwrites it
    /// from the relive channel.
    /// </summary>
    private RoadChannel m_eChannel = RoadChannel.Middle; //角色当前通道
    public RoadChannel Channel
    {
        get { return m_eChannel; }
        set { m_eChannel = value; }
    }

    /// <summary>
    /// The four accept flags gate OnFingerSwipe per direction; Die clears all four, the Appear
    /// component clears them during the opening, and Relive sets them back to true.
    /// </summary>
    private bool m_bIsAcceptFingerUp = true;
    public bool IsAcceptFingerUp
    {
        get { return m_bIsAcceptFingerUp; }
        set { m_bIsAcceptFingerUp = value; }
    }

    private bool m_bIsAcceptFingerDown = true;
    public bool IsAcceptFingerDown
    {
        get { return m_bIsAcceptFingerDown; }
        set { m_bIsAcceptFingerDown = value; }
    }

    private bool m_bIsAcceptFingerLeft = true;
    public bool IsAcceptFingerLeft
    {
        get { return m_bIsAcceptFingerLeft; }
        set { m_bIsAcceptFingerLeft = value; }
    }

    private bool m_bIsAcceptFingerRight = true;
    public bool IsAcceptFingerRight
    {
        get { return m_bIsAcceptFingerRight; }
        set { m_bIsAcceptFingerRight = value; }
    }

    /// <summary>
    /// Filled lazily by the Get...Animator methods and cached; m_Kart is set only in Awake, and
    /// only when a kart is equipped and its node is found.
    /// </summary>
    private Animator m_AvatarAnimator = null;
    private Animator m_HorseAnimator = null;
    private Animator m_KartAnimator = null;
    private GameObject m_Kart = null;

    private CameraController m_CameraController = null;
    private MasterEffect m_MasterEffect = null;

    /// <summary>
    /// A non-null field means that action component exists, and the Is... queries below read only
    /// that. Unity finishes a Destroy at frame end, so a destroyed field still tests non-null for
    /// the rest of the frame, which is why the coroutines yield once before adding a replacement.
    /// </summary>
    private Run m_run = null;
    private Fall m_fall = null;
    private Left m_left = null;
    private Right m_right = null;
    private Roll m_roll = null;
    private Die m_die = null;
    private Ride m_ride = null;
    private Fly m_fly = null;
    private Attack m_attack = null;
    private Appear m_appear = null;

    private FingerDetectState m_FingerDetectState = FingerDetectState.None;  //当前手指事件以手指按下开始到抬起结束, 在此间手指发生了移动
    FingerMotionDetector m_FingerDetector = null;

    /// <summary>
    /// Screen position in pixels where the current touch started; swipe vectors are measured from
    /// it.
    /// </summary>
    private Vector2 m_FingerDownPoint = Vector2.zero;
    /// <summary>
    /// 1/√2 ≈ 0.707, the cosine of 45°: a swipe counts as vertical or horizontal only when that
    /// component is at least this fraction of the swipe's length.
    /// </summary>
    private static readonly float s_fTolerance = 1.0f / (float)Math.Sqrt(2);

    /// <summary>
    /// RelivedEvent fires in ReliveCoroutine and DeadEvent when the Die component is added.
    /// DeadFinishedEvent and AppearFinishedEvent fire from OnActionEnded, and FingerHandleEvent on
    /// each recognised swipe. The prompt, continue and terminate events fire only from their
    /// matching public methods.
    /// </summary>
    public event OnRelived RelivedEvent;
    public event OnAppearFinished AppearFinishedEvent;
    public event OnDead DeadEvent;
    public event OnDeadFinished DeadFinishedEvent;
    public event OnTerminate TerminateEvent;
    public event OnTerminateFinished TerminateFinishedEvent;
    public event OnContinue ContinueEvent;
    public event OnPrompt PromptEvent;
    public event OnFingerHandle FingerHandleEvent;

    public GameObject KartNode
    {
        get { return m_Kart; }
    }

    /// <summary>
    /// Jump and spring state live in the Fall component; with no Fall component both queries report
    /// false.
    /// </summary>
    public bool IsJumping()
    {
        return (m_fall != null) ? m_fall.IsJumping : false;
    }

    public bool IsSpring()
    {
        return (m_fall != null) ? m_fall.IsSpring : false;
    }

    public bool IsDying()
    {
        return (m_die != null) ? true : false;
    }

    public bool IsMoveingLeft()
    {
        return (m_left != null) ? true : false;
    }

    public bool IsMoveingRight()
    {
        return (m_right != null) ? true : false;
    }

    public bool IsRolling()
    {
        return (m_roll != null) ? true : false;
    }

    public bool IsRunning()
    {
        return (m_run != null) ? true : false;
    }

    public bool IsFalling()
    {
        return (m_fall != null) ? true : false;
    }

    public bool IsRiding()
    {
        return (m_ride != null) ? true : false;
    }

    public bool IsFlying()
    {
        return (m_fly != null) ? true : false;
    }

    public bool IsAttacking()
    {
        return (m_attack != null) ? true : false;
    }

    public bool IsAppearing()
    {
        return (m_appear != null) ? true : false;
    }

    public CameraController GetCameraController()
    {
        // Looked up once and cached; if it is missing, an error is logged, null is returned and
        // the lookup is retried on the next call.
        if (m_CameraController == null)
        {
            m_CameraController = gameObject.GetComponent<CameraController>();
            if (m_CameraController == null)
            {
                Debug.LogError("Can't find 'CameraController' script in 'Master' node!");
                return null;
            }
        }

        return m_CameraController;
    }

    public MasterEffect GetMasterEffect()
    {
        if (m_MasterEffect == null)
        {
            // Searches this object and its children, caches the first hit, and retries on later
            // calls if none was found.
            m_MasterEffect = gameObject.GetComponentInChildren<MasterEffect>();
            if (m_MasterEffect == null)
            {
                Debug.LogError("Can't find 'MasterEffect' script in 'Master' children!");
                return null;
            }
        }

        return m_MasterEffect;
    }

    public Animator GetAvatarAnimator()
    {
        if (m_AvatarAnimator == null)
        {
            // The avatar is the first Animator on this object or its children whose GameObject tag
            // equals Master's AvatarTag; later matches are ignored.
            Animator[] allAnimator = gameObject.GetComponentsInChildren<Animator>();
            if (allAnimator == null)
            {
                Debug.LogError("Can't find any animator in 'Master' node!");
                return null;
            }

            for (int i = 0; i < allAnimator.Length; ++i)
            {
                if (allAnimator[i].gameObject.tag.Equals(Master.Instance().AvatarTag))
                {
                    m_AvatarAnimator = allAnimator[i];
                    break;
                }
            }

            if (m_AvatarAnimator == null)
            {
                Debug.LogError("Can't find avatar animator!");
                return null;
            }
        }

        return m_AvatarAnimator;
    }

    public Animator GetHorseAnimator()
    {
        if (m_HorseAnimator == null)
        {
            // Same search as the avatar animator, matching Master's HorseTag instead.
            Animator[] allAnimator = gameObject.GetComponentsInChildren<Animator>();
            if (allAnimator == null)
            {
                Debug.LogError("Can't find any animator in 'Master' node!");
                return null;
            }

            for (int i = 0; i < allAnimator.Length; ++i)
            {
                if (allAnimator[i].gameObject.tag.Equals(Master.Instance().HorseTag))
                {
                    m_HorseAnimator = allAnimator[i];
                    break;
                }
            }

            if (m_HorseAnimator == null)
            {
                Debug.LogError("Can't find horse animator!");
                return null;
            }
        }

        return m_HorseAnimator;
    }

    public Animator GetKartAnimator()
    {
        // Without a kart node this returns null without logging, which callers use to skip kart
        // animations.
        if (m_KartAnimator == null && m_Kart != null)
        {
            m_KartAnimator = m_Kart.GetComponentInChildren<Animator>();
            if (m_KartAnimator == null)
            {
                Debug.LogError("Can't find animator in 'Kart' node!");
                return null;
            }
        }

        return m_KartAnimator;
    }

    //停止所有临时动作 跑步动画, 左右移动动画, 滚动动画, 死亡动画
    //外界仅有权管理跑步动画(暂停或继续). 其他动画, 如左右移动或滚动, 是有游戏系统(角色动画系统/场景动画系统)动态管理的
    public void StopAllActions()
    {
        // Clears Road's dynamic sprites, then destroys each action component that exists; the
        // fields only read as null once Unity completes the destruction at frame end.
        Road.ClearDynamicSprite();

        if (IsAppearing())
        {
            Destroy(m_appear);
        }

        if (IsRunning())
        {
            Destroy(m_run);
        }

        if (IsFalling())
        {
            Destroy(m_fall);
        }

        if (IsMoveingLeft())
        {
            Destroy(m_left);
        }

        if (IsMoveingRight())
        {
            Destroy(m_right);
        }

        if (IsRolling())
        {
            Destroy(m_roll);
        }

        if (IsRiding())
        {
            Destroy(m_ride);
        }
        
        if (IsFlying())
        {
            Destroy(m_fly);
        }

        if (IsDying())
        {
            Destroy(m_die);
        }

        if (IsAttacking())
        {
            Destroy(m_attack);
        }
    }

    public void Prompt()
    {
        if (PromptEvent != null)
        {
            PromptEvent();
        }
    }

    public void Continue()
    {
        if (ContinueEvent != null)
        {
            ContinueEvent();
        }
    }

    public void Terminate()
    {
        if (TerminateEvent != null)
        {
            TerminateEvent();
        }
    }

    public void TerminateFinished()
    {
        if (TerminateFinishedEvent != null)
        {
            TerminateFinishedEvent();
        }
    }

    public void Relive(int iValue)
    {
        // Revival re-enables all four swipe directions that Die switched off.
        IsAcceptFingerLeft = true;
        IsAcceptFingerRight = true;
        IsAcceptFingerUp = true;
        IsAcceptFingerDown = true;

        //原地满血复活
        if (iValue == 0)
        {
            Master.Instance().ResetLife();    //主将满血
            Master.Instance().GetTemporaryQuality().isRmbRelive = true; //标记为元宝原地复活 此标记作用有二: (1) 经典模式坠落悬空的(主将经验~0)复活需要这个标记 (2) 营地通关账单需要这个标记
        }
        else if (iValue > 0) //上次进度复活
        {
            // A positive value sets current life and also records it as PetManager's master
            // origin, e.g. Relive(80) leaves CurLife at 80.
            Master.Instance().GetTemporaryQuality().isRmbRelive = false;
            Master.Instance().CurLife = iValue;
            PetManager.Instance().m_MasterMaxOrigin = iValue;
        }
        else if (iValue == -1)
        {
            // -1 only clears the flag and keeps life as it is; any other negative value leaves
            // both the flag and life unchanged.
            Master.Instance().GetTemporaryQuality().isRmbRelive = false;
        }

        //角色本次复活处理过程中的一些必要工作
        Master.Instance().GetTemporaryQuality().bIsDead = false;

        // The rest runs as a coroutine so the Die component can be destroyed and the character
        // repositioned one frame later.
        StartCoroutine(ReliveCoroutine());
    }

    public void Appear()
    {
        // No opening while dying or while one is already running; Awake calls this once at start.
        if (IsDying() || IsAppearing())
        {
            return;
        }

        m_appear = gameObject.AddComponent<Appear>();
    }

    public void Run()
    {
        // Run is refused during death or when already running; OnActionEnded(Appear) is where the
        // shown code starts it.
        if (IsDying() || IsRunning())
        {
            return;
        }

        m_run = gameObject.AddComponent<Run>();
    }

    public void Fall()
    {
        // Only a duplicate Fall is refused; unlike Run, there is no death check here.
        if (IsFalling())
        {
            return;
        }

        m_fall = gameObject.AddComponent<Fall>();
    }

    public void FallPause(bool bIsPause)
    {
        if (IsFalling())
        {
            // Pausing is forwarded to the Fall component; with none, the call does nothing.
            m_fall.IsPausing = bIsPause;
        }
    }

    public void Spring(float fRunSpeed, float fJumpSpeed)
    {
        if (IsDying() || IsFlying())
        {
            return;
        }

        // A spring needs both a Run and a Fall component: Run receives the forced speed and Fall
        // the launch speed.
        if (!IsRunning() || !IsFalling())
        {
            return;
        }

        m_run.ForceSpeed = fRunSpeed;
        m_fall.Spring(fJumpSpeed);
    }

    public void MoveLeft()
    {
        if (IsDying())
        {
            return;
        }

        if (IsMoveingLeft())
        {
            return;
        }

        // Left and Right exclude each other: the new move is added, then the opposite one is
        // destroyed, so a left swipe during a right move reverses it.
        m_left = gameObject.AddComponent<Left>();
        if (IsMoveingRight())
        {
            Destroy(m_right);
        }
    }
	
    public void MoveRight()
    {
        if (IsDying())
        {
            return;
        }

        if (IsMoveingRight())
        {
            return;
        }

        m_right = gameObject.AddComponent<Right>();  
        if (IsMoveingLeft())
        {
            Destroy(m_left);
        }
    }

    public void Jump()
    {
        if (IsDying())
        {
            return;
        }

        // No jump during a spring launch or a flight; a roll in progress is cancelled so the jump
        // can start.
        if (IsSpring())
        {
            return;
        }

        if (IsFlying())
        {
            return;
        }

        
        if (IsRolling())
        {
            Destroy(m_roll);
        }

        // The jump is started on the Fall component only when not already jumping, so a second
        // up-swipe while airborne is ignored.
        if (IsJumping() == false)
        {
            m_fall.Jump();
        }
    }

    public void Roll()
    {
        if (IsDying())
        {
            return;
        }

        if (IsSpring())
        {
            return;
        }

        if (IsRiding())
        {
            return;
        }

        if (IsFlying())
        {
            return;
        }

        // Rolling while in the air first makes Fall drop the character.
        if (IsJumping())
        {
            m_fall.Drop();
        }

        // A roll during a roll restarts its length from the role's fRollTime instead of adding
        // another component.
        if (!IsRolling())
        {
            m_roll = gameObject.AddComponent<Roll>();
        }
        else
        {
            m_roll.TotalRollTime = Master.Instance().GetUniqueAttribute().fRollTime;
        }
    }

    //Keep(原样复活), Left(左通道复活), Middle(中通道复活), Right(右通道复活)
    public void Die(DeadType type, ReliveChannel channel)
    {
        // Input is frozen and the run paused at once; DieCoroutine adds the Die component itself
        // one frame later.
        IsAcceptFingerLeft = false;
        IsAcceptFingerRight = false;
        IsAcceptFingerUp = false;
        IsAcceptFingerDown = false;

        if (IsRunning())
        {
            m_run.Pause();
        }

        StartCoroutine(DieCoroutine(type, channel));
    }

    /// <summary>
    /// The shorter overloads default to ReliveChannel.Keep and then to DeadType.Normal.
    /// </summary>
    public void Die(DeadType type)
    {
        Die(type, ReliveChannel.Keep);
    }

    public void Die()
    {
        Die(DeadType.Normal);
    }

	public void RunPause(bool bIsPause) 
	{
		// Pausing works even during death, but resuming is refused while dying, so the run stays
		// stopped until revival.
		if (bIsPause) 
		{
			if (IsRunning ()) 
			{
				m_run.Pause ();
			}
		} 
		else 
		{
            if (IsDying())
            {
                return;
            }

			if (IsRunning ()) 
			{
				m_run.Replay ();
			}
		}
	}

    public void Ride(float fSpeed, float fTime, string strHorseName)
    {
        // Riding and flying are coroutines because they destroy the previous ride or flight and
        // wait a frame before adding the new one.
        StartCoroutine(RideCoroutine(fSpeed, fTime, strHorseName));
    }

    public void Fly(float fSpeed, float fHeight, float fTime, string strPlaneName)
    {
        StartCoroutine(FlyCoroutine(fSpeed, fHeight, fTime, strPlaneName));
    }

    public void Attack()
    {
        // Only death blocks an attack; the Attack component removes itself afterwards.
        if (IsDying())
        {
            return;
        }

        m_attack = gameObject.AddComponent<Attack>();
    }

    //动作停止的主动回调
    public void OnActionEnded(ActionType eType)
    {
        // Spring, Fly and Ride end by clearing the forced run speed set when they began. Appear
        // hands over to play by starting Fall and Run, and Die only relays DeadFinishedEvent.
        // Other action types are ignored.
        switch (eType)
        {
            case ActionType.Spring:
            case ActionType.Fly:
            case ActionType.Ride:
                if (IsRunning())
                {
                    m_run.ForceSpeed = 0;
                }
                break;
            case ActionType.Appear:
                Fall();
                Run();
                if (AppearFinishedEvent != null)
                {
                    AppearFinishedEvent();
                }
                break;
            case ActionType.Die:
                if (DeadFinishedEvent != null)
                {
                    DeadFinishedEvent();
                }
                break;
        }
    }


    public float GetChannelStopX()
    {
        // Lane to local x: Middle is 0 and Left/Right are ∓fChannelSpace. The walls add fWallSpace
        // beyond that; e.g. with fChannelSpace 2 and fWallSpace 1, LeftWall gives -3 and Right
        // gives 2.
        switch (m_eChannel)
        {
            case RoadChannel.Left:
                return -Master.Instance().GetCommonAttribute().fChannelSpace;
            case RoadChannel.Right:
                return Master.Instance().GetCommonAttribute().fChannelSpace;
            case RoadChannel.LeftWall:
                return -Master.Instance().GetCommonAttribute().fChannelSpace - Master.Instance().GetCommonAttribute().fWallSpace;
            case RoadChannel.RightWall:
                return Master.Instance().GetCommonAttribute().fChannelSpace + Master.Instance().GetCommonAttribute().fWallSpace;
        }

        return 0;
    }

    void Awake()
    {
        // Touch input comes from the FingerMotionDetector on the scene object named FingerEvent;
        // without it, swipes never reach this controller.
        GameObject obj = GameObject.Find("FingerEvent");
        if (obj != null)
        {
            m_FingerDetector = obj.GetComponent<FingerMotionDetector>();
            if (m_FingerDetector != null)
            {
                m_FingerDetector.OnFingerMove += OnFingerMove;
            }
        }

        // A non-zero kart ID means a kart is equipped, and its node is the child named by Master's
        // KartTag.
        if (Master.Instance().GetPerpetualQuality().CurKartID != 0)
        {
            //获得坐骑节点 与animator挂载在同一节点
            Transform tsm = gameObject.transform.FindChild(Master.Instance().KartTag);
            if (tsm == null)
            {
                Debug.LogError("Kart is existed, but cann't find its node with 'Kart' tag!");
            }
            else
            {
                m_Kart = tsm.gameObject;
            }
        }

        // Cached now so later animations can test for a kart without searching; it stays null when
        // no kart node was found.
        m_KartAnimator = GetKartAnimator();

        // The character starts with the opening action, which later starts Fall and Run through
        // OnActionEnded.
        Appear();
    }

    void OnDestroy()
    {
        // Unsubscribing stops the detector from calling into a destroyed controller; the kart is
        // shown again in case an action had hidden it.
        if (m_FingerDetector != null)
        {
            m_FingerDetector.OnFingerMove -= OnFingerMove;
        }

        if (m_Kart != null)
        {
            m_Kart.SetActive(true);
        }
    }
	
    private void OnFingerMove(FingerMotionEvent e)
    {
        if (e.Phase == FingerMotionPhase.Started)  //This event is sent the frame in which the user puts down a finger.
        {
            // A swipe fires at most once per touch, either mid-drag or on lift; Detecting marks
            // that it has not fired yet.
            m_FingerDetectState = FingerDetectState.Detecting;
            m_FingerDownPoint = e.Position;
        }
        else if (e.Phase == FingerMotionPhase.Updated)
        {
            if (m_FingerDetectState == FingerDetectState.Detecting)
            {
                // While dragging, a swipe fires as soon as the distance in centimetres exceeds
                // fFingerDetectMaxDistance. The state then drops to None so the lift does not fire
                // it again.
                Vector2 vektorMove = e.Position - m_FingerDownPoint;
                float fCentimeterDis = FingerGestures.Convert(vektorMove.magnitude, DistanceUnit.Pixels, DistanceUnit.Centimeters);
                if (fCentimeterDis > Master.Instance().GetCommonAttribute().fFingerDetectMaxDistance)
                {
                    m_FingerDetectState = FingerDetectState.None;
                    FingerGestures.SwipeDirection swDir = GetSwipeDirection(vektorMove);
                    OnFingerSwipe(swDir);
                }
            }
        }
        else if (e.Phase == FingerMotionPhase.Ended)  //This event is sent the frame in which the user lifts a finger.
        {
            if (m_FingerDetectState == FingerDetectState.Detecting)
            {
                // On lift, a touch that never reached the max distance still counts if it passed
                // fFingerDetectMinDistance; shorter touches do nothing.
                Vector2 vektorMove = e.Position - m_FingerDownPoint;
                float fCentimeterDis = FingerGestures.Convert(vektorMove.magnitude, DistanceUnit.Pixels, DistanceUnit.Centimeters);
                if (fCentimeterDis > Master.Instance().GetCommonAttribute().fFingerDetectMinDistance)
                {
                    FingerGestures.SwipeDirection swDir = GetSwipeDirection(vektorMove);
                    OnFingerSwipe(swDir);
                }
            }

            // Reset on every lift, so the next touch starts fresh.
            m_FingerDetectState = FingerDetectState.None;
        }
    }

    private FingerGestures.SwipeDirection GetSwipeDirection(Vector2 move)
    {
        // Vertical is tested first. Move (3,4) has length 5 and tolerance ≈3.54, so y=4 gives Up.
        // Move (4,3) fails both y tests, and x=4 gives Right, or Left when reversed.
        float magnitude = move.magnitude;
        float tolerance = magnitude * s_fTolerance;
        FingerGestures.SwipeDirection swipeDir = FingerGestures.SwipeDirection.None;
        if (move.y >= tolerance)
        {
            swipeDir = FingerGestures.SwipeDirection.Up;
        }
        else if (move.y <= -tolerance)
        {
            swipeDir = FingerGestures.SwipeDirection.Down;
        }
        else if (move.x >= tolerance)
        {
            if (IsReverseFingerHorizontal)
            {                
                swipeDir = FingerGestures.SwipeDirection.Left;
            }
            else
            {                
                swipeDir = FingerGestures.SwipeDirection.Right;
            }
        }
        else if (move.x <= -tolerance)
        {
            if (IsReverseFingerHorizontal)
            {             
                swipeDir = FingerGestures.SwipeDirection.Right;
            }
            else
            {                
                swipeDir = FingerGestures.SwipeDirection.Left;
            }
        }

        return swipeDir;        
    }

    private void OnFingerSwipe(FingerGestures.SwipeDirection dir)
    {
        // FingerHandleEvent is raised for each recognised swipe, even one whose direction is
        // currently refused; the action itself runs only if its accept flag is set.
        if (FingerHandleEvent != null)
        {
            FingerHandleEvent(dir);
        }
        switch (dir)
        {
            case FingerGestures.SwipeDirection.Down:
                if (IsAcceptFingerDown)
                {
                    Roll();
                }
                break;
            case FingerGestures.SwipeDirection.Up:
                if (IsAcceptFingerUp)
                {                    
                    Jump();
                }
                break;
            case FingerGestures.SwipeDirection.Left:
                if (IsAcceptFingerLeft)
                {
                    MoveLeft();
                }
                break;
            case FingerGestures.SwipeDirection.Right:
                if (IsAcceptFingerRight)
                {
                    MoveRight();
                }
                break;
        }
    }

    private IEnumerator ReliveCoroutine()
    {
        // The relive channel must be read before the Die component is destroyed; without a Die
        // component it stays Keep.
        ReliveChannel eReliveChannel = ReliveChannel.Keep;
        if (IsDying())
        {
            eReliveChannel = m_die.ReliveChannel;
            Destroy(m_die);
        }

        // The god buffer lasts 2 by default. If the sprint skill can be used, one use is counted
        // and the skill's add value replaces it, e.g. an add value of 5 gives 5.
        float fGodBufTime = 2.0f;
        if (Master.Instance().GetRoleSkill().CanUsingSkill(SkillType.SKILL_SPURT))
        {
            Master.Instance().GetRoleSkill().UpdateSkillUsingCount(1);
            int iAddValue = Master.Instance().GetRoleSkill().GetSkillAddValue(SkillType.SKILL_SPURT);
            fGodBufTime = iAddValue;
        }

        // Without a BufferController, no god buffer is added and revival continues without one.
        BufferController buffer = gameObject.GetComponent<BufferController>();
        if (buffer != null)
        {
            GodBuffer god = buffer.AddBuffer(BufferType.BUF_GOD) as GodBuffer;
            if (god != null)
            {
                god.InitBuffer(new Buffer.BufferInitData(fGodBufTime));
            }
            else
            {
                Debug.LogError(string.Format("-----Add GodBuffer fail!"));
            }
        }

        if (RelivedEvent != null)
        {
            RelivedEvent();
        }

        // Waits one frame so the destroyed Die component is gone, and its OnDestroy has reset the
        // death animator flag, before the run resumes.
        yield return 0;        
        
        // Repositioning needs a Run component. The character is set back to y = 0 in the relive
        // lane, with Keep leaving the lane unchanged, and the run is resumed.
        if (IsRunning())
        {            
            Vector3 pos = transform.localPosition;
            pos.y = 0;
            switch (eReliveChannel)
            {
                case ReliveChannel.Left:
                    Channel = RoadChannel.Left;
                    break;
                case ReliveChannel.Middle:
                    Channel = RoadChannel.Middle;
                    break;
                case ReliveChannel.Right:
                    Channel = RoadChannel.Right;
                    break;
            }
            pos.x = GetChannelStopX();
            transform.localPosition = pos;
            m_run.Replay();
        }
    }
    
    private IEnumerator DieCoroutine(DeadType type, ReliveChannel eReliveChannel)
    {
        // Buffers are cleared and roll, ride and fly components destroyed first, so they are
        // really gone when the Die component is added a frame later.
        BufferController buffer = gameObject.GetComponent<BufferController>();
        if (buffer != null)
        {
            buffer.DeleteAllBuffer();
        }

        if (IsRolling())
        {
            Destroy(m_roll);
        }

        if (IsRiding())
        {
            Destroy(m_ride);
        }

        if (IsFlying())
        {
            Destroy(m_fly);
        }

        yield return 0;
        
        // A second Die call in the same frame finds the first one's Die component here and adds no
        // second one or second DeadEvent.
        if (!IsDying())
        {
            m_die = gameObject.AddComponent<Die>();
            // Set right after AddComponent; Die reads DeadType in Start, which Unity runs later,
            // so it sees these values.
            m_die.DeadType = type;
            m_die.ReliveChannel = eReliveChannel;

            if (DeadEvent != null)
            {
                DeadEvent();
            }
        }
    }

    private IEnumerator RideCoroutine(float fSpeed, float fTime, string strHorseName)
    {
        // Death blocks a new ride; an existing ride is replaced rather than stacked, and a roll is
        // cancelled.
        if (IsDying())
        {
            yield break;
        }

        if (IsRolling())
        {
            Destroy(m_roll);
        }

        if (IsRiding())
        {
            Destroy(m_ride);
        }

        // Waiting a frame lets the destroyed Roll and Ride components go before the new Ride is
        // added.
        yield return 0;

        m_ride = gameObject.AddComponent<Ride>();
        m_ride.RideTime = fTime;
        m_ride.HorseName = strHorseName;

        if (IsRunning())
        {
            // The horse speed is forced onto Run until OnActionEnded(Ride) clears it back to 0.
            m_run.ForceSpeed = fSpeed;
        }
    }

    private IEnumerator FlyCoroutine(float fSpeed, float fHeight, float fTime, string strPlaneName)
    {
        // Flying replaces any roll, ride or earlier flight with the same one-frame wait, and
        // forces run speed until OnActionEnded(Fly) resets it.
        if (IsDying())
        {
            yield break;
        }

        if (IsRolling())
        {
            Destroy(m_roll);
        }

        if (IsRiding())
        {
            Destroy(m_ride);
        }

        if (IsFlying())
        {
            Destroy(m_fly);
        }

        yield return 0;

        m_fly = gameObject.AddComponent<Fly>();
        m_fly.Height = fHeight;
        m_fly.FlyTime = fTime;
        m_fly.PlaneName = strPlaneName;

        if (IsRunning())
        {
            m_run.ForceSpeed = fSpeed;
        }
    }
}
