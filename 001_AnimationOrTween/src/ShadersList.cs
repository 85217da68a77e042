/*
 * Holds a serialized shader array set in the Inspector.
 */
using UnityEngine;

public class ShadersList : MonoBehaviour {
	
	public Shader[] m_list;
}
