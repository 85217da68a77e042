/*
 * Plays one of two attack animations, picked at random, on the avatar and on the kart if one
 * exists, then removes itself from a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Attack : MonoBehaviour
{
    private ActionController m_action;
	
    void Awake() 
    {
        m_action = gameObject.GetComponent<ActionController>();

        // Integer Random.Range excludes the upper bound, so i is 1 or 2.
        int i = Random.Range(1, 3);
        string strAttackAnimator = "BossAttack" + i;
        
        //坐骑
        Animator kart = m_action.GetKartAnimator();
        if (kart != null)
        {
            kart.SetTrigger(strAttackAnimator);
        }
            
        //人物
        m_action.GetAvatarAnimator().SetTrigger(strAttackAnimator); 

        StartCoroutine(CheckLive());
    }

    IEnumerator CheckLive()
    {
        yield return 5; //容错机制
        Destroy(this);
    }
}
