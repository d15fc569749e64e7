/*
 * Checks the daily promo offer, the instructions and sayings label, and the language list by
 * booting with a local WebHost that serves the requested files and counts requests. Offers are
 * pipe-separated lines, and the date of the last check is stored as MM/dd/yyyy in PlayerPrefs,
 * which decides whether a fetch happens at all. Sayings work the same way: a download replaces the
 * bundled ones only when it is long enough.
 */
using System;
using System.Text;
using UnityEngine;
using Xunit;

// The promo offer, sayings and instructions, language selection.
public class PromoTests
{
	const string offerPath = "/promo/demo-web/appoffer.txt", iconPath = "/promo/demo-web/appicon.png";
	/// <summary>
	/// Built with the same format the code stores, so the date checks compare equal.
	/// </summary>
	static string today { get { return DateTime.Now.ToString("MM/dd/yyyy"); } }

	/// <summary>
	/// Serves the given offer text plus a small PNG icon encoded through Latin-1 so its bytes
	/// survive as a string.
	/// </summary>
	static WebHost Serve(string offer)
	{
		WebHost host = new WebHost();
		host.files[offerPath] = offer;
		host.files[iconPath] = Encoding.Latin1.GetString(new Texture2D(4, 2).EncodeToPNG());
		return host;
	}

	/// <summary>
	/// Adds PromoControl during boot so setup, such as PlayerPrefs values, is in place before its
	/// start-up fetch.
	/// </summary>
	static PromoControl Boot(System.Action<PromoControl> setup = null)
	{
		World.Reset();
		Engine.AddScene("Demo", () => { });
		PromoControl promo = null;
		World.Boot("Demo", null, go =>
		{
			promo = go.AddComponent<PromoControl>();
			promo.iconMaterial = new Material();
			if (setup != null) setup(promo);
		});
		return promo;
	}

	[Fact]
	public void TheDailyOfferIsFetchedShownOnceAndOpened()
	{
		// The URL ends in CR LF and holds an apostrophe, to show both are dealt with when the link
		// is opened.
		using (WebHost host = Serve("5|http://apps.example/it's\r\n|Try Farm Frenzy!|No thanks|Get it"))
		{
			PromoControl promo = Boot();
			WebHost.RunUntil(() => promo.status == "loaded");
			Assert.Equal("loaded", promo.status);
			Assert.Equal("Try Farm Frenzy!", promo.offer);
			Assert.Equal("Get it", promo.yesString);
			Assert.Equal(4, promo.iconMaterial.mainTexture.width);

			ElvoniaTools et = Games.tools;
			et.PromoGet();
			// The trailing line break is gone and the apostrophe is escaped inside the JavaScript
			// string.
			Assert.Equal("window.open('http://apps.example/it\\'s','_blank')", Application.lastExternalEval);
			Assert.Equal("Promo", et.SpecialMenu());
			Assert.Equal("off", promo.status);
			Assert.Equal(today, PlayerPrefs.GetString("lastDayChecked"));
			// The offer is shown as the special menu once, then switched off.
			Assert.NotEqual("Promo", et.SpecialMenu());

			promo.SendMessage("OnApplicationPause", false);
			Engine.Step();
			// Resuming the app does not ask for the offer again on the same day.
			Assert.Equal(1, host.Asked(offerPath));
		}
	}

	[Theory]
	[InlineData("5|http://apps.example|Try it|No", "")]
	[InlineData("5|http://apps.example|Try it|No|Yes", "5|http://apps.example|Try it|No|Yes")]
	[InlineData(null, "")]
	public void AnOfferThatIsMalformedStaleOrMissingStaysOff(string offer, string lastOffer)
	{
		using (WebHost host = Serve(offer))
		{
			if (offer == null) host.files.Remove(offerPath);
			PromoControl promo = Boot(p => PlayerPrefs.SetString("lastOffer", lastOffer));
			WebHost.RunUntil(() => host.Asked(iconPath) > 0 && promo.status == "off");
			World.Run(0.1f);
			Assert.Equal("off", promo.status);
			Assert.Equal(today, PlayerPrefs.GetString("lastDayChecked"));
		}
	}

	[Fact]
	public void TheOfferIsAskedForOnceADayUnlessTesting()
	{
		using (WebHost host = Serve("5|http://apps.example|Try it|No|Yes"))
		{
			PromoControl promo = Boot(p => PlayerPrefs.SetString("lastDayChecked", today));
			World.Run(0.5f);
			Assert.Equal(0, host.Asked(offerPath));

			promo = Boot(p => { PlayerPrefs.SetString("lastDayChecked", today); p.testing = true; });
			// In testing mode the offer comes from the shorter /promo path, even when today was
			// already checked.
			host.files["/promo/appoffer.txt"] = "5|http://apps.example|Test offer|No|Yes";
			host.files["/promo/appicon.png"] = host.files[iconPath];
			WebHost.RunUntil(() => promo.status == "loaded");
			Assert.Equal("Test offer", promo.offer);
		}
	}

