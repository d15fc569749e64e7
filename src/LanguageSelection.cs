using UnityEngine;

/// <summary>
/// Language selection screen will sum up all the localization files in its parent directory
/// and present them to the user as a drop-down list via a UIPopup.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		// Keeps the list as set in the editor when no localization files are loaded.
		if (Localization.instance != null && Localization.instance.languages != null && Localization.instance.languages.Length > 0)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
			{
				TextAsset asset = Localization.instance.languages[i];
				// Null language entries are skipped, so list positions may not match language
				// indexes.
				if (asset != null) mList.items.Add(asset.name);
			}

			mList.value = Localization.instance.currentLanguage;
		}

		EventDelegate.Add(mList.onChange, OnChange);
	}

	void OnChange ()
	{
		// UIPopupList.current is the popup whose change fired, valid only during this callback.
		if (Localization.instance != null)
			Localization.instance.currentLanguage = UIPopupList.current.value;
	}
}
