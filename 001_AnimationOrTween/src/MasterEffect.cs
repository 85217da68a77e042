/*
 * Turns the player's hit, pickup, spring and buff effect objects on and off. Every start method
 * first deactivates its object and then activates it, so a start during a running effect makes the
 * object go inactive and active again. A field left null makes both of its methods do nothing. The
 * class keeps no state beyond the ten object references.
 */
using UnityEngine;

public class MasterEffect : MonoBehaviour
{
    // Trigger，HP 扣血Effect
    public GameObject m_TriggerBlock = null;
    /// <summary>
    /// Separate from m_TriggerBlock. Its start and stop methods touch only this object, so the two
    /// hit effects can be shown independently.
    /// </summary>
    public GameObject m_TriggerBlockWithHorse = null;
    // Trigger，吃金钱Effect
    public GameObject m_TriggerCoin = null;
    // Trigger，吃星星Effect
    public GameObject m_TriggerStar = null;
    // Buff, 护盾 Effect
    public GameObject m_BufferShiled = null;
    // Buff, 磁铁 Effect
    public GameObject m_BufferMagnet = null;
    // Buff, 双倍金币 Effect
    public GameObject m_BufferDoubleCoin = null;
    // Trigger, 弹簧
    public GameObject m_TriggerSpring = null;
    // Buff, 飞行器 Effect
    public GameObject m_BufferFly = null;
    // Buff, 速度加快
    public GameObject m_BufferSpeedUp = null;

    /// <summary>
    /// Turning the object off before on makes Unity run OnDisable and then OnEnable on its
    /// components, which restarts an effect that is still playing. Calling SetActive(true) on an
    /// object that is already active would not do this.
    /// </summary>
    public void StartEffect_TriggerBlock()
    {
        StopEffect_TriggerBlock();

        if (m_TriggerBlock != null)
        {
            m_TriggerBlock.SetActive(true);
        }
    }

    /// <summary>
    /// Can be called whether the effect is on or off, because deactivating an inactive object
    /// changes nothing.
    /// </summary>
    public void StopEffect_TriggerBlock()
    {
        if (m_TriggerBlock != null)
        {
            m_TriggerBlock.SetActive(false);
        }
    }

    public void StartEffect_TriggerBlockWithHorse()
    {
        StopEffect_TriggerBlockWithHorse();

        if (m_TriggerBlockWithHorse != null)
        {
            m_TriggerBlockWithHorse.SetActive(true);
        }
    }

    public void StopEffect_TriggerBlockWithHorse()
    {
        if (m_TriggerBlockWithHorse != null)
        {
            m_TriggerBlockWithHorse.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same off-then-on order as the hit effect, so collecting coins in quick succession
    /// replays the coin effect each time.
    /// </summary>
    public void StartEffect_TriggerCoin()
    {
        StopEffect_TriggerCoin();

        if (m_TriggerCoin != null)
        {
            m_TriggerCoin.SetActive(true);
        }
    }

    public void StopEffect_TriggerCoin()
    {
        if (m_TriggerCoin != null)
        {
            m_TriggerCoin.SetActive(false);
        }
    }

    public void StartEffect_TriggerStar()
    {
        StopEffect_TriggerStar();

        if (m_TriggerStar != null)
        {
            m_TriggerStar.SetActive(true);
        }
    }

    public void StopEffect_TriggerStar()
    {
        if (m_TriggerStar != null)
        {
            m_TriggerStar.SetActive(false);
        }
    }

    /// <summary>
    /// Buff effects use the same pattern. Nothing in this class turns them off except their stop
    /// methods, so the caller must pair each start with a stop.
    /// </summary>
    public void StartEffect_BufferShiled()
    {
        StopEffect_BufferShiled();

        if (m_BufferShiled != null)
        {
            m_BufferShiled.SetActive(true);
        }
    }

    public void StopEffect_BufferShiled()
    {
        if (m_BufferShiled != null)
        {
            m_BufferShiled.SetActive(false);
        }
    }

    public void StartEffect_BufferMagnet()
    {
        StopEffect_BufferMagnet();

        if (m_BufferMagnet != null)
        {
            m_BufferMagnet.SetActive(true);
        }
    }

    public void StopEffect_BufferMagnet()
    {
        if (m_BufferMagnet != null)
        {
            m_BufferMagnet.SetActive(false);
        }
    }

    public void StartEffect_BufferDoubleCoin()
    {
        StopEffect_BufferDoubleCoin();

        if (m_BufferDoubleCoin != null)
        {
            m_BufferDoubleCoin.SetActive(true);
        }
    }

    public void StopEffect_BufferDoubleCoin()
    {
        if (m_BufferDoubleCoin != null)
        {
            m_BufferDoubleCoin.SetActive(false);
        }
    }

    /// <summary>
    /// The spring effect is a trigger like the coin and star, but it follows the same
    /// restart-on-start rule.
    /// </summary>
    public void StartEffect_TriggerSpring()
    {
        StopEffect_TriggerSpring();

        if (m_TriggerSpring != null)
        {
            m_TriggerSpring.SetActive(true);
        }
    }

    public void StopEffect_TriggerSpring()
    {
        if (m_TriggerSpring != null)
        {
            m_TriggerSpring.SetActive(false);
        }
    }

    public void StartEffect_BufferFly()
    {
        StopEffect_BufferFly();

        if (m_BufferFly != null)
        {
            m_BufferFly.SetActive(true);
        }
    }

    public void StopEffect_BufferFly()
    {
        if (m_BufferFly != null)
        {
            m_BufferFly.SetActive(false);
        }
    }

    /// <summary>
    /// The speed-up effect follows the same rule: a repeated start replays it, and only the stop
    /// method hides it.
    /// </summary>
    public void StartEffect_BufferSpeedUp()
    {
        StopEffect_BufferSpeedUp();

        if (m_BufferSpeedUp != null)
        {
            m_BufferSpeedUp.SetActive(true);
        }
    }

    public void StopEffect_BufferSpeedUp()
    {
        if (m_BufferSpeedUp != null)
        {
            m_BufferSpeedUp.SetActive(false);
        }
    }
}
