// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour and ScriptableObject. No rendering: values are kept so scripts can
// read them back; lifecycle calls and coroutines run through Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Models the engine's object graph. A destroyed Object compares equal to null. A GameObject
	/// owns its component list, builds its Transform when it is constructed and registers with
	/// Engine unless it is an asset. activeInHierarchy walks the parent chain. Creation,
	/// destruction, activation, enabling, messages and coroutines are handed to Engine, which runs
	/// the lifecycle calls.
	/// </summary>
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name = string.Empty;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		// A destroyed object compares equal to null, as in Unity.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}
		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		internal bool m_IsAsset;
		Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		// An asset (a prefab loaded from a bundle) is not part of the scene until instantiated.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = (Transform)Engine.CreateComponent(this, typeof(Transform));
			if (!asset) Engine.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return !m_IsAsset;
			}
		}

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (before != activeInHierarchy) Engine.OnActiveChanged(this, !before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null || !typeof(Component).IsAssignableFrom(t))
			{
				Debug.LogError("AddComponent: script '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) list.Add((T)c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.Children()) Collect(child.gameObject, includeInactive, list);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed)
					received |= Engine.Invoke(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Engine.Roots())
					if (go.name == parts[0] && go.activeInHierarchy)
					{
						if (parts.Length == 1) return go;
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Engine.AllObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.AllObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal List<Transform> Children() { return m_Children.FindAll(c => !c.m_Destroyed); }
		public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }

		public Transform parent
		{
			get { return m_Parent; }
			// This setter keeps the world position and rotation but leaves localScale unchanged,
			// so the world scale can change under a scaled parent; Unity's parent setter also
			// adjusts the local scale to keep the world scale.
			set
			{
				Vector3 pos = position; Quaternion rot = rotation;
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null) value.m_Children.Add(this);
				position = pos; rotation = rot;
			}
		}
		internal void SetParentRaw(Transform p) { m_Parent = p; p.m_Children.Add(this); }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return Children().Count; } }
		public Transform GetChild(int index) { return Children()[index]; }

		// A slash path of child names below this transform.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.Children())
					if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This is internal in this stub, where Unity's Transform.lossyScale is public.
		/// </summary>
		internal Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : rotation * translation;
		}
		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}

	public class Behaviour : Component
	{
		// Serialized as in Unity, so a prefab can hold a behaviour that starts disabled ("m_Enabled": false).
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled) return;
				m_Enabled = value;
				if (m_GameObject != null && m_GameObject.activeInHierarchy) Engine.OnEnabledChanged(this, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_StartQueued;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.CallForRoutine(this, methodName, value);
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_MethodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.m_Routine == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// Only OnEnable is invoked on the new instance; Unity also calls Awake on a newly created
		/// ScriptableObject, before OnEnable.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.Invoke(so, "OnEnable", null);
			return so;
		}
	}
}
