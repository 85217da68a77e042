/*
 * Turns numbered road configs stored as XML in streaming assets into populated Road objects,
 * acting as a single lazily created instance. CreateRoad makes an empty GameObject with a Road;
 * that Road's Start calls LoadRoadObjects, which waits for LoadRoadConfig to read and cache the
 * config, then calls Road.Generate and loads each listed object one after another into the group
 * its Type names. After every object is placed, RoadLoadCompletedEvent reports the road ID and the
 * user parameter. Parsed configs stay cached by ID for reuse. IdleRoadObject parks deactivated
 * objects, grouped by name, under a "SceneIdleObjects" node that Start finds or creates.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Receives the loaded road's ID together with the string given to CreateRoad, so listeners can
/// tell which request finished.
/// </summary>
public delegate void OnRoadLoaded(int iRoadID , string strUserParam);

public class RoadCreater : MonoBehaviour
{
	/// <summary>
	/// The XML does not supply tension or customValue, so every parsed node keeps tension 1 and
	/// customValue 0.
	/// </summary>
	public class RoadPathNodeConfig
	{
		public string		nodeName = string.Empty;
		public Vector3		position = Vector3.zero;
		public Vector3		rotation = Vector3.zero;
		public float		tension = 1.0f;
		public float		customValue;
	}

	/// <summary>
	/// strName is both the XML element name and the asset name passed to LoadAssetManager; strType
	/// picks the Road group used as parent.
	/// </summary>
	public class RoadObjectConfig
	{
		public string	strName = string.Empty;
		public string	strType = string.Empty;
		public bool		bIsActive = true;
		public Vector3	position = Vector3.zero;
		public Vector3	rotation = Vector3.zero;
		public Vector3	scale = Vector3.one;
	}

	/// <summary>
	/// A zero anchor position means that anchor is absent, both by default and in how Road.Generate
	/// reads it.
	/// </summary>
	public class RoadConfig
	{
		public Vector3			nextAnchorPosition = Vector3.zero;
		public Vector3			nextAnchorRotation = Vector3.zero;

		public Vector3			nextAnchorLeftPosition = Vector3.zero;
		public Vector3			nextAnchorLeftRotation = Vector3.zero;

		public Vector3			nextAnchorRightPosition = Vector3.zero;
		public Vector3			nextAnchorRightRotation = Vector3.zero;

		public List<RoadObjectConfig>	objectConfigs = new List<RoadObjectConfig>();
		public List<RoadPathNodeConfig>	pathConfigs = new List<RoadPathNodeConfig>();
		public List<RoadPathNodeConfig>	pathLeftConfigs = new List<RoadPathNodeConfig>();
		public List<RoadPathNodeConfig>	pathRightConfigs = new List<RoadPathNodeConfig>();
	}

	//---------------------------------------------------------
	public event OnRoadLoaded RoadLoadCompletedEvent;

	/// <summary>
	/// Filled on the first Instance call and reused afterwards.
	/// </summary>
	private static RoadCreater		s_Instance;

	/// <summary>
	/// Parent for idled objects; null until Start runs, so IdleRoadObject needs Start to have
	/// happened first.
	/// </summary>
	private GameObject				m_IdleObjectsStoreNode;
	/// <summary>
	/// Cache keyed by road ID; an entry is added only when a config parsed completely.
	/// </summary>
	private Dictionary<int , RoadConfig>
									m_RoadConfigs = new Dictionary<int , RoadConfig>();
	//对象池:Dictionary<对象名, 对象池>
	private Dictionary<string, List<GameObject>>
									m_IdleObjects = new Dictionary<string, List<GameObject>>();

	//---------------------------------------------------------
	public static RoadCreater Instance()
	{
		// The instance comes from KernelManager.AddKernel, so it lives on whatever object that
		// kernel manager provides.
		if (s_Instance == null)
		{
			s_Instance = KernelManager.Instance().AddKernel<RoadCreater>();
		}

		return s_Instance;
	}

	//-----------------------------------------------------------
	public GameObject CreateRoad(int iRoadID, string strUserParam)
	{
		// The GameObject is named after the ID, for example 12 gives "12". Nothing loads here;
		// loading starts when the Road's Start runs.
		GameObject roadObj = new GameObject(System.Convert.ToString(iRoadID));
		Road road = roadObj.AddComponent<Road>();
		road.SetUserParam(strUserParam);
		road.SetRoadID(iRoadID);
		return roadObj;
	}

	//-----------------------------------------------------------
	public void DestroyRoad(GameObject obj)
	{
		if (obj != null)
		{
			// Lets the Road release its objects before its GameObject is destroyed.
			Road script = obj.GetComponent<Road>();
			if (script != null)
			{
				script.DestroyObjects();
			}

			GameObject.Destroy(obj);
		}
		else
		{
			// A null object is only logged, and nothing is destroyed.
			Debug.LogError("Road Object is null when destroyed!");
		}
	}

	//-----------------------------------------------------------
	public void Clear()
	{
	}

	//-----------------------------------------------------------
	void Start()
	{
		// Reuses an existing "SceneIdleObjects" node if the scene has one, so several loaders
		// share one store.
		if (m_IdleObjectsStoreNode == null)
		{
			m_IdleObjectsStoreNode = GameObject.Find("SceneIdleObjects");
			if (m_IdleObjectsStoreNode == null)
				m_IdleObjectsStoreNode = new GameObject("SceneIdleObjects");
		}
	}

	//-----------------------------------------------------------
	public void IdleRoadObject(GameObject obj)
	{
		// Pools are keyed by the object's current name, so two objects named "Tree" share one
		// list; a new list is made the first time a name is seen.
		if (obj == null)
			return;
		if ( ! m_IdleObjects.ContainsKey(obj.name))
			m_IdleObjects.Add(obj.name, new List<GameObject>());

		List<GameObject> li = m_IdleObjects[obj.name];
		// The object is moved under the store node and deactivated before pooling, which takes it
		// out of its road's hierarchy.
		obj.transform.parent = m_IdleObjectsStoreNode.transform;
		obj.SetActive(false);
		li.Add(obj);
	}

	//-----------------------------------------------------------
	public RoadConfig GetRoadConfig(int iRoadID)
	{
		// Returns null for any ID that has not finished parsing.
		RoadConfig config = null;
		if (m_RoadConfigs.ContainsKey(iRoadID))
			config = m_RoadConfigs[iRoadID];
		return config;
	}

	//-----------------------------------------------------------
	GameObject GetIdleObject(string name)
	{
		GameObject obj = null;

		return obj;
	}

	//-----------------------------------------------------------
	public IEnumerator LoadRoadObjects(int iRoadID, Road script)
	{
		// Wall-clock times are taken with realtimeSinceStartup so the logged durations ignore time
		// scale.
		float t_1 = Time.realtimeSinceStartup;

		//Read configs
		yield return StartCoroutine(LoadRoadConfig(iRoadID));
		
		float t_2 = Time.realtimeSinceStartup;

		RoadConfig config = null;
		config = GetRoadConfig(iRoadID);
		// A null here means LoadRoadConfig failed to read or parse the file, since it caches only
		// complete configs.
		if (config == null)
		{
			Debug.LogError("Can't get config of " + iRoadID + " road!");
			yield break;
		}

		//Create objects
		if (script == null)
		{
			Debug.LogError("Can't find 'Road' script on " + iRoadID + " road!");
			yield break;
		}

		// Generate has to run before the loop, because the group transforms used as parents are
		// created there.
		script.Generate(config);

		Transform parentTrans = null;
		GameObject obj = null;
		for (int i = 0; i < config.objectConfigs.Count; ++i)
		{
			parentTrans = null;
			// Matching is exact and case-sensitive; an object whose Type is none of the six names
			// leaves parentTrans null and is skipped without being loaded.
			if (config.objectConfigs[i].strType.Equals("Build"))
					parentTrans = script.GetBuildTransform();
			else if (config.objectConfigs[i].strType.Equals("Block"))
					parentTrans = script.GetBlockTransform();
			else if (config.objectConfigs[i].strType.Equals("Spirit"))
					parentTrans = script.GetSpiritTransform();
			else if (config.objectConfigs[i].strType.Equals("Trigger"))
					parentTrans = script.GetTriggerTransform();
			else if (config.objectConfigs[i].strType.Equals("Terrain"))
					parentTrans = script.GetTerrainTransform();
                    else if (config.objectConfigs[i].strType.Equals("Dynamic"))
                        parentTrans = script.GetDynamicTransform();

			if (parentTrans == null)
				continue;

			// Each cache miss waits for LoadAssetManager to load the asset before moving on, so
			// objects load one at a time and the total time grows with their count.
			obj = GetIdleObject(config.objectConfigs[i].strName);
			if (obj == null)
			{
				yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(config.objectConfigs[i].strName));
				obj = LoadAssetManager.Instance().GetGameObj(config.objectConfigs[i].strName);
			}

			// The config's position, rotation and scale are applied in local space after
			// parenting, so they are relative to the group and therefore to the road.
			obj.transform.parent = parentTrans;
			obj.isStatic = false;
			obj.transform.localPosition = config.objectConfigs[i].position;
			obj.transform.localRotation = Quaternion.Euler(config.objectConfigs[i].rotation);
			obj.transform.localScale = config.objectConfigs[i].scale;
			obj.SetActive(config.objectConfigs[i].bIsActive);

			// Dynamic-type objects are handed over here and moved to the shared dynamic root.
			script.AddObject(obj);
		}

		float t_3 = Time.realtimeSinceStartup;
		// For example, t_1 = 10.0, t_2 = 10.3 and t_3 = 11.0 log config 0.3 s, objects 0.7 s and
		// total 1.0 s.
		float time_1 = t_2 - t_1;
		float time_2 = t_3 - t_2;
		float time_total = t_3 - t_1;

		// The completion event fires only after every object is placed; each early exit above logs
		// an error and skips the event.
		Debug.LogWarning("Load road " + iRoadID + " time = " + time_total + " s! [config:" + time_1 + "s, objects:" + time_2 + "s]");
		
		//send event
		if (RoadLoadCompletedEvent != null)
			RoadLoadCompletedEvent(iRoadID, script.GetUserParam());
	}

	//-----------------------------------------------------------
	IEnumerator LoadRoadConfig(int iRoadID)
	{
		// A cache hit skips the read; concurrent loads of an uncached ID both parse, and the
		// second one stores its equal copy.
		if (m_RoadConfigs.ContainsKey(iRoadID))
			yield break;

		// The ID forms the file name, so road 12 reads "RoadConfigs/12.xml" under the streaming
		// assets path.
		string strFullPathName = Utility.GetStreamingAssetPath("RoadConfigs/" + iRoadID + ".xml");
		WWW www = new WWW(strFullPathName);
		yield return www;

		// An empty result, whether from a missing file or an empty one, ends the load with nothing
		// cached.
		string strResult = www.text;
		if (string.IsNullOrEmpty(strResult))
		{
			Debug.LogError("Can't read RoadConfig/" + iRoadID + ".xml in streaming asset path!");
			yield break;
		}

		// A malformed document makes LoadXml throw, which ends this coroutine and leaves the cache
		// unchanged.
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(strResult);
		RoadConfig config = new RoadConfig();

		// The root element must be named RECORDS; the anchors, paths and objects are its direct
		// children.
		XmlNode xmlRoot = xmlDoc.SelectSingleNode("RECORDS");
		if (xmlRoot == null)
		{
			Debug.LogError("Xml '" + iRoadID + ".xml' is error!");
			yield break;
		}

		//next anchor
		XmlNode xmlAnchor = xmlRoot.SelectSingleNode("NEXTANCHOR");
		// Each anchor section is optional; if one is missing, or all its position values are zero,
		// Road.Generate creates no anchor for it.
		if (xmlAnchor != null)
		{
			// Numbers are read with the invariant culture, as the files write them ("-2.5") on any
			// device locale; a missing child element throws on InnerText.
			config.nextAnchorPosition.x = System.Convert.ToSingle(xmlAnchor.SelectSingleNode("PositionX").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorPosition.y = System.Convert.ToSingle(xmlAnchor.SelectSingleNode("PositionY").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorPosition.z = System.Convert.ToSingle(xmlAnchor.SelectSingleNode("PositionZ").InnerText, CultureInfo.InvariantCulture);

			config.nextAnchorRotation.x = System.Convert.ToSingle(xmlAnchor.SelectSingleNode("RotationX").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorRotation.y = System.Convert.ToSingle(xmlAnchor.SelectSingleNode("RotationY").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorRotation.z = System.Convert.ToSingle(xmlAnchor.SelectSingleNode("RotationZ").InnerText, CultureInfo.InvariantCulture);
		}
		
		XmlNode xmlAnchorLeft = xmlRoot.SelectSingleNode("NEXTANCHOR_LEFT");
		if (xmlAnchorLeft != null)
		{
			config.nextAnchorLeftPosition.x = System.Convert.ToSingle(xmlAnchorLeft.SelectSingleNode("PositionX").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorLeftPosition.y = System.Convert.ToSingle(xmlAnchorLeft.SelectSingleNode("PositionY").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorLeftPosition.z = System.Convert.ToSingle(xmlAnchorLeft.SelectSingleNode("PositionZ").InnerText, CultureInfo.InvariantCulture);

			config.nextAnchorLeftRotation.x = System.Convert.ToSingle(xmlAnchorLeft.SelectSingleNode("RotationX").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorLeftRotation.y = System.Convert.ToSingle(xmlAnchorLeft.SelectSingleNode("RotationY").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorLeftRotation.z = System.Convert.ToSingle(xmlAnchorLeft.SelectSingleNode("RotationZ").InnerText, CultureInfo.InvariantCulture);
		}

		XmlNode xmlAnchorRight = xmlRoot.SelectSingleNode("NEXTANCHOR_RIGHT");
		if (xmlAnchorRight != null)
		{
			config.nextAnchorRightPosition.x = System.Convert.ToSingle(xmlAnchorRight.SelectSingleNode("PositionX").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorRightPosition.y = System.Convert.ToSingle(xmlAnchorRight.SelectSingleNode("PositionY").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorRightPosition.z = System.Convert.ToSingle(xmlAnchorRight.SelectSingleNode("PositionZ").InnerText, CultureInfo.InvariantCulture);

			config.nextAnchorRightRotation.x = System.Convert.ToSingle(xmlAnchorRight.SelectSingleNode("RotationX").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorRightRotation.y = System.Convert.ToSingle(xmlAnchorRight.SelectSingleNode("RotationY").InnerText, CultureInfo.InvariantCulture);
			config.nextAnchorRightRotation.z = System.Convert.ToSingle(xmlAnchorRight.SelectSingleNode("RotationZ").InnerText, CultureInfo.InvariantCulture);
		}

		//spline path
		XmlNode xmlPath = xmlRoot.SelectSingleNode("PATH");
		// PATH is required, but it may be empty, in which case the road gets no straight spline.
		if (xmlPath == null)
		{
			Debug.LogError("Xml '" + iRoadID + ".xml' has not 'PATH' node!");
			yield break;
		}

		// Each child element's tag becomes the spline node's GameObject name, and the document
		// order becomes the spline order.
		foreach (XmlNode node in xmlPath.ChildNodes)
		{
			RoadPathNodeConfig nodeConfig = new RoadPathNodeConfig();
			nodeConfig.nodeName = node.Name;

			nodeConfig.position.x = System.Convert.ToSingle(node.SelectSingleNode("PositionX").InnerText, CultureInfo.InvariantCulture);
			nodeConfig.position.y = System.Convert.ToSingle(node.SelectSingleNode("PositionY").InnerText, CultureInfo.InvariantCulture);
			nodeConfig.position.z = System.Convert.ToSingle(node.SelectSingleNode("PositionZ").InnerText, CultureInfo.InvariantCulture);

			nodeConfig.rotation.x = System.Convert.ToSingle(node.SelectSingleNode("RotationX").InnerText, CultureInfo.InvariantCulture);
			nodeConfig.rotation.y = System.Convert.ToSingle(node.SelectSingleNode("RotationY").InnerText, CultureInfo.InvariantCulture);
			nodeConfig.rotation.z = System.Convert.ToSingle(node.SelectSingleNode("RotationZ").InnerText, CultureInfo.InvariantCulture);

			config.pathConfigs.Add(nodeConfig);
		}

		//spline path left
		XmlNode xmlPathLeft = xmlRoot.SelectSingleNode("PATH_LEFT");
		// The side paths are optional; missing sections leave their lists empty.
		if (xmlPathLeft != null)
		{
			foreach (XmlNode node in xmlPathLeft.ChildNodes)
			{
				RoadPathNodeConfig nodeConfig = new RoadPathNodeConfig();
				nodeConfig.nodeName = node.Name;

				nodeConfig.position.x = System.Convert.ToSingle(node.SelectSingleNode("PositionX").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.position.y = System.Convert.ToSingle(node.SelectSingleNode("PositionY").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.position.z = System.Convert.ToSingle(node.SelectSingleNode("PositionZ").InnerText, CultureInfo.InvariantCulture);

				nodeConfig.rotation.x = System.Convert.ToSingle(node.SelectSingleNode("RotationX").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.rotation.y = System.Convert.ToSingle(node.SelectSingleNode("RotationY").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.rotation.z = System.Convert.ToSingle(node.SelectSingleNode("RotationZ").InnerText, CultureInfo.InvariantCulture);

				config.pathLeftConfigs.Add(nodeConfig);
			}
		}

		//spline path right
		XmlNode xmlPathRight = xmlRoot.SelectSingleNode("PATH_RIGHT");
		if (xmlPathRight != null)
		{
			foreach (XmlNode node in xmlPathRight.ChildNodes)
			{
				RoadPathNodeConfig nodeConfig = new RoadPathNodeConfig();
				nodeConfig.nodeName = node.Name;

				nodeConfig.position.x = System.Convert.ToSingle(node.SelectSingleNode("PositionX").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.position.y = System.Convert.ToSingle(node.SelectSingleNode("PositionY").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.position.z = System.Convert.ToSingle(node.SelectSingleNode("PositionZ").InnerText, CultureInfo.InvariantCulture);

				nodeConfig.rotation.x = System.Convert.ToSingle(node.SelectSingleNode("RotationX").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.rotation.y = System.Convert.ToSingle(node.SelectSingleNode("RotationY").InnerText, CultureInfo.InvariantCulture);
				nodeConfig.rotation.z = System.Convert.ToSingle(node.SelectSingleNode("RotationZ").InnerText, CultureInfo.InvariantCulture);

				config.pathRightConfigs.Add(nodeConfig);
			}
		}

		//objects
		XmlNode xmlObjects = xmlRoot.SelectSingleNode("OBJECTS");
		// OBJECTS is required. Without it the config is never cached, even though the paths parsed
		// correctly.
		if (xmlObjects == null)
		{
			Debug.LogError("Xml '" + iRoadID + ".xml' has not 'OBJECTS' node!");
			yield break;
		}

		foreach (XmlNode node in xmlObjects.ChildNodes)
		{
			RoadObjectConfig objectConfig = new RoadObjectConfig();

			// Because the element name is the asset name, names in this file have to match the
			// assets LoadAssetManager can load.
			objectConfig.strName = node.Name;
			objectConfig.strType = node.SelectSingleNode("Type").InnerText;
			// Convert.ToBoolean accepts "True" or "False" in any letter case; other text throws.
			objectConfig.bIsActive = System.Convert.ToBoolean(node.SelectSingleNode("IsActive").InnerText);

			objectConfig.position.x = System.Convert.ToSingle(node.SelectSingleNode("PositionX").InnerText, CultureInfo.InvariantCulture);
			objectConfig.position.y = System.Convert.ToSingle(node.SelectSingleNode("PositionY").InnerText, CultureInfo.InvariantCulture);
			objectConfig.position.z = System.Convert.ToSingle(node.SelectSingleNode("PositionZ").InnerText, CultureInfo.InvariantCulture);

			objectConfig.rotation.x = System.Convert.ToSingle(node.SelectSingleNode("RotationX").InnerText, CultureInfo.InvariantCulture);
			objectConfig.rotation.y = System.Convert.ToSingle(node.SelectSingleNode("RotationY").InnerText, CultureInfo.InvariantCulture);
			objectConfig.rotation.z = System.Convert.ToSingle(node.SelectSingleNode("RotationZ").InnerText, CultureInfo.InvariantCulture);

			// Scale is read only for objects; spline nodes always get unit scale from
			// Road.Generate.
			objectConfig.scale.x = System.Convert.ToSingle(node.SelectSingleNode("ScaleX").InnerText, CultureInfo.InvariantCulture);
			objectConfig.scale.y = System.Convert.ToSingle(node.SelectSingleNode("ScaleY").InnerText, CultureInfo.InvariantCulture);
			objectConfig.scale.z = System.Convert.ToSingle(node.SelectSingleNode("ScaleZ").InnerText, CultureInfo.InvariantCulture);

			config.objectConfigs.Add(objectConfig);
		}

		// Stored only after every section parsed, so a failure anywhere leaves the cache untouched.
		m_RoadConfigs[iRoadID] = config;
	}
	
}
