/*
 * Checks start-up through World.Boot: progress restored from PlayerPrefs, the defaults when
 * nothing is saved, the platform flags chosen from SystemInfo.deviceModel, the game chooser's
 * scene load and the screen-safe camera margin. Each test begins with World.Reset and registers
 * the scenes it expects to load with Engine.AddScene before anything boots.
 */
using UnityEngine;
using Xunit;

// Boot and saved progress.
public class BootTests
{
	/// <summary>
	/// Counts StartPromo messages; the boot test adds it through the boot callback and expects
	/// exactly one during start-up.
	/// </summary>
	class PromoProbe : MonoBehaviour
	{
		public int started;

		void StartPromo() { started++; }
	}

	[Fact]
	public void BootRestoresSavedProgressAndLoadsTheFirstLevel()
	{
		World.Reset();
		PlayerPrefs.SetInt("level", 4);
		PlayerPrefs.SetInt("xp", 37);
		PlayerPrefs.SetInt("currency", 12);
		PlayerPrefs.SetFloat("musicVolume", 0);
		PlayerPrefs.SetString("hint", "HintChangeStreet");
		// Stats are saved under the booted game's name plus _stats as name|value| pairs. The
		// asserts read games_played as 3 and find the lowercase chicken entry through
		// GetStat("Chicken"), so the lookup must not depend on case.
		PlayerPrefs.SetString("Demo_stats", "games_played|3|chicken|7|");
		bool loaded = false;
		Engine.AddScene("DemoLevel1", () => loaded = true);

		// The first callback sets firstLevel, and the scene that then loads is the game name
		// followed by it, DemoLevel1, not Level1.
		ElvoniaTools et = World.Boot("Demo", e => e.firstLevel = "Level1", go => go.AddComponent<PromoProbe>());
		World.Run(0.1f);

		Assert.True(loaded);
		Assert.Equal("DemoLevel1", Application.loadedLevelName);
		Assert.True(et);
		Assert.Equal(4, et.level);
		Assert.Equal(37, et.xp);
		Assert.Equal(8, et.xpMult);
		Assert.Equal(12, et.currency);
		Assert.Equal(0, et.musicVolume);
		// A saved music volume of zero is applied to every AudioSource under the tools object, not
		// only kept in musicVolume.
		Assert.All(et.GetComponentsInChildren<AudioSource>(), a => Assert.Equal(0, a.volume));
		Assert.Equal("HintChangeStreet", et.hint);
		Assert.Equal(3, et.GetStat("games_played"));
		Assert.Equal(7, et.GetStat("Chicken"));
		Assert.Equal(1, et.GetComponent<PromoProbe>().started);
		Assert.Equal(60, Application.targetFrameRate);
	}

	[Fact]
	public void BootWithoutSavedProgressStartsAtLevelOne()
	{
		World.Reset();
		Engine.AddScene("Demo", () => { });
		ElvoniaTools et = World.Boot("Demo");
		World.Run(0.1f);

		Assert.Equal("Demo", Application.loadedLevelName);
		Assert.Equal(1, et.level);
		Assert.Equal(5, et.currency);
		Assert.Equal(1, et.musicVolume);
		Assert.Equal(2.5f, et.xpMult);
		Assert.Equal(0, et.GetStat("games_played"));
	}

	/// <summary>
	/// The last row expects devicemodel to be the model string lowercased, with the google
	/// platform.
	/// </summary>
	[Theory]
	[InlineData("LG Google TV G2", "lgtv", "google", false, true)]
	[InlineData("HKC P774A", "clicknkids", "clicknkids", false, false)]
	[InlineData("Amazon AFTB", "firetv", "amazon", false, true)]
	[InlineData("Amazon KFTT", "amazon", "amazon", true, true)]
	[InlineData("WIDGET 3000", "amazon", "amazon", true, true)]
	[InlineData("Asus Nexus 7", "nexus7", "google", true, true)]
	[InlineData("PlayJam GameStick", "gamestick", "gamestick", false, true)]
	[InlineData("OUYA Console", "ouya", "ouya", false, true)]
	[InlineData("iOS iPad4,1", "ios", "ios", true, true)]
	[InlineData("Samsung SM-G900F", "samsung sm-g900f", "google", true, true)]
	public void CheckSpecialBuildSetsPlatformAdsAndLinksFromTheDeviceModel(string model, string device, string platform, bool ads, bool links)
	{
		World.Reset();
		SystemInfo.deviceModel = model;
		Engine.AddScene("Demo", () => { });
		ElvoniaTools et = World.Boot("Demo");

		Assert.Equal(device, et.devicemodel);
		Assert.Equal(platform, et.platform);
		Assert.Equal(ads, et.adsOn);
		Assert.Equal(links, et.showLinks);
	}

	[Fact]
	public void GameChooserLoadsItsGameAndStays()
	{
		World.Reset();
		bool loaded = false;
		Engine.AddScene("Panda", () => loaded = true);
		// The chooser is built by the Chooser scene, loads the scene named in gameName, and is
		// still found after that load.
		Engine.AddScene("Chooser", () => World.Make("Chooser").AddComponent<GameChooser>().gameName = "Panda");
		Engine.LoadScene("Chooser");
		World.Run(0.1f);

		Assert.True(loaded);
		Assert.Equal("Panda", Application.loadedLevelName);
		Assert.True(Object.FindObjectOfType(typeof(GameChooser)));
	}

	[Theory]
	[InlineData("Amazon AFTB", 0.05f, 0.9f)]
	[InlineData("Amazon KFTT", 0f, 1f)]
	public void UIScreenSafeGivesFireTvAFivePercentMargin(string model, float inset, float size)
	{
		World.Reset();
		SystemInfo.deviceModel = model;
		Camera cam = null;
		Engine.Build(() =>
		{
			GameObject go = World.Make("UICamera");
			cam = go.AddComponent<Camera>();
			go.AddComponent<UIScreenSafe>();
		});

		Assert.Equal(inset, cam.rect.x);
		Assert.Equal(inset, cam.rect.y);
		Assert.Equal(size, cam.rect.width);
		Assert.Equal(size, cam.rect.height);
	}
}
