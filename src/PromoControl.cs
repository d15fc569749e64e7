/*
 * Fetches a promotional offer text and icon from a web directory built from the game name, at most
 * once per calendar day unless testing is set. It parses the text into offer fields for a UI to
 * display. StartPromo builds the directory and starts the check, GetPromo launches both downloads,
 * and GetPromoCR waits for them while status moves from off to loading to loaded. PromoShow hands
 * out a loaded offer once, and PromoDone records the offer text and the date in PlayerPrefs, which
 * is what suppresses repeats.
 */
using UnityEngine;
using System.Collections;

public class PromoControl : MonoBehaviour
{

	public bool testing;
	public Material iconMaterial;
	[HideInInspector]
	public string offerURL = string.Empty;
	[HideInInspector]
	public string status = "off";
	[HideInInspector]
	public string offer = string.Empty;
	[HideInInspector]
	public string yesString = "Get App Now";
	private string rawText = string.Empty;
	private int amount;
	private string promoDirectory = string.Empty;
	private Texture2D promoTexture;
	private string noString = "No Thanks";
	private string gameName;
	private string platform;
	private string promoURL = "appoffer.txt";
	private string iconURL = "appicon.png";
	private WWW www;
	private WWW wwwIcon;
	private string baseDirectory = string.Empty;
	private ElvoniaTools elvoniaTools;

	void StartPromo()
	{
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		if (elvoniaTools)
		{
			gameName = elvoniaTools.gameName;
			platform = elvoniaTools.platform;
		}

		baseDirectory = "http://promo.example/promo/" + gameName;
		promoDirectory += baseDirectory + "-" + "web" + "/";
		promoDirectory = promoDirectory.ToLower();

		if (testing)
		{
			promoDirectory = "http://promo.example/promo/";
		}

		CheckForPromo();
	}

	void CheckForPromo()
	{
		// The directory is empty until StartPromo has built it, so resume checks before that do
		// nothing.
		if (promoDirectory == string.Empty) return;

		// Loading or loaded means a request is in flight or an offer is waiting, so no second
		// fetch starts.
		if (status != "off") return;

		string today = System.DateTime.Now.ToString("MM/dd/yyyy");
		if (PlayerPrefs.GetString("lastDayChecked") != today || testing)
		{
			GetPromo();
		}
	}

	void GetPromo()
	{
		www = new WWW(promoDirectory + promoURL);
		wwwIcon = new WWW(promoDirectory + iconURL);
		StartCoroutine("GetPromoCR");
	}

	IEnumerator GetPromoCR()
	{
		status = "loading";

		yield return www;
		yield return wwwIcon;

		// A failure still goes through PromoDone, which stamps today's date, so no retry happens
		// until the next day.
		if (www.error != null || wwwIcon.error != null)
		{
			PromoDone();
			print("Promo: error contacting website");
		}
		else
		{
			//do promo icon if one exists
			promoTexture = wwwIcon.texture;
			if (iconMaterial)
			{
				iconMaterial.mainTexture = promoTexture;
			}

			Debug.Log(www.text);
			rawText = string.Empty + www.text;
			// An offer whose text matches the last recorded one is treated as already seen.
			if (PlayerPrefs.GetString("lastOffer", string.Empty) == rawText && !testing)
			{
				PromoDone();
				print("Offer stale");
			}
			else
			{
				// Expected format is amount|url|offer|no|yes; any other field count, or an amount
				// that is not a number, is dropped silently.
				string[] tempArray = rawText.Split("|"[0]);

				if (tempArray.Length != 5 || !int.TryParse(tempArray[0], out amount))
				{
					PromoDone();
				}
				else
				{
					offerURL = tempArray[1];
					offer = string.Empty + tempArray[2];
					noString = tempArray[3];
					yesString = tempArray[4];

					//ready to show
					status = "loaded";
					print("Offer loaded and ready");

				}
			}
		}
	}

	public void GoToPromo()
	{
		// Backslashes and single quotes are escaped and line breaks removed so the URL stays
		// inside the single-quoted JavaScript string.
		string safeURL = offerURL.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", string.Empty).Replace("\r", string.Empty);
		Application.ExternalEval("window.open('" + safeURL + "','_blank')");
	}

	public bool PromoShow()
	{
		if (status == "loaded")
		{
			//consider this shown
			PromoDone();

			return true;
		}
		else
		{
			return false;
		}
	}

	public void PromoDone()
	{
		status = "off";
		PlayerPrefs.SetString("lastOffer", rawText);
		string today = System.DateTime.Now.ToString("MM/dd/yyyy");
		PlayerPrefs.SetString("lastDayChecked", today);
	}

	void OnApplicationPause(bool leavingGame)
	{
		if (!leavingGame)
		{
			CheckForPromo();
		}
	}

}
