/*
 * Shows and hides the pet's eat, level-up and skill effect objects. Each start method deactivates
 * its object before activating it, so repeated starts replay the effect. A null field makes the
 * calls do nothing.
 */
using UnityEngine;

public class PetEffect : MonoBehaviour
{
    public GameObject m_Eat = null;
    public GameObject m_LevelUp = null;
    public GameObject m_Skill = null;

    public void StartEffect_Eat()
    {
        StopEffect_Eat();

        if (m_Eat != null)
        {
            m_Eat.SetActive(true);
        }
    }

    public void StopEffect_Eat()
    {
        if (m_Eat != null)
        {
            m_Eat.SetActive(false);
        }
    }

    public void StartEffect_LevelUp()
    {
        StopEffect_LevelUp();

        if (m_LevelUp != null)
        {
            m_LevelUp.SetActive(true);
        }
    }

    public void StopEffect_LevelUp()
    {
        if (m_LevelUp != null)
        {
            m_LevelUp.SetActive(false);
        }
    }

    /// <summary>
    /// Any skill effect still showing is switched off before it is shown again.
    /// </summary>
    public void StartEffect_Skill()
    {
        StopEffect_Skill();

        if (m_Skill != null)
        {
            m_Skill.SetActive(true);
        }
    }

    public void StopEffect_Skill()
    {
        if (m_Skill != null)
        {
            m_Skill.SetActive(false);
        }
    }
}
