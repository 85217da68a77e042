// Stand-in for the Unity engine's player loop: the lifecycle calls (Awake, OnEnable, Start,
// Update, LateUpdate, OnGUI, OnDisable, OnDestroy) by reflection, coroutines, time, deferred Destroy,
// Instantiate and scene loads. The host (stubs/Player) drives it through Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal Coroutine m_Waiter;
		internal object m_Waiting;
		internal int m_ResumeFrame;
		internal float m_ResumeTime;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Unity smooths deltaTime over recent frames for this value, but this stub returns
		/// deltaTime unchanged.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get; internal set; }
		// Unscaled: it goes on while timeScale is 0.
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
	}

	/// <summary>The host's side of the engine: the Player and the tests drive frames through it.</summary>
	public static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_ToDestroy = new List<Object>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static string s_PendingLevel;
		static AsyncOperation s_PendingOperation;

		/// <summary>Builds the named scene's root objects; set by the host.</summary>
		public static Action<string> SceneBuilder;
		public static bool QuitRequested { get; internal set; }
		public static string LoadedLevelName { get; private set; }

		/// <summary>Builds a scene's root objects from JSON (root name to node, as in a prefab) and wakes them.</summary>
		public static GameObject[] BuildScene(string json)
		{
			using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json))
				return AssetReader.ReadScene(doc.RootElement);
		}

		public static void LoadScene(string name)
		{
			LoadedLevelName = name;
			Debug.Log("Loading scene " + name);
			if (SceneBuilder != null) SceneBuilder(name);
		}

		/// <summary>Runs one frame: Start, trigger messages, Update, coroutines, LateUpdate, destroys, level load.</summary>
		public static void Frame()
		{
			// Unity measures deltaTime from the real time each frame took. Here every frame lasts
			// a fixed 1/targetFrameRate seconds, or 1/60 when no rate is set; a rate of 30 gives
			// about 0.0333. realtimeSinceStartup also advances by that same step, not by the wall
			// clock.
			float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			Time.frameCount++;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NextFrame();

			for (int guard = 0; guard < 10; guard++)
			{
				List<MonoBehaviour> starting = s_Behaviours.FindAll(b => b.m_StartQueued && !b.m_Started && Runs(b));
				if (starting.Count == 0) break;
				foreach (MonoBehaviour b in starting)
				{
					if (b.m_Started || !Runs(b)) continue;
					b.m_Started = true;
					object r = Call(b, "Start");
					if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, "Start");
				}
			}
			// This stub never calls FixedUpdate. Unity runs FixedUpdate before Update at a fixed
			// timestep, possibly several times in one frame.
			Physics.SendTriggers();
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && Runs(b)) Call(b, "Update");
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && Ready(c)) Step(c);
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && Runs(b)) Call(b, "LateUpdate");
			// Unity may call OnGUI several times per frame, once for each GUI event such as layout
			// and repaint. This stub calls it exactly once per frame.
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && Runs(b)) Call(b, "OnGUI");

			while (s_ToDestroy.Count > 0)
			{
				Object o = s_ToDestroy[0];
				s_ToDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				foreach (GameObject root in Roots())
					if (!root.m_DontDestroyOnLoad) DestroyNow(root);
				LoadScene(level);
				s_PendingOperation.isDone = true;
			}
		}

		internal static AsyncOperation RequestLevel(string name)
		{
			s_PendingLevel = name;
			s_PendingOperation = new AsyncOperation();
			return s_PendingOperation;
		}

		static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.enabled && b.m_GameObject.activeInHierarchy; }

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static List<GameObject> AllObjects() { return s_Objects.FindAll(o => !o.m_Destroyed); }
		internal static List<GameObject> Roots() { return s_Objects.FindAll(o => !o.m_Destroyed && o.transform.parent == null); }

		internal static Type FindType(string name)
		{
			Type t;
			if (s_Types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name, false);
				if (t == null)
					foreach (Type c in SafeTypes(a))
						if (c.Name == name) { t = c; break; }
				if (t != null) break;
			}
			if (t == null && LoadReferences()) return FindType(name);
			if (t != null) s_Types[name] = t;
			return t;
		}
		// Loads the assemblies that the loaded ones reference (a script's type may be in one that
		// no code has touched yet); true if any was new.
		static bool LoadReferences()
		{
			bool any = false;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (AssemblyName r in a.GetReferencedAssemblies())
					if (Array.TrueForAll(AppDomain.CurrentDomain.GetAssemblies(), x => x.GetName().Name != r.Name))
					{
						try { Assembly.Load(r); any = true; }
						catch (System.IO.IOException) { }
					}
			return any;
		}
		static Type[] SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
		}

		// --- components and lifecycle ---

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
			Component c = CreateComponent(go, type);
			if (go.activeInHierarchy) Activate(c);
			return c;
		}

		static void Activate(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
			if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
			if (b.enabled) { Call(b, "OnEnable"); b.m_StartQueued = true; }
		}

		internal static void OnActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_Destroyed) continue;
				bool on = b.m_GameObject.activeInHierarchy;
				if (active && on) Activate(b);
				else if (!active && b.m_Awoken)
				{
					if (b.enabled) Call(b, "OnDisable");
					StopCoroutines(b, x => true);
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour behaviour, bool enabled)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null || !b.m_Awoken) return;
			if (enabled) { Call(b, "OnEnable"); b.m_StartQueued = true; }
			else Call(b, "OnDisable");
		}

		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == args && !mi.ContainsGenericParameters) { m = mi; break; }
			s_Methods[key] = m;
			return m;
		}

		static object Call(object target, string name) { object r; TryCall(target, name, null, false, out r); return r; }

		// Calls a message method; an exception is logged and the loop goes on, as in Unity.
		static bool TryCall(object target, string name, object arg, bool withArg, out object result)
		{
			result = null;
			MethodInfo m = withArg ? FindMethod(target.GetType(), name, 1) : null;
			if (m == null) { m = FindMethod(target.GetType(), name, 0); withArg = false; }
			if (m == null) return false;
			try { result = m.Invoke(target, withArg ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}

		internal static bool Invoke(object target, string name, object arg)
		{
			object r;
			return TryCall(target, name, arg, arg != null, out r);
		}

		internal static IEnumerator CallForRoutine(MonoBehaviour b, string name, object arg)
		{
			object r;
			if (!TryCall(b, name, arg, arg != null, out r))
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
			return r as IEnumerator;
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == (object)owner && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
		}

		static bool Ready(Coroutine c)
		{
			if (c.m_Owner.m_Destroyed) { c.m_Done = true; s_Coroutines.Remove(c); return false; }
			if (Time.frameCount < c.m_ResumeFrame) return false;
			object w = c.m_Waiting;
			if (w is WaitForSeconds) return Time.time >= c.m_ResumeTime;
			if (w is Coroutine) return ((Coroutine)w).m_Done && c.m_Waiting == null;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		// An exception ends only that coroutine; one that waits on it waits on.
		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				c.m_Done = true;
				s_Coroutines.Remove(c);
				return;
			}
			if (!more || c.m_Done)
			{
				c.m_Done = true;
				s_Coroutines.Remove(c);
				Coroutine waiter = c.m_Waiter;
				if (waiter != null && !waiter.m_Done) { waiter.m_Waiting = null; Step(waiter); }
				return;
			}
			object y = c.m_Routine.Current;
			c.m_Waiting = y;
			c.m_ResumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds) c.m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			Coroutine child = y as Coroutine;
			if (child != null)
			{
				if (child.m_Done) c.m_Waiting = null;
				else { child.m_Waiter = c; c.m_ResumeFrame = int.MaxValue; }
			}
		}

		// --- destroy ---

		internal static void Destroy(Object obj)
		{
			if (obj == null) return;
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			if (!s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.Children()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c, active);
				go.transform.m_Destroyed = true;
				if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
				go.m_Destroyed = true;
				s_Objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null) { DestroyComponent(comp, comp.gameObject.activeInHierarchy); return; }
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_Destroyed) return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.m_Awoken)
			{
				if (active && b.enabled) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
			if (b != null) { s_Behaviours.Remove(b); StopCoroutines(b, x => true); }
		}

		// --- instantiate: a deep copy of the hierarchy and of the components' serialized fields ---

		internal static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) Invoke(copy, "OnEnable", null);
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			foreach (Component c in clone.GetComponentsInChildren<Component>(true))
				if (c.m_GameObject.activeInHierarchy) Activate(c);
			return go != null ? (Object)clone : (Object)map[comp];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.tag = source.tag; copy.layer = source.layer; copy.isStatic = source.isStatic;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform t = copy.transform, st = source.transform;
			if (parent != null) t.SetParentRaw(parent);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Component c in source.m_Components)
				if (!(c is Transform)) map[c] = CreateComponent(copy, c.GetType());
			foreach (Transform child in st.Children()) CloneTree(child.gameObject, t, map);
			return copy;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly) return false;
			if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return f.DeclaringType != typeof(Object) && f.DeclaringType != typeof(Component) && (f.DeclaringType != typeof(Behaviour) || f.Name == "m_Enabled") && f.DeclaringType != typeof(MonoBehaviour);
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList b = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) b.Add(CopyValue(e, map));
				return b;
			}
			if (t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
			{
				object b = Activator.CreateInstance(t, true);
				CopyFields(v, b, map);
				return b;
			}
			// Any other object is returned as it is. So a public field that holds a Dictionary, or
			// an instance of a class without [Serializable], ends up shared between the original
			// and the clone. Unity's serializer skips such a field and leaves the clone with its
			// own initial value.
			return v;
		}
	}
}
