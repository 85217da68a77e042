/*
 * Component that exposes an inspector-assigned array of Font assets.
 */
using UnityEngine;

public class FontList : MonoBehaviour {

    public Font[] m_list;
}
