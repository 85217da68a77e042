/*
 * Shows this object's descendants while the master has a BUF_GOD buffer, and hides them when it
 * does not. Update finds the master by tag and then its BufferController, retrying each frame
 * until both are found. After that it changes child visibility only when the buffer's presence
 * changes.
 */
using UnityEngine;

public class AbyssTerrain : MonoBehaviour
{
	private BufferController m_buffers = null;
	private Transform[] m_children;
	private GameObject m_Master;
	private bool m_bIsOpened = false;

	void Start()
	{
		// Includes inactive children so hidden ones can be shown again; index 0 is this object's
		// own Transform.
		m_children = gameObject.GetComponentsInChildren<Transform>(true);
	}

	// Update is called once per frame
	void Update()
	{
		if(m_buffers == null)
		{
			if(m_Master == null)
			{
				m_Master = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
			}

			if(m_Master != null)
			{
				m_buffers = m_Master.GetComponent<BufferController>();
			}
		}
		else
		{
			if( m_buffers.GetBuffer(BufferType.BUF_GOD) != null )
			{
				if (m_bIsOpened == false)
				{
					// Starts at 1 to skip this object itself, which stays active so Update keeps
					// running.
					for(int i = 1; i < m_children.Length; ++i)
					{
						m_children[i].gameObject.SetActive(true);
					}
					m_bIsOpened = true;
				}
			}
			else
			{
				if (m_bIsOpened)
				{
					for (int i = 1; i < m_children.Length; ++i)
					{
						m_children[i].gameObject.SetActive(false);
					}
					m_bIsOpened = false;
				}
			}
		}
	}
}
