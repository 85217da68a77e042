/*
 * Component that only stores a RootNode GameObject reference set from the inspector.
 */
using UnityEngine;

public class ColliderRoot : MonoBehaviour {
    public GameObject RootNode;
}
