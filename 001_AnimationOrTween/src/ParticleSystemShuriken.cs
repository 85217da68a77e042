using UnityEngine;
using System.Collections;

/// <summary>
/// Put this on an effect root so the object turns itself off once every child particle system has
/// finished. A later SetActive(true) then replays it.
/// </summary>
public class ParticleSystemShuriken : MonoBehaviour
{
    ParticleSystem[] m_ParticleSystems;

    void Awake()
    {
        // Children are gathered only once, so particle systems added to the hierarchy later are
        // never checked.
        m_ParticleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
    }

    void OnEnable()
    {
        // Use coroutine instead of Update() that will cost CPU time
        if (m_ParticleSystems != null)
        {
            StartCoroutine("CheckIfAlive");
        }
    }

    void OnDisable()
    {
        StopCoroutine("CheckIfAlive");
        // Disabling only the component has to deactivate the whole object as well, otherwise it
        // would stay visible with nothing left to turn it off.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Check all the effect is alive, if alive then go a sleep, else, close the effect
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            // Polling every half second means a finished effect can stay active for up to 0.5 s.
            yield return new WaitForSeconds(0.5f);

            bool bIsAlove = false;
            for (int i = 0; i < m_ParticleSystems.Length; ++i)
            {
                // Passing false checks only this system and not its children, because every child
                // is already in the array.
                if (m_ParticleSystems[i].IsAlive(false))
                {
                    bIsAlove = true;
                    break;
                }
            }

            if (!bIsAlove)
            {
                this.gameObject.SetActive(false);
                yield break;
            }
        }
    }
}
