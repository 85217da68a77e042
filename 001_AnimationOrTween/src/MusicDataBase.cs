/*
 * ScriptableObject asset that wraps a single MusicData value in mDataBase.
 */
using UnityEngine;

public class MusicDataBase : ScriptableObject
{
    public MusicData mDataBase;
}
