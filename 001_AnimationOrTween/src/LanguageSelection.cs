using UnityEngine;

/// <summary>
/// This script, when attached to a UIPopupList, will modify its list of items to match the list of localization languages.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	/// <summary>
	/// Localize the language list on startup.
	/// </summary>

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		// With no known languages, the items set in the inspector stay unchanged.
		if (Localization.knownLanguages != null)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
			{
				mList.items.Add(Localization.knownLanguages[i]);
			}

			// Select the active language so the popup shows the current choice.
			mList.value = Localization.language;
		}

		EventDelegate.Add(mList.onChange, OnChange);
	}

	/// <summary>
	/// When the selection changes, set the new language.
	/// </summary>

	void OnChange () { Localization.language = UIPopupList.current.value; }
}
