/*
 * Runs a countdown that restores the master's life one point at a time, up to PetManager's
 * m_MasterMaxOrigin. Start reads the duration from PetManager, finds and hides the label, and
 * subscribes to life changes. Init must then supply the ActionController, because Update counts
 * only while that action runs and is not dying. A drop of exactly one life from full starts the
 * countdown through Reset; on expiry HandleOnPetAddLife adds a life and either restarts or hides
 * the timer.
 */
using UnityEngine;

public class PetAddLifeTimer : MonoBehaviour {
    private UILabel m_TimeLabel;
    private float m_time = 0;
    private float m_maxTime = 0;
    private int m_second = 0;
    private PetManager m_PetManager;
    private Game m_Game;
    private ActionController m_action;
    private Master m_Master;

    /// <summary>
    /// Previous life value, set in Init and after every change event, and compared with the new
    /// value to detect a one-point drop.
    /// </summary>
    private int m_MasterOldLife;

    void Start()
    {
        m_PetManager = PetManager.Instance();
        if (m_PetManager != null)
        {
            m_maxTime = m_PetManager.GetPetSkillTime();
            Utility.InitComponent<UILabel>("Camera/Panel/Anchor_Center/Skill/PetAddLife", transform, ref m_TimeLabel);
            Close();
        }
        else
        {
            Debug.LogError("PetMananger null");
        }

        m_Master = Master.Instance();
        if (m_Master != null)
        {
            m_Master.OnCurLifeChangeEvent += HandleOnCurLifeChangeEvent;
        }
    }

    void OnDestroy()
    {
        if (m_Master != null)
        {
            m_Master.OnCurLifeChangeEvent -= HandleOnCurLifeChangeEvent;
        }
    }

    void HandleOnCurLifeChangeEvent(int v)
    {
        // With a max of 3, a change from 3 to 2 starts the timer. A change from 2 to 1 does not,
        // because the old value was not full, so a countdown already running simply continues.
        if (m_MasterOldLife - 1 == v  && m_MasterOldLife == PetManager.Instance().m_MasterMaxOrigin )
        {
            Reset();
        }
        m_MasterOldLife = v;
    }

    public void Init(ActionController action)
    {
        if (action == null)
            Debug.LogError("Init PetAddLifeTimer action null");

        m_action = action;

        m_MasterOldLife = Master.Instance().CurLife;
    }

    void Update()
    {
        if (m_action != null && m_action.IsRunning() && !m_action.IsDying())
        {
            // With a duration of 10 the label shows 00:10. After a 0.3 s frame, m_time is 9.7 and
            // floors to 9, so the label shows 00:09. The text is rewritten only when the whole
            // second changes.
            if (m_time > 0)
            {
                m_time -= Time.deltaTime;
                if (m_second != Mathf.FloorToInt(m_time))
                {
                    m_second = Mathf.FloorToInt(m_time);
                    if (m_TimeLabel != null)
                    {
                        m_TimeLabel.text = string.Format(@"00:{0:00}", m_second);
                    }                   
                } 
            }
            else if (m_time < 0)
            {
                m_time = 0;
                m_second = 0;
                if (m_TimeLabel != null)
                {
                    m_TimeLabel.text = "00:00";
                }
                HandleOnPetAddLife();
            }
        }
    }

    public void Reset()
    {
        // Without the role skill, Reset does nothing. The timer stays at zero and
        // HandleOnPetAddLife is not called.
        if (m_TimeLabel != null && m_Master != null && m_Master.GetRoleSkill().PetCanAddLifeCauseSkill() )
        {
            m_TimeLabel.gameObject.SetActive(true);
            m_time = m_maxTime;
            m_second = Mathf.FloorToInt(m_time);
            m_TimeLabel.text = string.Format(@"00:{0:00}", m_second);
        }
    }

    public void Close()
    {
        if (m_TimeLabel != null)
        {
            m_TimeLabel.gameObject.SetActive(false);
        }
    }

    void HandleOnPetAddLife()
    {
        //增加生命	
        int n = Mathf.Min( (PetManager.Instance().m_MasterMaxOrigin),(Master.Instance().CurLife + 1));
        // n is CurLife + 1 capped at the max: with a max of 3, life 1 gives 2, and life 3 gives 3
        // with no write.
        if (Master.Instance().CurLife != n)
        {            
            Master.Instance().CurLife = n;
        }

        // At full life the label is hidden. Otherwise Reset starts another period, so life keeps
        // rising one point per countdown.
        if (Master.Instance().CurLife == PetManager.Instance().m_MasterMaxOrigin)
        {
            Close();
        }
        else
        {
            Reset();
        }

        
        ShowEffect();
    }

    void ShowEffect()
    {
        // Game is found once by its object name and cached. If the object or its component is
        // missing, the effect is skipped without a log.
        if (m_Game == null)
        {
            GameObject obj = GameObject.Find("Game");
            if (null == obj)
            {
                return;
            }

            m_Game = obj.GetComponent<Game>();
            
            if (m_Game == null)
            {
                return;
            }
        }
        StartCoroutine(m_Game.ShowPetAddLifeEffect());
    }
}
