/*
 * Replaces child placeholders with loaded map pieces. Each child's name is used as an asset key,
 * the assets load one after another, and each result is parented under its child in that child's
 * former local pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HallMapLoadDynamic1 : MonoBehaviour {

    private List<Transform> mChildrens = new List<Transform>();

    void Start()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            mChildrens.Add(this.transform.GetChild(i));
        }
        if (mChildrens.Count == 0)
        {
            Debug.LogError(string.Format("-----HallMapLoadDynamic1 obj is null!"));
            return;
        }

        // Started by name, so StopCoroutine("DelayLoadData") can halt it.
        StartCoroutine("DelayLoadData");
    }

    IEnumerator DelayLoadData()
    {
        int index = 0;
		while (index < mChildrens.Count)
        {
			// Waits for each load to finish before starting the next, so assets load strictly in
			// child order.
			yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(mChildrens[index].name));
			GameObject item = LoadAssetManager.Instance().GetGameObj(mChildrens[index].name);
			if (item != null)
			{
				Vector3 position = mChildrens[index].localPosition;
				Vector3 scale = mChildrens[index].localScale;
				Quaternion rotation = mChildrens[index].localRotation;
				
				// The child's pose moves onto the loaded item and the child is reset to identity,
				// so the item lands where the placeholder stood.
				mChildrens[index].localPosition = Vector3.zero;
				mChildrens[index].localScale = new Vector3(1, 1, 1);
				mChildrens[index].localRotation = Quaternion.identity;
				
				item.transform.parent = mChildrens[index];
				item.transform.localPosition = position;
				item.transform.localScale = scale;
				item.transform.localRotation = rotation;
            }
            index++;
        }
    }
}
