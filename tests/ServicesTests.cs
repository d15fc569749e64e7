/*
 * Boots ElvoniaTools into a small demo scene whose GameControl carries a Probe that records
 * broadcast messages, then drives XP and levels, pausing, audio, level data, links, leaderboards,
 * ads and screenshot sharing through the tools' public methods. The AudioSources under the tools
 * are told apart by index: 0 plays music, 1 plays one-shot effects, 2 plays the XP tick and 3
 * plays the looping background.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// XP and levels, pause, sound, links and ads, screenshot share.
public class ServicesTests
{
	static readonly AudioClip xpSound = new AudioClip("xp"), levelUp = new AudioClip("levelup");

	// ElvoniaTools with GameControl beside it, where a probe hears the broadcasts.
	static ElvoniaTools Boot(System.Action<ElvoniaTools> setup = null, System.Action<GameObject> scene = null)
	{
		World.Reset();
		Engine.AddScene("Demo", () =>
		{
			GameObject control = World.Make("GameControl");
			Probe.Under(control);
			if (scene != null) scene(control);
		});
		ElvoniaTools et = World.Boot("Demo", e =>
		{
			e.xpSoundClip = xpSound;
			e.levelUpSoundClip = levelUp;
			if (setup != null) setup(e);
		});
		World.Run(0.05f);
		return et;
	}

	static Probe probe { get { return Games.control.GetComponentInChildren<Probe>(); } }
	/// <summary>
	/// Tests index this array directly, so a source added under the tools ahead of these would
	/// shift every index used below.
	/// </summary>
	static AudioSource[] sources { get { return Games.tools.GetComponentsInChildren<AudioSource>(); } }

	[Fact]
	public void XPIsDividedByTheMultiplierAndLevelsUpAtAHundred()
	{
		ElvoniaTools et = Boot();
		et.level = 3;
		// XPMultipler is sent by that exact name; at level 3 it yields 6, and at level 4, after
		// the level up, it yields 8.
		et.SendMessage("XPMultipler");
		Assert.Equal(6, et.xpMult);

		// 300 raw XP divided by the multiplier 6 gives 50, which is also saved to prefs and leaves
		// the XP tick source playing at pitch 1.5.
		et.AddXP(300);
		Assert.Equal(50, et.xp);
		Assert.Equal(50, PlayerPrefs.GetInt("xp"));
		Assert.True(sources[2].isPlaying);
		Assert.Equal(1.5f, sources[2].pitch);

		// A second 300 brings xp to 100, the level-up point: level goes to 4, xp resets to 0,
		// SetXPLevels is broadcast and the level-up clip plays as a one-shot.
		et.AddXP(300);
		Assert.Equal(4, et.level);
		Assert.Equal(0, et.xp);
		Assert.Equal(8, et.xpMult);
		Assert.True(et.levelledUp);
		Assert.Equal(4, PlayerPrefs.GetInt("level"));
		Assert.Contains("SetXPLevels", probe.got);
		Assert.Equal(levelUp, sources[1].oneShots.Last());

		// XPDone stops the tick source; a negative award at zero XP leaves xp at 0 rather than
		// going below it.
		et.XPDone();
		Assert.False(sources[2].isPlaying);
		et.AddXP(-100);
		Assert.Equal(0, et.xp);
	}

	[Fact]
	public void TheLevelStopsAtMaxLevels()
	{
		ElvoniaTools et = Boot(e => e.maxLevels = 5);
		et.level = 5;
		// Adds exactly one level's worth after division; at the cap of 5 this keeps the level but
		// still resets xp to 0.
		et.AddXP(100 * et.xpMult);
		Assert.Equal(5, et.level);
		Assert.Equal(0, et.xp);
	}

	[Fact]
	public void LevelUpAwardShowsThePrefabOfTheLevelOneAtATime()
	{
		LevelUpAward award = null;
		ElvoniaTools et = Boot(null, c =>
		{
			award = World.Make("Award", c.transform).AddComponent<LevelUpAward>();
			award.awardPrefabs = new[] { Engine.Prefab("Hat").transform, Engine.Prefab("Cape").transform };
		});
		// At the starting level no prefab is shown; level 2 shows the first prefab, and level 9,
		// past the end of the two-entry array, shows the last one.
		Games.control.BroadcastMessage("ShowItem");
		Assert.Equal(0, award.transform.childCount);

		et.level = 2;
		Games.control.BroadcastMessage("ShowItem");
		Assert.Equal("Hat(Clone)", award.transform.GetChild(0).name);
		et.level = 9;
		Games.control.BroadcastMessage("ShowItem");
		// Only after this run does the earlier Hat copy disappear, leaving the Cape alone at the
		// local origin.
		World.Run(0.05f);
		Assert.Equal(new[] { "Cape(Clone)" }, award.transform.Cast<Transform>().Select(t => t.name).ToArray());
		Assert.Equal(Vector3.zero, award.transform.GetChild(0).localPosition);
	}

	[Fact]
	public void ClearAndSavePrefsKeepsTheLevelAndXPAndClearsTheBestScores()
	{
		ElvoniaTools et = Boot();
		PlayerPrefs.SetInt("bestScore" + et.scoreIDs[2], 90);
		PlayerPrefs.SetInt("currency", 40);
		et.level = 6;
		et.xp = 12.4f;
		// The float xp 12.4 is stored as the int 12; the best score for a score ID is set back to
		// 0 rather than deleted, while other keys such as currency are removed.
		et.ClearAndSavePrefs();
		Assert.Equal(6, PlayerPrefs.GetInt("level"));
		Assert.Equal(12, PlayerPrefs.GetInt("xp"));
		Assert.Equal(0, PlayerPrefs.GetInt("bestScore" + et.scoreIDs[2], -1));
		Assert.False(PlayerPrefs.HasKey("currency"));

		// ClearPrefs, unlike ClearAndSavePrefs, removes the level as well.
		et.ClearPrefs();
		Assert.False(PlayerPrefs.HasKey("level"));
	}

	[Fact]
	public void TheSelectKeyPausesPlayOnceASecondAndResumeReturns()
	{
		ElvoniaTools et = Boot();
		World.Run(1f);
		// Escape held at the title leaves the state at title; the key stays held through
		// StartGame, so the next step pauses the game that just started.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Assert.Equal("title", et.state);

		et.StartGame();
		Engine.Step();
		Input.SetKey(KeyCode.Escape, false);
		Assert.Equal("paused", et.state);
		Assert.Equal(0, Time.timeScale);
		// Pausing sets timeScale to 0 and PauseMenu is the only menu message broadcast.
		Assert.Equal(new[] { "PauseMenu" }, probe.got.Where(g => g.EndsWith("Menu")).ToArray());

		// A pause followed by a resume broadcasts ReturnMenu and restores timeScale 1.
		et.PauseGame(true);
		et.PauseGame(false);
		Assert.Equal("playing", et.state);
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("ReturnMenu", probe.got);

		// Holding the joystick select button does not pause within half a second but does by 1.1
		// seconds, so the held button pauses at most once a second.
		Input.SetKey(KeyCode.JoystickButton1, true);
		World.Run(0.5f);
		Assert.Equal("playing", et.state);
		World.Run(0.6f);
		Assert.Equal("paused", et.state);
		// Resuming twice in a row still leaves the state at playing.
		et.PauseGame(false);
		et.PauseGame(false);
		Assert.Equal("playing", et.state);
	}

	[Fact]
	public void PausingOutsidePlayShowsTheQuitMenu()
	{
		ElvoniaTools et = Boot();
		// Outside play a pause request broadcasts QuitMenu instead of PauseMenu, and resuming
		// returns to the title state, not to playing.
		et.PauseGame(true);
		Assert.Contains("QuitMenu", probe.got);
		Assert.DoesNotContain("PauseMenu", probe.got);
		et.PauseGame(false);
		Assert.Equal("title", et.state);
	}

	[Fact]
	public void MusicToggleTurnsEverySourceOffAndOnAndIsKept()
	{
		ElvoniaTools et = Boot();
		// The toggle zeroes every source's volume, saves musicVolume as 0 and broadcasts
		// RefreshDisplay; a second toggle restores volume 1.
		et.MusicToggle();
		Assert.All(sources, s => Assert.Equal(0, s.volume));
		Assert.Equal(0, PlayerPrefs.GetFloat("musicVolume", 1));
		Assert.Contains("RefreshDisplay", probe.got);
		et.MusicToggle();
		Assert.All(sources, s => Assert.Equal(1, s.volume));
	}

	[Fact]
	public void MusicBackgroundAndEffectsPlayOnTheirOwnSources()
	{
		ElvoniaTools et = Boot();
		AudioClip song = new AudioClip("song"), rain = new AudioClip("rain"), pop = new AudioClip("pop");
		et.PlayMusic(song);
		Assert.True(sources[0].isPlaying && sources[0].loop);
		Assert.Same(song, sources[0].clip);
		// Stopping the source by hand shows that PlayMusicIfNew compares clips, not whether music
		// is playing: the same clip is not restarted, while a different one replaces it.
		sources[0].Stop();
		et.PlayMusicIfNew(song);
		Assert.False(sources[0].isPlaying);
		et.PlayMusicIfNew(rain);
		Assert.Same(rain, sources[0].clip);
		// A null clip stops the music source.
		et.PlayMusic(null);
		Assert.False(sources[0].isPlaying);

		// The background loops on source 3 and effects go to source 1 as one-shots, leaving the
		// music source alone.
		et.PlayBGSound(rain);
		Assert.True(sources[3].isPlaying && sources[3].loop);
		et.PlaySound(pop);
		Assert.Equal(pop, sources[1].oneShots.Last());
	}

	[Fact]
	public void SoundAdjustVolumePlaysAtTheMusicVolumeWhenEnabledAgain()
	{
		GameObject speaker = null;
		ElvoniaTools et = Boot(null, c =>
		{
			speaker = World.Make("Speaker", c.transform);
			speaker.AddComponent<AudioSource>().clip = new AudioClip("wind");
			speaker.AddComponent<SoundAdjustVolume>();
		});
		// After a step the speaker is still silent; it starts only when re-enabled, and it takes
		// the music volume, here 0 after the toggle.
		Engine.Step();
		AudioSource audio = speaker.GetComponent<AudioSource>();
		Assert.False(audio.isPlaying);
		et.MusicToggle();
		speaker.SetActive(false);
		speaker.SetActive(true);
		Assert.True(audio.isPlaying);
		Assert.Equal(0, audio.volume);
	}

	[Fact]
	public void LevelDataSetsTheClockAndBackgroundAndStartsItsMusicHalfASecondIn()
	{
		AudioClip song = new AudioClip("song"), rain = new AudioClip("rain");
		ElvoniaTools et = Boot();
		Engine.AddScene("DemoLevel2", () =>
		{
			GameObject cam = World.Make("Camera", null, "MainCamera");
			cam.AddComponent<Camera>();
			LevelData data = World.Make("Level").AddComponent<LevelData>();
			data.clock = 45;
			data.backgroundColor = Color.red;
			data.music = song;
			data.background = rain;
		});
		// Loading the level copies its clock and background colour at once, but the music and
		// background clips are only set after half a second of run time.
		Application.LoadLevel("DemoLevel2");
		Engine.Step();
		Assert.Equal(45, et.clockStart);
		Assert.Equal(Color.red, Camera.main.backgroundColor);
		Assert.False(sources[0].isPlaying);
		World.Run(0.5f);
		Assert.Same(song, sources[0].clip);
		Assert.Same(rain, sources[3].clip);
	}

	[Fact]
	public void LevelDataWithoutElvoniaToolsGoesThroughTheSplash()
	{
		World.Reset();
		bool splash = false;
		Engine.AddScene("DemoSplash", () => splash = true);
		// With no ElvoniaTools in the world, a LevelData whose gameName is Demo leads to the
		// DemoSplash scene being loaded.
		Engine.AddScene("DemoLevel1", () => World.Make("Level").AddComponent<LevelData>().gameName = "Demo");
		Engine.LoadScene("DemoLevel1");
		Engine.Step();
		Assert.True(splash);
	}

	[Fact]
	public void AnimChangerPlaysItsSoundsInOrderOnEachNextAnimation()
	{
		AnimChanger changer = null;
		AudioClip moo = new AudioClip("moo"), baa = new AudioClip("baa");
		ElvoniaTools et = Boot(null, c =>
		{
			GameObject scenery = World.Make("Scenery", c.transform);
			World.Make("Barn", scenery.transform).AddComponent<Animator>();
			changer = scenery.AddComponent<AnimChanger>();
			changer.sounds = new[] { moo, baa };
		});
		// Three NextAnimation calls with two sounds play only two one-shots, so the third does not
		// wrap around; the child Animator gets its next flag set.
		for (int i = 0; i < 3; i++) changer.SendMessage("NextAnimation");
		Assert.Equal(new[] { moo, baa }, sources[1].oneShots.ToArray());
		Assert.True(changer.GetComponentInChildren<Animator>().GetBool("next"));
		// ElvoniaReset sets the sound index back to the first clip.
		changer.SendMessage("ElvoniaReset");
		changer.SendMessage("NextAnimation");
		Assert.Equal(moo, sources[1].oneShots.Last());
	}

	[Fact]
	public void LinksOpenOnlyWhileShowLinksIsOn()
	{
		ElvoniaTools et = Boot();
		// The apostrophe in the URL is escaped with a backslash inside the window.open call, so it
		// does not end the JavaScript string early.
		et.VistURL("http://games.example/it's");
		Assert.Equal("window.open('http://games.example/it\\'s','_blank')", Application.lastExternalEval);
		et.MoreGames();
		Assert.Contains("moregames.example", Application.lastExternalEval);
		et.Rated();
		// Rated builds its store path from the platform and the game name: android by default, ios
		// once the platform is apple.
		Assert.Contains("/android/Demo", Application.lastExternalEval);
		et.platform = "apple";
		et.Rated();
		Assert.Contains("/ios/Demo", Application.lastExternalEval);
		et.TwitterRedeem();
		Assert.Contains("twitter.com/examplegames", Application.lastExternalEval);

		Application.lastExternalEval = null;
		// With showLinks off, VistURL, MoreGames and Rated evaluate nothing.
		et.showLinks = false;
		et.VistURL("http://games.example/");
		et.MoreGames();
		et.Rated();
		Assert.Null(Application.lastExternalEval);
	}

	[Theory]
	[InlineData("apple", 0, "gameCenter", 1)]
	[InlineData("amazon", 1, "gameCircle", 1)]
	[InlineData("amazon", 0, "", 0)]
	[InlineData("google", 0, "", 0)]
	public void AfterSignInTheLeaderboardShowsOnAPlatformThatHasOne(string platform, int amazonIDs, string social, int shown)
	{
		// Platform apple maps to gameCenter, and amazon maps to gameCircle only when
		// amazonScoreIDs has an entry; any other case leaves social empty and SocialShow shows no
		// leaderboard.
		ElvoniaTools et = Boot(e =>
		{
			e.platform = platform;
			e.amazonScoreIDs = new string[amazonIDs];
		});
		Assert.Equal(social, et.social);
		int before = Social.leaderboardShown;
		et.SocialShow();
		Assert.Equal(before + shown, Social.leaderboardShown);
	}

	/// <summary>
	/// Reads the private adCount field by reflection so the ads test can check how many ads were
	/// shown.
	/// </summary>
	static int adCount(ElvoniaTools et) { return (int)typeof(ElvoniaTools).GetField("adCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(et); }

	[Fact]
	public void AnAdShowsNoMoreOftenThanEveryTenSeconds()
	{
		ElvoniaTools et = Boot();
		// No ad is counted at startup; after ten seconds and ShowAds one is, a second after
		// another 10.1 seconds, and with adsOn false neither InterstitialShow nor AdsInit adds
		// one.
		et.InterstitialShow();
		Assert.Equal(0, adCount(et));
		World.Run(10f);
		et.ShowAds();
		et.InterstitialShow();
		Assert.Equal(1, adCount(et));
		World.Run(10.1f);
		et.InterstitialShow();
		Assert.Equal(2, adCount(et));

		et.BannerAdHide();
		et.BannerAdShow(true);
		et.adsOn = false;
		World.Run(10f);
		et.InterstitialShow();
		et.AdsInit();
		Assert.Equal(2, adCount(et));
	}

	[Fact]
	public void ImageShareHandsAPngOfTheScreenToTheShareSheet()
	{
		ElvoniaTools et = Boot();
		ActivityView.lastImage = null;
		// The image is not captured during the call but on the next step, when a non-empty image
		// with the given subject and text reaches the share sheet.
		et.ImageShare("My farm", "Look at my farm");
		Assert.Null(ActivityView.lastImage);
		Engine.Step();

		Assert.NotEmpty(ActivityView.lastImage);
		Assert.Equal("My farm", ActivityView.lastSubject);
		Assert.Equal("Look at my farm", ActivityView.lastText);
	}
}
