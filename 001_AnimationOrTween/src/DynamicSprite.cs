/*
 * Base for road objects that keep a Road and a master reference and can destroy themselves once
 * past the master.
 */
using System.Collections;
using UnityEngine;

public class DynamicSprite : MonoBehaviour
{
    protected Road m_Road;
    protected GameObject m_MasterObj = null;

    public void SetRoad(Road road)
    {
        m_Road = road;
    }

    /// <summary>
    /// Checks once per second. It destroys the object only when m_MasterObj is set,
    /// Utility.IsSpriteExceedMaster reports the sprite beyond the master, and no Road has been
    /// assigned; otherwise it keeps looping. Subclasses must fill m_MasterObj.
    /// </summary>
    public IEnumerator CheckIsDestroySelf()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            if (m_MasterObj != null)
            {
                if (Utility.IsSpriteExceedMaster(m_MasterObj.transform, transform))
                {
                    if (m_Road == null)
                    {
                        Destroy(this.gameObject);
                        yield break;
                    }
                }
            }
        }
    }
}
