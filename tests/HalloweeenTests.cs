/*
 * Drives the Halloweeen and Knight controllers through whole rounds. Each test boots at a saved
 * level and lets the splash load the first level scene under the Title menu. It then presses
 * buttons by name and reads the results off ElvoniaTools, PlayerPrefs, the shown menus and the
 * Probes. Play resets the world before it registers anything, so every test starts with fresh
 * scenes and a load count of zero. The XP figures in the assertions follow from the 100-point
 * xpMultipliers that Play installs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The Halloweeen and Knight flows.
public class HalloweeenTests
{
	/// <summary>
	/// The level suffixes are handed both to Games.Levels and, by reflection, to the controller's
	/// levels field, so every name the controller loads is a registered scene.
	/// </summary>
	static readonly string[] levels = { "Level1", "Level2", "Level3" };
	/// <summary>
	/// Counts how often a level scene was built. Play resets it, and the restart tests read it to
	/// tell a real reload from a mere menu change.
	/// </summary>
	static int loads;

	// Boots at the given saved level, loads the game's scene and waits for the splash to load
	// the first level under the Title menu.
	static Probe Play<T>(string game, int level = 1, System.Action<T> setup = null, System.Action<GameObject> fill = null) where T : MonoBehaviour
	{
		// Clears the previous test's scenes and objects before new ones are registered.
		World.Reset();
		loads = 0;
		// The saved level is read on boot and decides lives, clock and party chance, as the
		// theories below show.
		PlayerPrefs.SetInt("level", level);
		Games.Levels(game, lvl =>
		{
			loads++;
			// Each level scene gets a halloween_mansion with a Probe, which records what the
			// controller sends into the level, and a GhostParty object that the party rule may
			// remove.
			World.Make("halloween_mansion", lvl.transform).AddComponent<Probe>();
			World.Make("GhostParty", lvl.transform);
			if (fill != null) fill(lvl);
		}, levels);
		Games.Play<T>(game, g =>
		{
			// The fields are looked up by name, so the controller needs public levels and
			// xpMultipliers fields; otherwise GetField returns null and the SetValue call throws.
			var f = typeof(T).GetField("levels");
			f.SetValue(g, levels);
			// Twenty levels at 100 XP each, so a score of 210 earned at level 8 ends at level 10
			// with 10 XP left.
			typeof(T).GetField("xpMultipliers").SetValue(g, Enumerable.Repeat(100, 20).ToArray());
			if (setup != null) setup(g);
		}, c => Probe.Under(c), go => Probe.Under(go));
		// This gives the splash time to load the first level and show Title.
		World.Run(2.5f);
		// Returns the Probe added under GameControl; no other object in that hierarchy carries
		// one.
		return Games.control.GetComponentInChildren<Probe>();
	}

	static Probe Halloweeen(int level = 1, System.Action<Halloweeen> setup = null) { return Play<Halloweeen>("Halloweeen", level, setup); }

	[Fact]
	public void HalloweeenLoadsItsFirstLevelUnderTheTitleAndPlaysIt()
	{
		Probe probe = Halloweeen();
		ElvoniaTools et = Games.tools;
		// Whatever level is saved, the splash loads the first entry of levels: the Knight test
		// boots at 13 and still sees KnightLevel1.
		Assert.Equal("HalloweeenLevel1", Application.loadedLevelName);
		Assert.Contains("Title", Games.Shown());
		Assert.Contains("ElvoniaReset", GameObject.Find("halloween_mansion").GetComponent<Probe>().got);

		// After Start and a 1.3 second menu transition only the Start menu is shown, and Tap from
		// there begins play.
		Games.Press("Start");
		World.Run(1.3f);
		Assert.Equal(new[] { "Start" }, Games.Shown());
		Games.Press("Tap");
		Assert.Equal("playing", et.state);
		Assert.Contains("Game", Games.Shown());
	}

	/// <summary>
	/// The rows mark the steps: no lives and no clock at level 1; a clock of 80 but still no lives
	/// at 5; 2 lives at 7; a clock of 90 at 8; 3 lives at 13; a clock of 100 at 14; 4 lives at 18;
	/// a clock of 110 at 19.
	/// </summary>
	[Theory]
	[InlineData(1, 0, 0)]
	[InlineData(5, 0, 80)]
	[InlineData(7, 2, 80)]
	[InlineData(8, 2, 90)]
	[InlineData(13, 3, 90)]
	[InlineData(14, 3, 100)]
	[InlineData(18, 4, 100)]
	[InlineData(19, 4, 110)]
	public void EachLoadSetsTheLivesAndTheClockByLevel(int level, int lives, int clock)
	{
		Halloweeen(level);
		ElvoniaTools et = Games.tools;
		Assert.Equal(lives, et.startLives);
		Assert.Equal(lives, et.lives);
		Assert.Equal(clock, et.clockStart);
		Assert.Equal(clock, et.clock);
	}

	[Fact]
	public void TheClockCountsDownWhilePlayingAndHitsThePlayerAtZero()
	{
		Probe probe = Halloweeen(5);
		ElvoniaTools et = Games.tools;
		// Before Tap the clock stays at 80, even after three seconds.
		World.Run(3f);
		Assert.Equal(80, et.clock);

		Games.Press("Tap");
		World.Run(3f);
		// Tap plus three seconds is 3.6 seconds of play, so at about one tick per second the clock
		// reads 76 or 77, depending on when the first tick falls.
		Assert.InRange(et.clock, 76, 77);
		et.clock = 2;
		World.Run(2.1f);
		Assert.Equal(0, et.clock);
		// Reaching zero attacks the player exactly once, and the check two seconds later shows it
		// does not repeat while the clock stays at zero.
		Assert.Single(probe.got, "PlayerAttacked");
		World.Run(2f);
		Assert.Single(probe.got, "PlayerAttacked");
	}

	/// <summary>
	/// A party needs the saved level to be at least 4 and the chanceOfParty roll to pass. Level 3
	/// at 100 and level 9 at 0 both get the normal round, where GhostParty is removed and the
	/// mansion never receives RemoveCollectObject.
	/// </summary>
	[Theory]
	[InlineData(4, 100f, true)]
	[InlineData(3, 100f, false)]
	[InlineData(9, 0f, false)]
	public void APartyRoundNeedsLevelFourAndTheRoll(int level, float chance, bool party)
	{
		Halloweeen(level, h => h.chanceOfParty = chance);
		Assert.Equal(party, GameObject.Find("GhostParty") != null);
		Assert.Equal(party, GameObject.Find("halloween_mansion").GetComponent<Probe>().got.Contains("RemoveCollectObject"));
	}

	[Fact]
	public void AWonLevelTurnsTheClockAndLivesIntoPointsAndThePointsIntoXP()
	{
		Probe probe = Halloweeen(8);
		ElvoniaTools et = Games.tools;
		Games.Press("Tap");
		// Level 8 starts with 2 lives and a score of 0; 40 seconds are left on the clock.
		et.clock = 40;

		et.LevelWon();
		Assert.Contains("LevelWon", GameObject.Find("halloween_mansion").GetComponent<Probe>().got);
		// The first three seconds after the win add nothing. After that the clock is converted: 40
		// seconds become 160 points, four per second.
		World.Run(3f);
		Assert.Equal(0, et.score);
		World.Run(4.5f);
		Assert.Equal(0, et.clock);
		Assert.Equal(160, et.score);
		// Next one of the two lives is converted for 50 points, taking the score from 160 to 210,
		// and AwardXP opens.
		World.Run(2.6f);
		Assert.Equal(1, et.lives);
		Assert.Equal(210, et.score);
		Assert.Contains("AwardXP", Games.Shown());

		// Thirty seconds let the XP award finish. The 210 points cover two 100-point levels,
		// taking level 8 to 10 with 10 XP left; 210 is saved as the best score under the first
		// scoreID, and AwardItem opens.
		World.Run(30f);
		Assert.Equal(210, PlayerPrefs.GetInt("bestScore" + et.scoreIDs[0]));
		Assert.Equal(210, et.score);
		Assert.Equal(10, et.level);
		Assert.Equal(10, et.xp, 3);
		Assert.Contains("AwardItem", Games.Shown());
		Assert.Contains("ShowItem", probe.got);
	}

	[Fact]
	public void AGameOverWithoutALevelUpShowsTheGameOverMenu()
	{
		Halloweeen();
		ElvoniaTools et = Games.tools;
		Games.Press("Tap");
		et.score = 30;
		// A score of 30 stays below level 1's 100 XP, so there is no level-up and GameOver shows
		// instead of an award.
		et.GameOver();
		World.Run(6f);

		Assert.Equal("gameOver", et.state);
		Assert.Contains("GameOver", Games.Shown());
		Assert.Equal(1, et.level);
		Assert.Equal(30, et.xp / 1, 3);
		Assert.Equal(30, et.score);
	}

	/// <summary>
	/// XP of 99.5 plus a score of 10 crosses exactly one level. Currency starts at 5, and the level
	/// reached decides the reward: from 2, five coins and HintChangeStreet; from 11 or 19, ten
	/// coins; from 5, nothing.
	/// </summary>
	[Theory]
	[InlineData(2, 5, "HintChangeStreet")]
	[InlineData(11, 10, "")]
	[InlineData(19, 10, "")]
	[InlineData(5, 0, "")]
	public void ALevelUpGivesTheCoinsAndHintOfThatLevel(int level, int coins, string hint)
	{
		Halloweeen(level);
		ElvoniaTools et = Games.tools;
		Games.Press("Tap");
		et.xp = 99.5f;
		et.clock = 0;
		et.score = 10;
		et.LevelWon();
		World.Run(30f);

		Assert.Equal(level + 1, et.level);
		Assert.Equal(5 + coins, et.currency);
		Assert.Equal(hint, et.hint);
		Assert.Contains("AwardItem", Games.Shown());
	}

	[Fact]
	public void LevelButtonsLoadTheirLevelAndRestartReloadsAfterTheFirstRun()
	{
		Halloweeen();
		ElvoniaTools et = Games.tools;
		// On the first run Restart only returns to the Start menu without rebuilding the level, so
		// loads stays at 1.
		Assert.Equal(1, loads);
		Games.Press("Restart");
		World.Run(1f);
		Assert.Equal(1, loads);
		Assert.Contains("Start", Games.Shown());

		Games.Press("Level3");
		World.Run(1f);
		Assert.Equal("HalloweeenLevel3", Application.loadedLevelName);
		// scoreID is the zero-based index of the loaded level, so Level3 gives 2.
		Assert.Equal(2, et.scoreID);

		Games.Press("Restart");
		World.Run(1f);
		// After a level button, Restart reloads the current level scene, which takes loads from 2
		// to 3.
		Assert.Equal("HalloweeenLevel3", Application.loadedLevelName);
		Assert.Equal(3, loads);

		// Past the last level Restart replays it.
		Games.control.SendMessage("LoadNextLevel");
		// From Level3, LoadNextLevel goes past the last entry, and the extra load shows that
		// Restart still rebuilds a level scene.
		Games.Press("Restart");
		World.Run(1f);
		Assert.Equal(4, loads);
	}

	[Fact]
	public void EndLevelEndsTheRoundInsideALevelAndShowsGameOverOutsideOne()
	{
		Halloweeen(8);
		ElvoniaTools et = Games.tools;
		Games.Press("Tap");
		Games.Press("EndLevel");
		// Inside a level scene EndLevel zeroes lives and clock at once, and the round then runs
		// out into gameOver within five seconds.
		Assert.Equal(0, et.lives);
		Assert.Equal(0, et.clock);
		World.Run(5f);
		Assert.Equal("gameOver", et.state);
		Assert.Contains("GameOver", Games.Shown());

		// This scene is not in the levels list, and there EndLevel switches to gameOver straight
		// away.
		Engine.AddScene("HalloweeenParty", () => { });
		Application.LoadLevel("HalloweeenParty");
		World.Run(1.5f);
		et.state = "playing";
		Games.Press("EndLevel");
		Assert.Equal("gameOver", et.state);
	}

	[Fact]
	public void CheatsOpenOnlyWithCHeldOrTheDeviceFaceDown()
	{
		Halloweeen();
		ElvoniaTools et = Games.tools;
		// Without C held or the device face down, Cheats acts as a more-games link and leaves
		// cheats off.
		Games.Press("Cheats");
		Assert.False(et.cheatsOn);
		Assert.Contains("moregames", Application.lastExternalEval);

		Input.deviceOrientation = DeviceOrientation.FaceDown;
		Games.Press("Cheats");
		Assert.True(et.cheatsOn);
		World.Run(1.3f);
		Assert.Equal(new[] { "Cheats" }, Games.Shown());

		// Orientation goes back to Unknown and cheats are turned off, so only the held C key can
		// open them here.
		Input.deviceOrientation = DeviceOrientation.Unknown;
		et.cheatsOn = false;
		Input.SetKey(KeyCode.C, true);
		Games.Press("MoreGames");
		Games.Press("Cheats");
		Assert.True(et.cheatsOn);
	}

	[Fact]
	public void EveryCheatChangesWhatItNames()
	{
		Halloweeen(3);
		ElvoniaTools et = Games.tools;
		// A best score is stored first so the level-up cheat can be seen clearing it. The -1
		// default tells a cleared 0 apart from a missing key.
		PlayerPrefs.SetInt("bestScore" + et.scoreIDs[0], 50);

		Games.Press("CheatToggle");
		Assert.True(et.cheatsOn);
		Games.Press("CheatLevelUp");
		Assert.Equal(4, et.level);
		Assert.Equal(4, PlayerPrefs.GetInt("level"));
		Assert.Equal(0, PlayerPrefs.GetInt("bestScore" + et.scoreIDs[0], -1));
		Games.Press("CheatLevelDown");
		Assert.Equal(3, et.level);
		// Currency starts at 5, and the coin cheats step it by 10.
		Games.Press("CheatCoinsAdd");
		Assert.Equal(15, et.currency);
		Games.Press("CheatCoinsLess");
		Assert.Equal(5, et.currency);
		Games.Press("CheatReset");
		Assert.Equal(1, et.level);

		Games.Press("Tap");
		// CheatWin wins at once with 10 left on the clock. The 20 seconds afterwards let the award
		// run out before CheatRestart rebuilds the level scene and returns to title.
		Games.Press("CheatWin");
		Assert.Equal("levelWon", et.state);
		Assert.Equal(10, et.clock);

		World.Run(20f);
		Games.Press("CheatRestart");
		World.Run(1f);
		Assert.Equal(2, loads);
		Assert.Equal("title", et.state);
	}

	[Fact]
	public void TheOtherButtonsOpenLinksMenusAndTheShop()
	{
		Halloweeen();
		ElvoniaTools et = Games.tools;
		Probe toolsProbe = et.GetComponentInChildren<Probe>();
		// Each store button is matched by a fragment of the external call it evaluates, and
		// AddToSite by its keyword.
		foreach (string[] link in new[] { new[] { "Apple", "games.example/ios/h" }, new[] { "Amazon", "games.example/amazon/h" }, new[] { "Google", "games.example/android/h" }, new[] { "AddToSite", "affiliates" } })
		{
			Games.Press(link[0]);
			Assert.Contains(link[1], Application.lastExternalEval);
		}
		Games.Press("Twitter");
		Assert.StartsWith("http://twitter.com/home?status=", Application.lastURL);
		Games.Press("Facebook");
		Assert.StartsWith("https://www.facebook.com/sharer/", Application.lastURL);

		// Opening Street clears a pending hint.
		et.ChangeHint("HintChangeStreet");
		Games.Press("Street");
		World.Run(1.3f);
		Assert.Equal(new[] { "Street" }, Games.Shown());
		Assert.Equal(string.Empty, et.hint);

		// The witch hat costs 3 here, so buying it later takes currency from 5 to 2.
		et.AddItem("hats_witch", 3);
		// CheckItem raises a purchase confirmation. BuyNo and opening the Hats menu each cancel
		// it, and BuyYes completes it and swaps the hat.
		Games.control.BroadcastMessage("CheckItem", "hats_witch");
		Assert.Equal("hats_witch", et.confirmBuy);
		Games.Press("BuyNo");
		Assert.Equal(string.Empty, et.confirmBuy);
		Games.control.BroadcastMessage("CheckItem", "hats_witch");
		Games.Press("Hats");
		Assert.Equal(string.Empty, et.confirmBuy);
		World.Run(1.3f);
		Assert.Equal(new[] { "Hats" }, Games.Shown());
		Games.control.BroadcastMessage("CheckItem", "hats_witch");
		Games.Press("BuyYes");
		Assert.Equal(2, et.currency);
		Assert.Contains("SwapHatWithEffect hats_witch", Games.control.GetComponentInChildren<Probe>().got);

		Games.Press("PromoGet");
		Assert.Contains("GoToPromo", toolsProbe.got);
		Games.Press("Music");
		Assert.Equal(0, et.musicVolume);

		Games.Press("Tap");
		// Resume after a pause returns to playing, and Exit sets the engine's quit flag.
		et.PauseGame(true);
		Games.Press("Resume");
		Assert.Equal("playing", et.state);
		Games.Press("Exit");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void KnightPlaysTheSameFlowWithItsOwnCheatsAndNoParty()
	{
		// Knight boots at saved level 13, yet it loads KnightLevel1, has 3 lives and no clock, and
		// leaves GhostParty in the level.
		Probe probe = Play<Knight>("Knight", 13);
		ElvoniaTools et = Games.tools;
		Assert.Equal("KnightLevel1", Application.loadedLevelName);
		Assert.Contains("Title", Games.Shown());
		Assert.Equal(3, et.lives);
		Assert.Equal(0, et.clockStart);
		Assert.NotNull(GameObject.Find("GhostParty"));

		// Face down does not open Knight's cheats, but portrait upside down after a MoreGames
		// press does.
		Input.deviceOrientation = DeviceOrientation.FaceDown;
		Games.Press("Cheats");
		Assert.False(et.cheatsOn);
		Input.deviceOrientation = DeviceOrientation.PortraitUpsideDown;
		Games.Press("MoreGames");
		Games.Press("Cheats");
		Assert.True(et.cheatsOn);

		Games.Press("Tap");
		Assert.Equal("playing", et.state);
		et.score = 20;
		// With 3 lives and a score of 20, two lives convert at 50 each for 120. That passes 100 XP
		// and takes level 13 to 14.
		et.LevelWon();
		World.Run(20f);
		Assert.Equal(1, et.lives);
		Assert.Equal(120, et.score);
		Assert.Equal(14, et.level);
		Assert.Contains("AwardItem", Games.Shown());

		// Three LoadNextLevel calls from Level1 go past the last level and show GameOver; Restart
		// then loads one level scene.
		for (int i = 0; i < 3; i++) Games.control.SendMessage("LoadNextLevel");
		World.Run(1.3f);
		Assert.Contains("GameOver", Games.Shown());
		int before = loads;
		Games.Press("Restart");
		World.Run(1f);
		Assert.Equal(before + 1, loads);
	}
}