	[Fact]
	public void TwitterIsOfferedOnEveryTenthTitleUntilItIsRedeemed()
	{
		World.Reset();
		Engine.AddScene("Demo", () => { });
		ElvoniaTools et = World.Boot("Demo");
		string[] menus = new string[12];
		for (int i = 0; i < menus.Length; i++) menus[i] = et.SpecialMenu();
		Assert.Equal("Twitter", menus[1]);
		Assert.Equal("Twitter", menus[11]);
		// Over 12 calls Twitter appears at positions 1 and 11, ten apart, and none fills the other
		// ten.
		Assert.Equal(10, Array.FindAll(menus, m => m == "none").Length);
		et.TwitterRedeem();
		for (int i = 0; i < 12; i++) Assert.Equal("none", et.SpecialMenu());
	}

	static UILabel Instructions(string gameName, System.Action<Instructions> setup)
	{
		World.Reset();
		Engine.AddScene(gameName, () => { });
		World.Boot(gameName);
		World.Run(0.05f);
		UILabel label = null;
		Engine.Build(() =>
		{
			GameObject go = World.Make("Instructions");
			label = go.AddComponent<UILabel>();
			setup(go.AddComponent<Instructions>());
		});
		return label;
	}

	[Fact]
	public void InstructionsShowTheLevelsInstructionOrASayingOncePerGame()
	{
		string[] sayings = System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "PandaSayings.txt"));
		PlayerPrefs.SetString("lastDayChecked", today);
		// With no games played yet the level's instruction is shown.
		UILabel label = Instructions("Panda", i => i.instructions = new[] { "Hold to fly" });
		ElvoniaTools et = Games.tools;
		Assert.Equal("Hold to fly", label.text);
		Assert.Equal("Hold to fly", et.instruction);

		et.gamesPlayed = 1;
		label.gameObject.SetActive(false);
		label.gameObject.SetActive(true);
		// After a game a saying replaces it, and reactivating within the same game keeps whatever
		// text is there.
		Assert.Contains(label.text, sayings);
		label.text = "kept";
		label.gameObject.SetActive(false);
		label.gameObject.SetActive(true);
		Assert.Equal("kept", label.text);

		et.gamesPlayed = 3;
		label.gameObject.SetActive(false);
		label.gameObject.SetActive(true);
		Assert.Equal("Hold to fly", label.text);
		et.level = 2;
		et.gamesPlayed = 4;
		label.gameObject.SetActive(false);
		label.gameObject.SetActive(true);
		Assert.Contains(label.text, sayings);
	}

	[Theory]
	[InlineData("one\ntwo\nthree\nfour\nfive\nsix", true)]
	[InlineData("one\ntwo\nthree\nfour\nfive", false)]
	public void DownloadedSayingsOfMoreThanFiveLinesReplaceTheBundledOnes(string download, bool kept)
	{
		using (WebHost host = new WebHost())
		{
			host.files["/sayings.txt"] = download;
			UILabel label = Instructions("Knight", i => i.sayingsURL = host.url + "sayings.txt");
			host.Settle();
			Assert.Equal(kept, PlayerPrefs.GetString("newSayings") == download);
			Assert.Equal(today, PlayerPrefs.GetString("lastDayChecked"));

			Games.tools.gamesPlayed = 1;
			label.gameObject.SetActive(false);
			label.gameObject.SetActive(true);
			// Six lines are saved and used; five are too few and leave the bundled sayings in
			// place.
			Assert.Equal(kept, Array.IndexOf(download.Split('\n'), label.text) >= 0);
		}
	}

	[Fact]
	public void SayingsSavedFromADownloadAreShownOnTheNextStart()
	{
		string saved = "one\ntwo\nthree\nfour\nfive\nsix";
		UILabel label = Instructions("Knight", i =>
		{
			PlayerPrefs.SetString("lastDayChecked", today);
			PlayerPrefs.SetString("newSayings", saved);
		});
		Assert.Contains(label.text, saved.Split('\n'));
		Assert.Equal(saved, PlayerPrefs.GetString("newSayings"));
	}

	[Fact]
	public void LanguageSelectionListsTheLanguagesAndSetsTheChosenOne()
	{
		World.Reset();
		UIPopupList list = null;
		Engine.Build(() =>
		{
			Localization loc = World.Make("Localization").AddComponent<Localization>();
			loc.languages = new[] { new TextAsset("English", ""), null, new TextAsset("Deutsch", "") };
			loc.currentLanguage = "English";
			GameObject go = World.Make("Language");
			go.AddComponent<LanguageSelection>();
			list = go.GetComponent<UIPopupList>();
			list.items.Add("Editor entry");
		});
		Engine.Step();
		// The null language entry is skipped and the editor entry is replaced.
		Assert.Equal(new[] { "English", "Deutsch" }, list.items.ToArray());
		Assert.Equal("English", list.value);
		list.value = "Deutsch";
		// Choosing from the list sets the current language.
		Assert.Equal("Deutsch", Localization.instance.currentLanguage);
	}
}
