/*
 * Plays TurkeyBounce through its menus over a stub level scene whose Scenery Probe records
 * messages, checking camera moves, restarts, menus, upgrades, external links, sharing, level-up
 * rewards and game-over reporting. Play saves the start level, registers TurkeyBounceLevel1,
 * supplies sixteen XP multipliers and runs four seconds so the title is up; the returned Probe
 * sits under GameControl and records the camera messages.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The TurkeyBounce flow.
public class TurkeyBounceTests
{
	static Probe Play(int level = 1)
	{
		World.Reset();
		PlayerPrefs.SetInt("level", level);
		Engine.AddScene("TurkeyBounceLevel1", () =>
		{
			World.Make("Level");
			World.Make("Scenery").AddComponent<Probe>();
		});
		Games.Play<TurkeyBounce>("TurkeyBounce", t =>
		{
			t.levels = new[] { "Level1" };
			// The sixteen entries give maxLevels 16.
			t.xpMultipliers = Enumerable.Repeat(100, 16).ToArray();
		}, c => Probe.Under(c));
		World.Run(4f);
		return Games.control.GetComponentInChildren<Probe>();
	}

	static Probe scenery { get { return GameObject.Find("Scenery").GetComponent<Probe>(); } }

	[Fact]
	public void TurkeyBounceLoadsItsLevelUnderTheTitleAndStartsARound()
	{
		Probe probe = Play();
		ElvoniaTools et = Games.tools;
		Assert.Equal(16, et.maxLevels);
		Assert.Equal("TurkeyBounceLevel1", Application.loadedLevelName);
		Assert.Contains("Title", Games.Shown());
		// The title frames the camera at -2,1; Start then Tap begins play, shows the Game menu and
		// advances the scenery animation.
		Assert.Contains("CameraFocus -2,1", probe.got);

		Games.Press("Start");
		Games.Press("Tap");
		Assert.Equal("playing", et.state);
		Assert.Contains("Game", Games.Shown());
		Assert.Contains("CameraQuickMove", probe.got);
		Assert.Contains("NextAnimation", scenery.got);
	}

	[Fact]
	public void ARestartShowsTheHouseThenTheTruck()
	{
		Probe probe = Play();
		probe.got.Clear();
		Games.Click("Restart");
		// Restart focuses on -8,1 at size 3.5 before its own click is recorded; after about two
		// seconds the scenery animates, and after two more the camera widens to size 6 at 0,2 and
		// Start shows.
		Assert.Equal(new[] { "CameraFocus -8,1", "CameraSize 3.5", "Clicked Restart" }, probe.got.ToArray());
		World.Run(2.1f);
		Assert.Contains("NextAnimation", scenery.got);
		World.Run(2f);
		Assert.Equal("CameraSize 6", probe.got.Last());
		Assert.Contains("CameraFocus 0,2", probe.got);
		Assert.Contains("Start", Games.Shown());

		// Past the last level Restart loads it again.
		GameObject loaded = GameObject.Find("Scenery");
		// With a single level, moving past it and restarting reloads the level scene, so the old
		// Scenery is destroyed.
		Games.control.SendMessage("LoadNextLevel");
		Games.Press("Restart");
		World.Run(1f);
		Assert.False(loaded);
	}

	[Fact]
	public void TheTruckIsLeftAloneOncePlayHasStartedAndPortraitFramesTheHouseLower()
	{
		Probe probe = Play();
		// A portrait screen frames the house at -10.4,0.5, and once StartGame runs the delayed
		// move to 0,2 never comes.
		Screen.width = 720;
		Screen.height = 1280;
		Games.Press("Restart");
		Assert.Contains("CameraFocus -10.4,0.5", probe.got);
		Games.tools.StartGame();
		World.Run(4f);
		Assert.DoesNotContain("CameraFocus 0,2", probe.got);
	}

	[Fact]
	public void ButtonsAreIgnoredWhileTheMenuIsLocked()
	{
		Play();
		// A locked menu ignores Start, so the Start menu never shows.
		Games.tools.menuLocked = true;
		Games.Press("Start");
		World.Run(1.3f);
		Assert.DoesNotContain("Start", Games.Shown());
	}

	[Fact]
	public void TitleAsksForTheSpecialMenu()
	{
		Play();
		ElvoniaTools et = Games.tools;
		// The first return to Title shows the title, the second shows Twitter, and with a
		// PromoControl whose status is loaded it shows Promo instead, which closes back to Title.
		Games.Press("Start");
		Games.Press("Title");
		World.Run(1.3f);
		Assert.Equal(new[] { "Title" }, Games.Shown());

		Games.Press("Start");
		Games.Press("Title");
		World.Run(1.3f);
		Assert.Equal(new[] { "Twitter" }, Games.Shown());

		PromoControl promo = et.gameObject.AddComponent<PromoControl>();
		promo.status = "loaded";
		Games.Press("Title");
		World.Run(1.3f);
		Assert.Equal(new[] { "Promo" }, Games.Shown());
		Games.Press("PromoClose");
		World.Run(1.3f);
		Assert.Equal(new[] { "Title" }, Games.Shown());
	}

	[Theory]
	[InlineData("upgrade_truck", "CameraFocus -4.3,1", "CameraSize 6", "CameraSize 10")]
	[InlineData("upgrade_house", "CameraFocus -12.7,1", "CameraSize 6", "CameraSize 7")]
	[InlineData("upgrade_watertank", "CameraFocus -18.5,1", "CameraSize 6", "CameraSize 6")]
	[InlineData("upgrade_windmill", "CameraFocus -22.6,3", "CameraSize 6", "CameraSize 6")]
	public void EachUpgradeFocusesTheCameraOnItsBuilding(string item, string focus, string landscape, string portrait)
	{
		Probe probe = Play();
		Games.Press("Upgrades");
		World.Run(1.3f);
		Assert.Equal(new[] { "Upgrades" }, Games.Shown());

		probe.got.Clear();
		// Each building has its own focus; landscape always uses size 6, while portrait uses the
		// size in the last column.
		Games.control.BroadcastMessage("CheckItem", item);
		Assert.Equal(new[] { focus, landscape }, probe.got.Take(2).ToArray());
		Screen.width = 720;
		Screen.height = 1280;
		probe.got.Clear();
		Games.control.BroadcastMessage("CheckItem", item);
		Assert.Equal(new[] { focus, portrait }, probe.got.Take(2).ToArray());
	}

	[Fact]
	public void BuyingAnUpgradeShowsItOnceAndOwnedOnesCostNothing()
	{
		Play();
		ElvoniaTools et = Games.tools;
		// Confirming charges 3 of the 5, then AwardUpgrades shows and the scenery gets one
		// UpdateUpgrade; an owned upgrade is neither charged nor updated again, and one at 30
		// cannot be confirmed.
		et.AddItem("upgrade_truck0", 3);
		Games.control.BroadcastMessage("CheckItem", "upgrade_truck0");
		Assert.Equal("upgrade_truck0", et.confirmBuy);
		Games.Press("BuyYes");
		Assert.Equal(2, et.currency);
		Assert.Equal(0, et.GetItemPrice("upgrade_truck0"));
		World.Run(0.5f);
		Assert.Contains("AwardUpgrades", Games.Shown());
		Assert.Single(scenery.got, "UpdateUpgrade");

		Games.control.BroadcastMessage("CheckItem", "upgrade_truck0");
		World.Run(2f);
		Assert.Equal(2, et.currency);
		Assert.Single(scenery.got, "UpdateUpgrade");

		et.AddItem("upgrade_house0", 30);
		Games.control.BroadcastMessage("CheckItem", "upgrade_house0");
		Assert.Equal(string.Empty, et.confirmBuy);
	}

	[Fact]
	public void TheTwitterRateReturnAndShareButtons()
	{
		Play();
		ElvoniaTools et = Games.tools;
		// Redeeming sets twitter to -1 in prefs and, half a second later, adds 10 to the 5
		// currency, then shows AwardCurrency.
		Games.Press("TwitterRedeem");
		Assert.Contains("twitter.com", Application.lastExternalEval);
		Assert.Equal(-1, PlayerPrefs.GetInt("twitter"));
		World.Run(0.5f);
		Assert.Equal(15, et.currency);
		World.Run(1.3f);
		Assert.Equal(new[] { "AwardCurrency" }, Games.Shown());

		// Rating sets rating_1.0 to -1 and opens the android store path for the game.
		Games.Press("Rate");
		Assert.Equal(-1, PlayerPrefs.GetInt("rating_1.0"));
		Assert.Contains("moregames.example/android/TurkeyBounce", Application.lastExternalEval);
		World.Run(1.3f);
		Assert.Equal(new[] { "Title" }, Games.Shown());

		Games.Press("Upgrades");
		Games.Press("Return");
		World.Run(1.3f);
		Assert.Equal(new[] { "Title" }, Games.Shown());

		et.productName = "Farm";
		et.score = 7;
		// Share sets screenshot for the capture, clears it by 1.9 seconds and posts the score text
		// with productName as the subject; ShareLogo instead shows the Screenshot panel before
		// returning to Title.
		Games.Click("Share");
		Assert.True(et.screenshot);
		World.Run(1.9f);
		Assert.False(et.screenshot);
		Assert.Equal("Farm", ActivityView.lastSubject);
		Assert.StartsWith("I just scored 7 ", ActivityView.lastText);
		Assert.Equal(new[] { "Title" }, Games.Shown());
		ActivityView.lastText = null;
		Games.Press("ShareLogo");
		World.Run(1f);
		Assert.Equal(new[] { "Screenshot" }, Games.Shown());
		Assert.NotNull(ActivityView.lastText);
		World.Run(2.5f);
		Assert.Contains("Title", Games.Shown());
	}

	[Theory]
	[InlineData(3, 5)]
	[InlineData(7, 10)]
	[InlineData(11, 15)]
	[InlineData(13, 20)]
	[InlineData(15, 25)]
	[InlineData(5, 0)]
	public void ALevelUpGivesTheCoinsOfThatLevel(int level, int coins)
	{
		Play(level);
		ElvoniaTools et = Games.tools;
		Games.Press("Tap");
		// 99.5 XP plus a score of 10 counts into xpCounter and then levels up; from level 3 this
		// gives 5 coins, so currency reaches 10, while from level 5 it gives none.
		et.xp = 99.5f;
		et.score = 10;
		et.LevelWon();
		World.Run(3.5f);
		Assert.Equal(10, et.xpCounter);
		World.Run(6f);

		Assert.Equal(0, et.xpCounter);
		Assert.Equal(level + 1, et.level);
		Assert.Equal(5 + coins, et.currency);
		Assert.Contains("AwardItem", Games.Shown());
	}

	[Fact]
	public void AGameOverPostsTheScoresStatsAndAchievements()
	{
		Play();
		ElvoniaTools et = Games.tools;
		Games.Press("Tap");
		et.AddStat("turkey", 4);
		et.AddStat("chicken", 101);
		et.score = 12;
		et.GameOver();
		World.Run(8f);

		Assert.Equal("gameOver", et.state);
		Assert.Contains("GameOver", Games.Shown());
		string[] posted = Kongregate.submitted.Select(s => s.Key + "=" + s.Value).ToArray();
		// Stats are posted in this order, starting with the level's score; only chicken at 101
		// earns an achievement, and it is reported as 100.
		Assert.Equal(new[] { "level1=12", "level=1", "score=12", "level=1", "turkey=4", "chicken=101", "mega_turkey=0", "currency=0" }, posted);
		Assert.Equal(new[] { "ACHIEVEMENT_ID_CHICKEN=100" }, Social.achievements.Select(a => a.Key + "=" + a.Value).ToArray());
	}
}
