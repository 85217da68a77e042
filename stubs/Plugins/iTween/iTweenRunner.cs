// Stand-in for the iTween plug-in's per-tween component: runs one tween on its GameObject each Update.
using System;
using System.Collections;
using UnityEngine;

public class iTweenRunner : MonoBehaviour
{
	internal enum Kind
	{
		Move,
		Rotate,
	}

	/// <summary>The "name" given to the tween, or null.</summary>
	internal string tweenName;

	Kind m_Kind;
	Hashtable m_Args;
	float m_Duration;
	iTween.EaseType m_Ease;
	bool m_IsLocal;
	bool m_Started;
	bool m_Stopped;
	float m_Elapsed;
	Vector3 m_From;
	Vector3 m_To;

	/// <summary>Reads the arguments; keys are looked up ignoring case.</summary>
	internal void Setup(Kind kind, Hashtable args)
	{
		m_Kind = kind;
		m_Args = args;
		tweenName = args["name"] as string;
		m_Duration = args["time"] == null ? 1f : Convert.ToSingle(args["time"]);
		m_IsLocal = args["islocal"] is bool && (bool)args["islocal"];
		m_Ease = ParseEase(args["easetype"]);
	}

	/// <summary>Ends the tween where it is, without the completion message.</summary>
	internal void Stop()
	{
		m_Stopped = true;
		enabled = false;
		Destroy(this);
	}

	static iTween.EaseType ParseEase(object value)
	{
		if (value is iTween.EaseType) return (iTween.EaseType)value;
		iTween.EaseType ease;
		string name = value as string;
		if (name != null && Enum.TryParse(name, true, out ease)) return ease;
		if (value != null) Debug.LogWarning("iTween: unknown ease type " + value + "; linear is used.");
		return iTween.EaseType.linear;
	}

	void Update()
	{
		if (m_Stopped) return;
		if (!m_Started)
		{
			// Start and end are read when the tween first runs.
			m_Started = true;
			m_From = Current();
			m_To = Target();
		}
		m_Elapsed += Time.deltaTime;
		if (m_Duration <= 0 || m_Elapsed >= m_Duration)
		{
			Apply(m_To);
			Stop();
			Complete();
			return;
		}
		float e = iTween.Ease(m_Ease, m_Elapsed / m_Duration);
		if (m_Kind == Kind.Move)
		{
			Apply(m_From + (m_To - m_From) * e);
		}
		else
		{
			// Each angle takes the short way round.
			Apply(new Vector3(
				m_From.x + DeltaAngle(m_From.x, m_To.x) * e,
				m_From.y + DeltaAngle(m_From.y, m_To.y) * e,
				m_From.z + DeltaAngle(m_From.z, m_To.z) * e));
		}
	}

	Vector3 Current()
	{
		if (m_Kind == Kind.Move) return m_IsLocal ? transform.localPosition : transform.position;
		return m_IsLocal ? transform.localEulerAngles : transform.eulerAngles;
	}

	Vector3 Target()
	{
		object value = m_Args[m_Kind == Kind.Move ? "position" : "rotation"];
		if (value is Vector3) return (Vector3)value;
		Transform t = (Transform)value;
		// A target transform destroyed meanwhile leaves the object where it is.
		if (t == null) return Current();
		if (m_Kind == Kind.Move) return m_IsLocal ? t.localPosition : t.position;
		return m_IsLocal ? t.localEulerAngles : t.eulerAngles;
	}

	void Apply(Vector3 v)
	{
		if (m_Kind == Kind.Move)
		{
			if (m_IsLocal) transform.localPosition = v;
			else transform.position = v;
		}
		else
		{
			if (m_IsLocal) transform.localEulerAngles = v;
			else transform.eulerAngles = v;
		}
	}

	void Complete()
	{
		string method = m_Args["oncomplete"] as string;
		if (string.IsNullOrEmpty(method)) return;
		object target = m_Args["oncompletetarget"];
		GameObject receiver = target == null ? gameObject : target as GameObject;
		// A receiver destroyed meanwhile gets nothing.
		if (receiver == null) return;
		receiver.SendMessage(method, m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	static float DeltaAngle(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}
}
