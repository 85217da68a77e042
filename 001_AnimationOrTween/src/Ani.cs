/*
 * Loads the "AnimationUI" asset asynchronously on Start and keeps the resulting game object,
 * skipping the load when one is already held.
 */
using UnityEngine;
using System.Collections;

public class Ani : MonoBehaviour {

    private GameObject aniGameObject;

    void Start () {
        StartCoroutine(LoadAniScene());
	}

    IEnumerator LoadAniScene()
    {
        if (aniGameObject == null)
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("AnimationUI"));
            aniGameObject = LoadAssetManager.Instance().GetGameObj("AnimationUI");
        }
    }
}
