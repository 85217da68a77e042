/*
 * Trap that stays still until Alive is called, then moves along its forward direction at m_fSpeed
 * units per second. It pauses while the master is dying and, when m_fTime is non-zero, stops after
 * that many seconds of movement. The inherited coroutine destroys it once it is behind the master.
 */
using UnityEngine;

/*移动陷阱*/
public class MoveTrap : DynamicSprite
{

    void Awake()
    {
        InitData();
        // Cleared in Awake so the trap only moves after Alive is called.
        m_bStartRun = false;
    }

    void Start()
    {
        // Runs the inherited once-per-second check for passing the master.
        StartCoroutine("CheckIsDestroySelf");
    }

    /*
     * 数据初始化
     */
    void InitData()
    {
        // Skips the lookups once both references are cached; Update calls this every frame until
        // they are.
        if (m_MasterObj != null && m_ActionController != null)
        {
            return;
        }


        if (m_MasterObj == null)
        {
            m_MasterObj = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
        }

        if (m_MasterObj != null)
        {
            m_ActionController = m_MasterObj.GetComponent<ActionController>();
        }
    }


    /*
     * 激活
     */
    public void Alive()
    {
        gameObject.SetActive(true);

        m_bStartRun = true;
    }



    public float m_fSpeed = 7.0f;
    public float m_fTime = 0.0f;

    private float m_fPassTime = 0.0f;
    private ActionController m_ActionController;
    private bool m_bStartRun;

    // Update is called once per frame
    void Update()
    {
        if (m_MasterObj == null || m_ActionController == null)
        {
            InitData();
            return;
        }

        //未激活
        if (!m_bStartRun)
        {
            return;
        }

        //玩家死亡
        if (m_ActionController.IsDying())
        {
            return;
        }

        //失效
        if (m_fTime != 0)
        {
            if (m_fPassTime >= m_fTime)
            {
                return;
            }

            m_fPassTime += Time.deltaTime;
        }


        float delta = Time.deltaTime;
        float z = m_fSpeed * delta;
        Vector3 t = z * transform.forward;
        // World-space move along the trap's current facing.
        transform.Translate(t, Space.World);
    }

    void OnDestroy()
    {
        this.StopAllCoroutines();
    }
}
