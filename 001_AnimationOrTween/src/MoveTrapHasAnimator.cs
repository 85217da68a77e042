/*
 * A trap that stays idle until Alive is called, then moves along its own forward axis each frame,
 * optionally for a limited time, and halts while the player is dying. It finds the player by tag
 * and reads its ActionController, retrying every frame until both are found.
 */
using UnityEngine;

public class MoveTrapHasAnimator : DynamicSprite
{
    public float m_fSpeed = 7;      //前进速度
	public float m_fTime = 0;		//生效时间，为0时不停止

    private float m_fPassTime = 0;
    private ActionController m_ActionController;
    private Animator m_Animator;
    private bool m_bStartRun = false;

	/// <summary>
	/// SetActive comes first so that on a first activation Awake runs inside it, fetching the
	/// Animator and clearing m_bStartRun, before this method sets the run flag.
	/// </summary>
	public void Alive()
	{
		gameObject.SetActive(true);
        if (null != m_Animator)
			m_Animator.SetBool("Run", true);
        m_bStartRun = true;
	}

    void InitData()
    {
        if (m_MasterObj == null || null == m_ActionController)
        {
            if (m_MasterObj == null)
            {
                m_MasterObj = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
            }

            if (null != m_MasterObj)
            {
                m_ActionController = m_MasterObj.GetComponent<ActionController>();
            }
        }
    }
    
    void Awake()
    {
        m_Animator = gameObject.GetComponent<Animator>();

        InitData();
        m_bStartRun = false;
    }

    void Start()
    {
        StartCoroutine("CheckIsDestroySelf");
    }

    void Update()
    {
        if (m_MasterObj == null || null == m_ActionController)
        {
            InitData();
            return;
        }

        //当角色被撞飞后移动陷阱禁止移动
        if (!m_bStartRun || m_ActionController.IsDying())
            return;

        // Zero means move forever; otherwise time is added before the move, so the frame that
        // crosses the limit still moves.
        if (m_fTime != 0)
        {
            if (m_fPassTime >= m_fTime)
                return;
            else
                m_fPassTime += Time.deltaTime;
        }

        float deltaTime = Time.deltaTime;
        float distance  = m_fSpeed * deltaTime;			// Speed in Meters/Seconds

        Vector3 v = distance * this.transform.forward;

        this.transform.Translate(v, Space.World);
    }


    void OnDestroy()
    {
        StopAllCoroutines();
    }
}
