// Stand-in for the rest of the Unity engine that the scripts call: Application, Debug, Input,
// Screen, SystemInfo, Physics and the components and assets with no playback here (Camera,
// Collider, Renderer, Animator, AudioSource, ...): plain values kept so scripts read them back.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor, LinuxPlayer, Android, IPhonePlayer }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum KeyCode { None, A, Escape }
	public enum FogMode { Linear, Exponential, ExponentialSquared }
	public enum TextAnchor { UpperLeft }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
	public enum RenderTextureFormat { ARGB32 }
	public enum RenderTextureReadWrite { Default, Linear, sRGB }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string streamingAssetsPath { get; set; }
		public static string persistentDataPath { get; set; }
		public static void Quit() { Engine.QuitRequested = true; }
		// Both finish at the end of the frame: roots not kept by DontDestroyOnLoad are destroyed,
		// then the host builds the scene.
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLevel(levelName); }
	}

	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
		public static void Break() { }
	}

	/// <summary>No input unless a caller sets it. On this desktop platform a finger is the mouse.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<int> s_MouseButtons = new HashSet<int>();
		public static bool anyKey { get { return s_Keys.Count > 0; } }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		/// <summary>Only on the frame the key goes down.</summary>
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		/// <summary>The caller's side: presses or lets go a key; it counts as down on the next frame.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && s_Keys.Add(key)) s_Pressed.Add(key);
			else if (!down) s_Keys.Remove(key);
		}
		internal static void NextFrame()
		{
			s_Down.Clear();
			s_Down.UnionWith(s_Pressed);
			s_Pressed.Clear();
		}

		/// <summary>The pointer in screen pixels; set by the caller.</summary>
		public static Vector3 mousePosition { get; set; }
		public static bool GetMouseButton(int button) { return s_MouseButtons.Contains(button); }
		/// <summary>The caller's side: presses or lets go a mouse button (0 is the finger).</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (down) s_MouseButtons.Add(button);
			else s_MouseButtons.Remove(button);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class SystemInfo
	{
		static string s_Id;
		// Stable from run to run on one machine and user: the save is keyed on it.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id == null)
				{
					string seed = Environment.MachineName + "/" + Environment.UserName;
					if (System.IO.File.Exists("/etc/machine-id")) seed += "/" + System.IO.File.ReadAllText("/etc/machine-id").Trim();
					byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed));
					s_Id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_Id;
			}
		}
	}

	/// <summary>
	/// No physics simulation, but its trigger messages: OnTriggerEnter goes to both objects in the
	/// frame two enabled box colliders begin to overlap, one a trigger and one on a Rigidbody (its
	/// object's or a parent's), as Unity's rule is; not while the game is paused (timeScale 0). A ray
	/// hits the nearest box collider of the mask's layers whose box it enters within the distance;
	/// as in Unity, not one it starts in.
	/// </summary>
	public static class Physics
	{
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		// Each body's boxes against every other box: few things move (they carry the Rigidbody).
		internal static void SendTriggers()
		{
			if (Time.deltaTime == 0) return;
			List<BoxCollider> boxes = new List<BoxCollider>(), moving = new List<BoxCollider>();
			Dictionary<BoxCollider, Rigidbody> bodies = new Dictionary<BoxCollider, Rigidbody>();
			foreach (GameObject go in Engine.AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
					{
						BoxCollider box = c as BoxCollider;
						if (box == null || !box.enabled || box.m_Destroyed) continue;
						boxes.Add(box);
						Rigidbody body = box.GetComponentInParent<Rigidbody>();
						if (body != null) { bodies[box] = body; moving.Add(box); }
					}
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < moving.Count; i++)
				foreach (BoxCollider other in boxes)
				{
					BoxCollider box = moving[i];
					Rigidbody body;
					bool otherMoves = bodies.TryGetValue(other, out body);
					if ((otherMoves && (body == bodies[box] || moving.IndexOf(other) < i)) || !(box.isTrigger || other.isTrigger) || !Overlap(box, other)) continue;
					touching.Add((box, other));
					if (!s_Touching.Contains((box, other))) entered.Add((box, other));
				}
			s_Touching = touching;
			foreach ((Collider, Collider) pair in entered)
			{
				pair.Item1.gameObject.SendMessage("OnTriggerEnter", pair.Item2, SendMessageOptions.DontRequireReceiver);
				pair.Item2.gameObject.SendMessage("OnTriggerEnter", pair.Item1, SendMessageOptions.DontRequireReceiver);
			}
		}

		// Oriented boxes in their nodes' position, rotation and scale: overlapping unless one of the
		// fifteen axes of the separating axis test parts them.
		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3[] axes = new Vector3[15];
			Vector3[] halves = new Vector3[2];
			BoxCollider[] both = { a, b };
			for (int k = 0; k < 2; k++)
			{
				Transform t = both[k].transform;
				Vector3 s = t.lossyScale, size = both[k].size;
				halves[k] = new Vector3(Mathf.Abs(s.x * size.x) / 2, Mathf.Abs(s.y * size.y) / 2, Mathf.Abs(s.z * size.z) / 2);
				axes[3 * k] = t.rotation * Vector3.right; axes[3 * k + 1] = t.rotation * Vector3.up; axes[3 * k + 2] = t.rotation * Vector3.forward;
			}
			Vector3 d = b.transform.TransformPoint(b.center) - a.transform.TransformPoint(a.center);
			if (d.magnitude > halves[0].magnitude + halves[1].magnitude) return false;
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++) axes[6 + 3 * i + j] = Vector3.Cross(axes[i], axes[3 + j]);
			foreach (Vector3 n in axes)
			{
				if (n.sqrMagnitude < 1e-6f) continue;
				float reach = 0;
				for (int k = 0; k < 2; k++)
					reach += halves[k].x * Mathf.Abs(Vector3.Dot(axes[3 * k], n)) + halves[k].y * Mathf.Abs(Vector3.Dot(axes[3 * k + 1], n)) + halves[k].z * Mathf.Abs(Vector3.Dot(axes[3 * k + 2], n));
				if (Mathf.Abs(Vector3.Dot(d, n)) >= reach) return false;
			}
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			foreach (GameObject go in Engine.AllObjects())
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					if (!box.enabled || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
					Vector3 o = go.transform.InverseTransformPoint(ray.origin) - box.center, d = go.transform.InverseTransformPoint(ray.origin + ray.direction) - box.center - o;
					float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, halves = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
					float near = 0, far = distance;
					bool inside = true;
					for (int i = 0; i < 3; i++)
					{
						inside &= Mathf.Abs(os[i]) < halves[i];
						if (ds[i] == 0) { if (Mathf.Abs(os[i]) > halves[i]) far = -1; continue; }
						float a = (-halves[i] - os[i]) / ds[i], b = (halves[i] - os[i]) / ds[i];
						near = Mathf.Max(near, Mathf.Min(a, b));
						far = Mathf.Min(far, Mathf.Max(a, b));
					}
					if (near <= far && !inside && (hitInfo.collider == null || near < hitInfo.distance)) hitInfo = new RaycastHit { collider = box, distance = near };
				}
			return hitInfo.collider != null;
		}
	}

	public struct NetworkPlayer
	{
		// This machine's first IPv4 address that is not loopback; loopback when it has none.
		public string ipAddress
		{
			get
			{
				foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
					foreach (UnicastIPAddressInformation u in n.GetIPProperties().UnicastAddresses)
						if (u.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(u.Address)) return u.Address.ToString();
				return IPAddress.Loopback.ToString();
			}
		}
	}
	public static class Network { public static NetworkPlayer player { get { return new NetworkPlayer(); } } }

	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("PlayFullScreenMovie " + path + " (no movie playback here)");
		}
	}

	/// <summary>
	/// The Android bridge: there is no Java VM on this platform. It stands in for the game's Android
	/// activity as far as the game calls it: UnityPlayer's static "currentActivity", whose GetToken
	/// answers this device's push token (stable, as deviceUniqueIdentifier is). Anything else throws.
	/// </summary>
	public class AndroidJavaObject
	{
		internal string m_ClassName;

		public T GetStatic<T>(string fieldName)
		{
			if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject { m_ClassName = "currentActivity" };
			throw new Exception("AndroidJavaObject: no Java VM on this platform");
		}
		public T Call<T>(string methodName, params object[] args)
		{
			if (m_ClassName == "currentActivity" && methodName == "GetToken" && typeof(T) == typeof(string))
			{
				byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes("push token " + SystemInfo.deviceUniqueIdentifier));
				return (T)(object)Convert.ToHexString(hash).ToLowerInvariant();
			}
			throw new Exception("AndroidJavaObject: no Java VM on this platform");
		}
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) { m_ClassName = className; } }

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static FogMode fogMode { get; set; }
	}

	// --- components with nothing to play back ---

	public class Camera : Behaviour
	{
		public float orthographicSize = 1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}
		// A plain orthographic mapping: the screen's height spans twice orthographicSize.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float unit = Screen.height / (2 * orthographicSize);
			return new Vector3(Screen.width / 2f + local.x * unit, Screen.height / 2f + local.y * unit, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = Screen.height / (2 * orthographicSize);
			Vector3 local = new Vector3((position.x - Screen.width / 2f) / unit, (position.y - Screen.height / 2f) / unit, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Collider : Component { public bool enabled = true; public bool isTrigger; }
	public class Rigidbody : Component { }
	public class BoxCollider : Collider { public Vector3 center; public Vector3 size = Vector3.one; }
	public class Collision { }

	public class Renderer : Component { public Material[] materials = new Material[0]; }
	public class ParticleSystem : Component { public bool IsAlive(bool withChildren) { return false; } }

	public class Material : Object { public void SetColor(string propertyName, Color color) { } }
	public class Shader : Object { }
	public class Font : Object { }
	public class AudioClip : Object { }
	public class Texture : Object { public int width; public int height; }
	public class Texture2D : Texture { }
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			this.width = width; this.height = height;
		}
	}

	public class AudioListener : Behaviour { }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) { return m_Name == name; }
	}

	// No animation playback: the parameters are kept, and a trigger names the state that is
	// entered; a state lasts one second of game time. The controller's bool transitions come from
	// the data ("bool:state", e.g. "Die1:Dead1"): the bool turned on enters its state, which no
	// trigger leaves until the bool is turned off again.
	public class Animator : Behaviour
	{
		[SerializeField] List<string> m_BoolStates = new List<string>();
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		string m_State = string.Empty;
		float m_StateTime;
		bool m_Held;
		public bool GetBool(string name) { object v; return m_Params.TryGetValue(name, out v) && (bool)v; }
		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			m_Params[name] = value;
			string state = m_BoolStates.Find(x => x.StartsWith(name + ":"));
			if (state == null || was == value) return;
			m_Held = false;
			SetTrigger(value ? state.Substring(name.Length + 1) : string.Empty);
			m_Held = value;
		}
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public void SetTrigger(string name) { if (!m_Held) { m_State = name; m_StateTime = Time.time; } }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, normalizedTime = Time.time - m_StateTime };
		}
	}

	// --- immediate-mode GUI and gizmos: nothing is drawn ---

	public class GUIStyleState { public Color textColor; }
	public class GUIStyle { public TextAnchor alignment; public GUIStyleState normal = new GUIStyleState(); }
	public static class GUI
	{
		public static Color color { get; set; }
		public static int depth { get; set; }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static void DrawTexture(Rect position, Texture image) { }
	}
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
