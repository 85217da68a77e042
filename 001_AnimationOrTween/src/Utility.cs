using System;
using UnityEngine;

/// <summary>
/// Helpers shared by the UI scripts: child lookups by slash path, Unix time stamps and the
/// streaming assets URL.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Leaves obj null when parent has no child at strPath.
    /// </summary>
    public static void InitGameObject(string strPath, Transform parent, ref GameObject obj)
    {
        Transform child = (parent != null) ? parent.Find(strPath) : null;
        obj = (child != null) ? child.gameObject : null;
    }

    public static void InitTransform(string strPath, Transform parent, ref Transform tf)
    {
        tf = (parent != null) ? parent.Find(strPath) : null;
    }

    public static void InitComponent<T>(string strPath, Transform parent, ref T component) where T : Component
    {
        Transform child = (parent != null) ? parent.Find(strPath) : null;
        component = (child != null) ? child.GetComponent<T>() : null;
    }

    public static void InitComponent<T>(GameObject obj, ref T component) where T : Component
    {
        component = (obj != null) ? obj.GetComponent<T>() : null;
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC.
    /// </summary>
    public static int GetUnixTimeStamp()
    {
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    /// <summary>
    /// Local calendar days since 1970-01-01: the same number all day long.
    /// </summary>
    public static int GetUnixTimeStampOfDays()
    {
        return (DateTime.Now.Date - new DateTime(1970, 1, 1)).Days;
    }

    /// <summary>
    /// A URL that WWW reads; on Android the streaming assets path is already one.
    /// </summary>
    public static string GetStreamingAssetPath(string strFileName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/" + strFileName;
        }
        return "file://" + Application.streamingAssetsPath + "/" + strFileName;
    }

    /// <summary>
    /// True once the sprite is behind the master along the master's running direction.
    /// </summary>
    public static bool IsSpriteExceedMaster(Transform master, Transform sprite)
    {
        return master.InverseTransformPoint(sprite.position).z < 0.0f;
    }

    public static void ClearMemory()
    {
        GC.Collect();
    }
}
