/*
 * Plays the death animation chosen by DeadType and reports when it ends. Start hides the kart,
 * sets the matching animator bool, and marks the master dead with zero life. Update waits for a
 * death state to reach its end and calls OnActionEnded(Die) once. OnDestroy clears the bool, so a
 * revival leaves the death animation.
 */
using UnityEngine;

public class Die : MonoBehaviour
{
    private ActionController m_action;
    private ReliveChannel m_eReliveChannel;	
	private ActionController.DeadType m_eDeadType;
	private string m_strDeadAnimator = "Die1";
    public ActionController.DeadType DeadType
    {
        get { return m_eDeadType; }
        set { m_eDeadType = value; }
    }

    public ReliveChannel ReliveChannel
    {
        get { return m_eReliveChannel; }
        set { m_eReliveChannel = value;}
    }

    /// <summary>
    /// Set once the end is reported, so OnActionEnded(Die) fires only once per Die component.
    /// </summary>
    private bool m_bIsDeadAnimatorFinished = false;
	
    void Start() 
    {
        m_action = gameObject.GetComponent<ActionController>();

        //先隐藏坐骑
        if (m_action.KartNode != null)
        {
            m_action.KartNode.SetActive(false);
        }
        
        // Impact maps to Die3 and River to Die2, so the number does not follow enum order; an
        // unlisted value keeps Die1.
        switch (DeadType)
        {
            case ActionController.DeadType.Normal:
                m_strDeadAnimator = "Die1";
                break;
            case ActionController.DeadType.Impact:
                m_strDeadAnimator = "Die3";
                break;
            case ActionController.DeadType.River:
                m_strDeadAnimator = "Die2";
                break;
            case ActionController.DeadType.Abyss:
                m_strDeadAnimator = "Die4";
                break;
        }
        m_action.GetAvatarAnimator().SetBool(m_strDeadAnimator, true);
        
        Master.Instance().CurLife = 0;
        Master.Instance().GetTemporaryQuality().bIsDead = true;
    }
	
    void Update() 
    {
        if (!m_bIsDeadAnimatorFinished)
        {
            AnimatorStateInfo info = m_action.GetAvatarAnimator().GetCurrentAnimatorStateInfo(0);
            if (info.IsName("Dead1") || info.IsName("Dead2") || info.IsName("Dead3") || info.IsName("Dead4"))
            {
                if(info.normalizedTime >= 0.99f)
                {
                    m_action.OnActionEnded(ActionController.ActionType.Die);
                    m_bIsDeadAnimatorFinished = true;
                }
            }
        }        
    }

    void OnDestroy()
    {
        m_action.GetAvatarAnimator().SetBool(m_strDeadAnimator, false);
    }
}
