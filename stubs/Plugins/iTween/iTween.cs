// Stand-in for the iTween plug-in's iTween class: helpers that start and stop tweens of a GameObject's transform.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tween is an iTweenRunner added to the target. Keys (any case): "name", "position" (Vector3 or
/// Transform), "rotation" (Vector3 euler angles or Transform), "islocal", "time" in seconds,
/// "easetype" (EaseType or its name), "oncomplete" (a method name), "oncompletetarget" (a
/// GameObject, the target by default) and "oncompleteparams".
/// </summary>
public static class iTween
{
	public enum EaseType
	{
		linear,
		easeOutElastic,
	}

	/// <summary>A Hashtable from key, value, key, value...</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: an odd number of arguments; the last one is dropped.");
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>Moves the target to "position".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, iTweenRunner.Kind.Move, "position");
	}

	/// <summary>Turns the target to "rotation".</summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, iTweenRunner.Kind.Rotate, "rotation");
	}

	/// <summary>Stops every tween on the target.</summary>
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTweenRunner runner in target.GetComponents<iTweenRunner>()) runner.Stop();
	}

	/// <summary>Stops the target's tweens of that name.</summary>
	public static void StopByName(GameObject target, string name)
	{
		if (target == null) return;
		foreach (iTweenRunner runner in target.GetComponents<iTweenRunner>())
			if (runner.tweenName == name) runner.Stop();
	}

	static void Launch(GameObject target, Hashtable args, iTweenRunner.Kind kind, string valueKey)
	{
		if (target == null || args == null)
		{
			Debug.LogError("iTween: no target or no arguments.");
			return;
		}
		Hashtable keys = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry entry in args)
			if (entry.Key is string) keys[entry.Key] = entry.Value;
		if (!(keys[valueKey] is Vector3) && !(keys[valueKey] is Transform))
		{
			Debug.LogError("iTween: \"" + valueKey + "\" must be a Vector3 or a Transform.");
			return;
		}
		iTweenRunner runner = target.AddComponent<iTweenRunner>();
		runner.Setup(kind, keys);
	}

	/// <summary>The eased progress at t from 0 to 1.</summary>
	internal static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeOutElastic:
				// Overshoots and settles: a decaying sine around 1.
				if (t <= 0) return 0;
				if (t >= 1) return 1;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
			default: return t;
		}
	}
}
