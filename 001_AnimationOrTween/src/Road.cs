/*
 * Builds one road segment's scene hierarchy from a parsed RoadCreater.RoadConfig and exposes its
 * parts to the loader. When the component is added, Awake makes sure one shared scene-root node
 * for dynamic sprites exists. Start then runs RoadCreater.LoadRoadObjects for this road's ID, and
 * that coroutine calls Generate before it places any object. Generate creates empty group
 * children, optional next-segment anchors and spline paths; the getters hand these back so loaded
 * objects can be parented under the right group. SetNextAnchorRoute later chooses which anchor
 * GetNextAnchorTransform returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class Road : MonoBehaviour
{
	/// <summary>
	/// One node shared by every Road, created by the first Awake and kept at scene root, so objects
	/// moved under it outlive the road that loaded them.
	/// </summary>
	public static GameObject	s_DynamicRootNode;

	/// <summary>
	/// Set only when the matching path list in the config is non-empty, and left null otherwise;
	/// the order matches the config's node order.
	/// </summary>
	private SplineNode[]		m_SplineNodes;
	private SplineNode[]		m_SplineNodesLeft;
	private SplineNode[]		m_SplineNodesRight;
	private Transform			m_TransBlock;
	private Transform			m_TransBuild;
	private Transform			m_TransSpirit;
	private Transform			m_TransTerrain;
	private Transform			m_TransTrigger;
	private Transform			m_TransDynamic;
	/// <summary>
	/// Null when the config's straight anchor position is exactly zero; SetNextAnchorRoute can
	/// overwrite it with the left or right anchor.
	/// </summary>
	private Transform			m_TransNextAnchor;
	private Transform			m_TransNextAnchorLeft;
	private Transform			m_TransNextAnchorRight;
	/// <summary>
	/// Holds every non-dynamic object handed to AddObject; dynamic ones are reparented instead and
	/// never stored here.
	/// </summary>
	private List<GameObject>	m_Objects = new List<GameObject>();

	private string				m_strUserParam;
	private int					m_iRoadID;

	private RoadState			m_eRoadState;
	public RoadState RoadState
	{
		get { return m_eRoadState; }
		set { m_eRoadState = value; }
	}

	//-----------------------------------------------------------
	public static void ClearDynamicSprite()
	{
		// Destroys every child of the shared dynamic root, whichever road loaded it, but keeps the
		// root itself.
		if (s_DynamicRootNode != null)
		{
			// Iterating forward by index is sound because Object.Destroy only takes effect later
			// in the frame, so childCount and the indices stay unchanged during this loop.
			for(int index = 0; index < s_DynamicRootNode.transform.childCount; ++index)
			{
				Transform trans = s_DynamicRootNode.transform.GetChild(index);
				if (trans != null)
					GameObject.Destroy(trans.gameObject);
			}
		}
	}

	//-----------------------------------------------------------
	public void Generate(RoadCreater.RoadConfig config)
	{
		// Each group child gets an identity local transform, so the local position, rotation and
		// scale later written from the config are relative to the road itself.
		GameObject obj;
		//Block
		obj = new GameObject("Block");
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		m_TransBlock = obj.transform;

		//Build
		obj = new GameObject("Build");
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		m_TransBuild = obj.transform;

		//Spirit
		obj = new GameObject("Spirit");
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		m_TransSpirit = obj.transform;

		//Terrain
		obj = new GameObject("Terrain");
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		m_TransTerrain = obj.transform;

		//Dynamic
		obj = new GameObject("Dynamic");
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		m_TransDynamic = obj.transform;

		//Trigger
		obj = new GameObject("Trigger");
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		m_TransTrigger = obj.transform;
		
		//Next anchor
		if (!config.nextAnchorPosition.Equals(Vector3.zero))
		{
			// An anchor is made only when its configured position is not exactly zero
			// (Vector3.Equals compares component by component), so an anchor placed at the road's
			// origin counts as absent and its field stays null.
			obj = new GameObject("NextAnchor");
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = config.nextAnchorPosition;
			obj.transform.localRotation = Quaternion.Euler(config.nextAnchorRotation);
			obj.transform.localScale = Vector3.one;
			m_TransNextAnchor = obj.transform;
		}
		
		if (!config.nextAnchorLeftPosition.Equals(Vector3.zero))
		{
			obj = new GameObject("NextAnchorLeft");
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = config.nextAnchorLeftPosition;
			obj.transform.localRotation = Quaternion.Euler(config.nextAnchorLeftRotation);
			obj.transform.localScale = Vector3.one;
			m_TransNextAnchorLeft = obj.transform;
		}

		if (!config.nextAnchorRightPosition.Equals(Vector3.zero))
		{
			obj = new GameObject("NextAnchorRight");
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = config.nextAnchorRightPosition;
			obj.transform.localRotation = Quaternion.Euler(config.nextAnchorRightRotation);
			obj.transform.localScale = Vector3.one;
			m_TransNextAnchorRight = obj.transform;
		}

		// An empty list creates no container at all, and GetSplineNodes then returns null rather
		// than an empty array.
		if (config.pathConfigs.Count > 0)
		{
			obj = new GameObject("Path");
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		
			for (int i = 0; i < config.pathConfigs.Count; ++i)
			{
				GameObject newNode = new GameObject(config.pathConfigs[i].nodeName);
				newNode.transform.parent = obj.transform;
				newNode.transform.localPosition = config.pathConfigs[i].position;
				newNode.transform.localRotation = Quaternion.Euler(config.pathConfigs[i].rotation);
				newNode.transform.localScale = Vector3.one;
				// Each child gets a SplineNode carrying the config's tension and custom value; the
				// node's name is the XML element name it was read from.
				SplineNode sNode = newNode.AddComponent<SplineNode>();
				sNode.CustomValue = config.pathConfigs[i].customValue;
				sNode.Tension = config.pathConfigs[i].tension;
			}

			// GetComponentsInChildren walks the hierarchy depth-first, so the array follows the
			// creation order above, which is the order of the config list.
			m_SplineNodes = obj.GetComponentsInChildren<SplineNode>();
		}
		
		if (config.pathLeftConfigs.Count > 0)
		{
			obj = new GameObject("PathLeft");
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;

			for (int i = 0; i < config.pathLeftConfigs.Count; ++i)
			{
				GameObject newNode = new GameObject(config.pathLeftConfigs[i].nodeName);
				newNode.transform.parent = obj.transform;
				newNode.transform.localPosition = config.pathLeftConfigs[i].position;
				newNode.transform.localRotation = Quaternion.Euler(config.pathLeftConfigs[i].rotation);
				newNode.transform.localScale = Vector3.one;
				SplineNode sNode = newNode.AddComponent<SplineNode>();
				sNode.CustomValue = config.pathLeftConfigs[i].customValue;
				sNode.Tension = config.pathLeftConfigs[i].tension;
			}

			m_SplineNodesLeft = obj.GetComponentsInChildren<SplineNode>();
		}

		if (config.pathRightConfigs.Count > 0)
		{
			obj = new GameObject("PathRight");
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;

			for (int i = 0; i < config.pathRightConfigs.Count; ++i)
			{
				GameObject newNode = new GameObject(config.pathRightConfigs[i].nodeName);
				newNode.transform.parent = obj.transform;
				newNode.transform.localPosition = config.pathRightConfigs[i].position;
				newNode.transform.localRotation = Quaternion.Euler(config.pathRightConfigs[i].rotation);
				newNode.transform.localScale = Vector3.one;
				SplineNode sNode = newNode.AddComponent<SplineNode>();
				sNode.CustomValue = config.pathRightConfigs[i].customValue;
				sNode.Tension = config.pathRightConfigs[i].tension;
			}

			m_SplineNodesRight = obj.GetComponentsInChildren<SplineNode>();
		}
	}

	//-----------------------------------------------------------
	public void AddObject(GameObject obj)
	{
		// Expects obj to already have a parent; LoadRoadObjects parents it under one of the group
		// children before calling.
		if (obj == null)
			return;

		// Objects the loader placed under this road's "Dynamic" group move to the shared root, so
		// destroying this road does not destroy them.
		if (obj.transform.parent.name.Equals("Dynamic"))//@dynamic sprite
		{
			// The sprite keeps a reference back to this road through SetRoad, since it is no
			// longer under the road's hierarchy.
			obj.transform.parent = s_DynamicRootNode.transform;
			DynamicSprite script = obj.GetComponent<DynamicSprite>();
			if (script != null)
				script.SetRoad(this);
		}
		else
			m_Objects.Add(obj);
	}

	//-----------------------------------------------------------
	public void DestroyObjects()
	{
	}

	//-----------------------------------------------------------
	public SplineNode[] GetSplineNodes()
	{
		// Null until Generate has run, or when the config had no PATH entries.
		return m_SplineNodes;
	}

	//-----------------------------------------------------------
	public SplineNode[] GetSplineNodesLeft()
	{
		// Null unless the config held a non-empty PATH_LEFT section.
		return m_SplineNodesLeft;
	}

	//-----------------------------------------------------------
	public SplineNode[] GetSplineNodesRight()
	{
		// Null unless the config held a non-empty PATH_RIGHT section.
		return m_SplineNodesRight;
	}

	//-----------------------------------------------------------
	public void	SetUserParam(string strUserParam)
	{
		m_strUserParam = strUserParam;
	}

	//-----------------------------------------------------------
	public string GetUserParam()
	{
		return m_strUserParam;
	}

	//-----------------------------------------------------------
	public void SetRoadID(int iRoadID)
	{
		m_iRoadID = iRoadID;
	}

	//-----------------------------------------------------------
	public int GetRoadID()
	{
		return m_iRoadID;
	}

	//-----------------------------------------------------------
	public Transform GetBlockTransform()
	{
		return m_TransBlock;
	}

	//-----------------------------------------------------------
	public Transform GetBuildTransform()
	{
		return m_TransBuild;
	}

	//-----------------------------------------------------------
	public Transform GetSpiritTransform()
	{
		return m_TransSpirit;
	}

	//-----------------------------------------------------------
	public Transform GetTerrainTransform()
	{
		return m_TransTerrain;
	}

	//-----------------------------------------------------------
	public Transform GetTriggerTransform()
	{
		return m_TransTrigger;
	}

	//-----------------------------------------------------------
	public Transform GetDynamicTransform()
	{
		return m_TransDynamic;
	}

	//-----------------------------------------------------------
	public Transform GetNextAnchorTransform()
	{
		// Returns whatever anchor SetNextAnchorRoute last selected, or the straight anchor if it
		// was never called; may be null.
		return m_TransNextAnchor;
	}

	//-----------------------------------------------------------
	public void SetNextAnchorRoute(RoadChannel eChannel)
	{
		// Left and Right replace the current anchor with the side anchor, even when that side
		// anchor is null; any other channel leaves it unchanged. After a switch, the straight
		// anchor can no longer be selected again.
		switch( eChannel )
		{
			case RoadChannel.Left:
				m_TransNextAnchor = m_TransNextAnchorLeft;
				break;
			case RoadChannel.Right:
				m_TransNextAnchor = m_TransNextAnchorRight;
				break;
		}
	}


	//-----------------------------------------------------------
	void Awake()
	{
		// The first road to wake creates the shared root with no parent, so its local transform is
		// also its world transform.
		if (s_DynamicRootNode == null)
		{
			s_DynamicRootNode = new GameObject("Dynamic");
			s_DynamicRootNode.transform.localPosition = Vector3.zero;
			s_DynamicRootNode.transform.localRotation = Quaternion.identity;
			s_DynamicRootNode.transform.localScale = Vector3.one;
		}
	}

	//-----------------------------------------------------------
	void Start()
	{
		// Start runs after CreateRoad has set the ID, because AddComponent runs Awake at once but
		// delays Start, so the correct ID is loaded. The coroutine is hosted on this road, not on
		// RoadCreater.
		StartCoroutine(RoadCreater.Instance().LoadRoadObjects(m_iRoadID, this));
	}

	//-----------------------------------------------------------
	void OnDestroy()
	{
		// Stops this road's load coroutine so it does not go on to generate into, or add objects
		// to, a road that is being destroyed.
		StopAllCoroutines();
	}
}
