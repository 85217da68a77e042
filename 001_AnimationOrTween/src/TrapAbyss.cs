/*
 * Trap sprite whose Animator "Down" flag is raised by Alive and cleared on each enable. It also
 * finds the player object by tag, retrying every frame until it is found.
 */
using UnityEngine;

public class TrapAbyss : DynamicSprite {
    
    Animator m_Animator;

    // 死亡动画
    public void Alive() {
        if(null != m_Animator) {
            m_Animator.SetBool("Down", true);
        }
    }

    void InitData() {
        if(null != m_MasterObj) {
            return;
        }
        if (null == m_MasterObj )
        {
            m_MasterObj = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
        }
    }

	private void Awake()
	{
        m_Animator = gameObject.GetComponent<Animator>();
        InitData();
    }

	void Start () {
		
	}

    private void OnEnable()
    {
        if(null != m_Animator) {
            m_Animator.SetBool("Down", false);
        }
    }

    // Update is called once per frame
    void Update () {
		if(null == m_MasterObj) {
            InitData();
        }
	}

    private void OnDestroy()
    {
    }
}
