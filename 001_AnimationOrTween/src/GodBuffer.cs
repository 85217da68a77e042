/*
 * A timed buffer that makes every renderer under this object blink while it lasts. Awake starts
 * the Twinkle coroutine, and Update counts up to GetTime() and destroys the component one frame
 * after reaching it. OnDestroy stops the blinking and sets each material's _Color back to white.
 * If the current role skill is SKILL_SPURT and is marked as successfully used, OnDestroy also
 * clears that mark and calls Die on the ActionController.
 */
using UnityEngine;
using System.Collections;

public class GodBuffer : Buffer
{
    public override BufferType GetBufferType()
    {
        return BufferType.BUF_GOD;
    }

    Master mMaster;

    Color m_color = Color.white;
    /// <summary>
    /// Each loop leaves the renderers visible for 0.3 s, then sets the _Color alpha to 0 for 0.1 s
    /// and back to 1, a 0.4 s cycle. Renderers are fetched again for each change, so renderers
    /// added in between are included.
    /// </summary>
    IEnumerator Twinkle()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.3f);

            m_color.a = 0;
            Renderer[] rdr = gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rdr.Length; ++i)
            {
                for (int j = 0; j < rdr[i].materials.Length; j++)
                {
                    rdr[i].materials[j].SetColor("_Color", m_color);
                }
            }
            yield return new WaitForSeconds(0.1f);
            
            m_color.a = 1;
            rdr = gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rdr.Length; ++i)
            {
                for (int j = 0; j < rdr[i].materials.Length; j++)
                {
                    rdr[i].materials[j].SetColor("_Color", m_color);
                }
            }
        }
    }

    public override bool ISDebuff()
    {
        return false;
    }

    public override bool ISForever()
    {
        return false;
    }

    void Awake()
    {
        m_passTime = 0.0f;
        m_IsDone = false;

        StartCoroutine(Twinkle());

        mMaster = Master.Instance();
    }

    void Update()
    {
        if(m_IsDone)
        {
            Destroy(this);
            return;
        }

        m_passTime += Time.deltaTime;
        
        if(m_passTime >= GetTime())
        {
            m_IsDone = true;
            m_passTime = 0.0f;
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();

        // This writes opaque white to every material under the object, replacing whatever _Color
        // they had before the blinking.
        Renderer[] rdr = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rdr.Length; ++i)
        {
            for (int j = 0; j < rdr[i].materials.Length; j++)
            {
                rdr[i].materials[j].SetColor("_Color", Color.white);
            }
        }

        // This check runs on every destroy of this buffer, whether it timed out, was force-stopped
        // or was removed with its object.
        if (mMaster != null && mMaster.GetRoleSkill().CurSkillIsTagSkill(SkillType.SKILL_SPURT) && mMaster.GetRoleSkill().ISSuccessUsingSkill)
        {
            mMaster.GetRoleSkill().ISSuccessUsingSkill = false;
            ActionController controller = gameObject.GetComponent<ActionController>();

            if (controller != null)
            {
                controller.Die();
            }
        }
    }
}
