/*
 * Checks score keeping, the multiplier, HUD labels, hints and saved scores and stats on a booted
 * Demo scene. Boot builds a HUD with a score label and a game clock and gives the tools object an
 * on-screen score prefab, so each test can read UILabel text by object name. Values are stored in
 * PlayerPrefs, which the last test uses to show stats surviving a fresh boot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Score, multiplier and HUD.
public class ScoreTests
{
	/// <summary>
	/// Kept so tests can reactivate the clock, which the boot leaves inactive while clockStart is
	/// 0.
	/// </summary>
	static GameObject clockObject;

	static ElvoniaTools Boot(System.Action<GameObject> scene = null)
	{
		World.Reset();
		Engine.AddScene("Demo", () =>
		{
			GameObject hud = World.Make("HUD");
			GameObject score = World.Make("GameScore", hud.transform);
			score.AddComponent<UILabel>().text = "0";
			score.AddComponent<UIChanger>();
			clockObject = World.Make("GameClock", hud.transform);
			clockObject.AddComponent<UILabel>();
			clockObject.AddComponent<UIClock>();
			if (scene != null) scene(hud);
		});
		ElvoniaTools et = World.Boot("Demo", e =>
		{
			// The prefab gets both UIOnScreenScore and its TextMesh, so on-screen marks have text
			// to set.
			e.onscreenScorePrefab = Engine.Prefab("OnscreenScore", p => p.AddComponent<UIOnScreenScore>().myTextMesh = p.AddComponent<TextMesh>()).transform;
		});
		World.Run(0.05f);
		return et;
	}

	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	[Fact]
	public void AddScoreCountsTheMultiplierNeverGoesBelowZeroAndUpdatesTheScoreLabel()
	{
		ElvoniaTools et = Boot();
		AudioClip ding = new AudioClip("ding");
		et.AddScore(10, ding);
		Assert.Equal(10, et.score);
		et.SetMultiplier(3);
		et.AddScore(10, ding);
		// With multiplier 3 the second 10 adds 30, giving 40.
		Assert.Equal(40, et.score);
		Assert.Equal("40", Label("GameScore"));
		Assert.Equal(new[] { ding, ding }, Level.effects.oneShots.ToArray());

		et.SetMultiplier(2);
		// Lowering the multiplier keeps the highest one reached, 3, as maxMultiplier.
		Assert.Equal(3, et.maxMultiplier);
		et.AddScore(-100, ding);
		Assert.Equal(0, et.score);
		Assert.Equal("0", Label("GameScore"));
		// A negative amount clamps the score at 0 and plays no sound.
		Assert.Equal(2, Level.effects.oneShots.Count);
	}

	[Fact]
	public void ShowScoreAndShowMessageRaiseAFadingMarkThatGoesAway()
	{
		ElvoniaTools et = Boot();
		et.ShowScore(1, new Vector3(2, 3, 0));
		// A score of 1 at multiplier 1 raises no mark; 5 at multiplier 2 shows +10.
		Assert.Null(GameObject.Find("OnscreenScore(Clone)"));

		et.SetMultiplier(2);
		et.ShowScore(5, new Vector3(2, 3, 0));
		GameObject mark = GameObject.Find("OnscreenScore(Clone)");
		TextMesh text = mark.GetComponent<TextMesh>();
		Assert.Equal("+10", text.text);
		World.Run(1f);
		Assert.True(mark.transform.position.y > 3.9f);
		Assert.True(text.color.a < 0.8f);
		World.Run(1.5f);
		// The mark rises about a unit and fades within a second, and is destroyed by 2.5 seconds.
		Assert.False(mark);

		et.ShowMessage("Top Hat?", Vector3.zero);
		Assert.Equal("Top Hat?", GameObject.Find("OnscreenScore(Clone)").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void TheClockLivesAndXPObjectsShowTheirValues()
	{
		UISprite[] icons = null;
		UISprite bar = null;
		ElvoniaTools et = Boot(hud =>
		{
			UILives lives = World.Make("GameLives", hud.transform).AddComponent<UILives>();
			lives.colorActive = Color.green;
			lives.colorInactive = Color.red;
			icons = new UISprite[3];
			for (int i = 0; i < 3; i++) icons[i] = World.Make("Life" + i, lives.transform).AddComponent<UISprite>();
			lives.hudSprites = icons;
			GameObject xp = World.Make("GameXP", hud.transform);
			bar = xp.AddComponent<UISprite>();
			bar.width = 200;
			xp.AddComponent<UIXP>();
		});

		Assert.Null(GameObject.Find("GameClock"));
		et.clockStart = 80;
		clockObject.SetActive(true);
		et.ResetClock();
		et.AddClock(-5);
		Assert.Equal("75", Label("GameClock"));
		et.clockStart = 0;
		et.AddClock(0);
		// Setting clockStart back to 0 hides the clock again on the next AddClock.
		Assert.Null(GameObject.Find("GameClock"));

		et.startLives = 3;
		et.AddLives(-1000);
		et.AddLives(2);
		World.Run(0.2f);
		Assert.True(icons[0].gameObject.activeSelf && icons[1].gameObject.activeSelf);
		Assert.False(icons[2].gameObject.activeSelf);
		// After the lives are clamped and two added, two icons are shown, the first green and the
		// second red, and the third is hidden.
		Assert.Equal(new[] { Color.green, Color.red }, new[] { icons[0].color, icons[1].color });

		et.AddXP(25 * et.xpMult);
		// A quarter of a level's XP fills a quarter of the 200-wide bar.
		Assert.Equal(50, bar.width);
	}

	[Fact]
	public void LabelDataShowsEveryValueItKnows()
	{
		ElvoniaTools et = Boot();
		PromoControl promo = et.gameObject.AddComponent<PromoControl>();
		promo.offer = "Free game";
		promo.yesString = "Get it";
		PlayerPrefs.SetInt("bestScore" + et.scoreIDs[1], 77);
		PlayerPrefs.SetInt("bestScore" + et.scoreIDs[0], 55);
		et.score = 12.2f;
		et.level = 20;
		et.cheatsOn = true;
		et.SetMultiplier(4);
		et.currency = 9;
		et.scoreID = 1;
		et.AddItem("hats_witch", 4);
		et.confirmBuy = "hats_witch";
		et.xpCounter = 3.5f;
		et.instruction = "Jump!";
		et.lastAward = 10;
		et.social = "none";
		// Score 12.2 is shown rounded up to 13, level 20 reads as maxed out, xpCounter 3.5 shows
		// as 4, the suffix is added to LastAward, and an unknown key leaves the text alone.
		string[][] cases =
		{
			new[] { "Best", "77" }, new[] { "Copyright", "v1.0 (c) 2014 Elvonia.com" }, new[] { "ScoreLastBest", "Last: 13\nBest: 77" },
			new[] { "PromoDesc", "Free game" }, new[] { "PromoYes", "Get it" }, new[] { "Social", "score" }, new[] { "Level", "Maxed Out!" },
			new[] { "Cheats", "on" }, new[] { "Score", "13" }, new[] { "Multiplier", "x4" }, new[] { "Coins", "9" }, new[] { "Street", "Scary St" },
			new[] { "ConfirmBuy", "Buy for 4?" }, new[] { "xpCounter", "4" }, new[] { "Instruction", "Jump!" }, new[] { "LastAward", "10 coins" },
			new[] { "Unknown", "kept" },
		};
		foreach (string[] c in cases)
		{
			GameObject go = World.Make("Label" + c[0]);
			go.AddComponent<UILabel>().text = "kept";
			LabelData data = go.AddComponent<LabelData>();
			data.data = c[0];
			data.id = 2;
			data.suffix = " coins";
			data.SendMessage("RefreshDisplay");
			Assert.Equal(c[1], go.GetComponent<UILabel>().text);
		}

		et.level = 3;
		et.social = "gameCenter";
		et.SetMultiplier(1);
		// Below the top level the level is numbered, and a multiplier of 1 shows nothing.
		foreach (string[] c in new[] { new[] { "Level", "Level 3" }, new[] { "Social", "gameCenter" }, new[] { "Multiplier", "" } })
		{
			GameObject.Find("Label" + c[0]).SendMessage("RefreshDisplay");
			Assert.Equal(c[1], GameObject.Find("Label" + c[0]).GetComponent<UILabel>().text);
		}

		GameObject music = World.Make("Music");
		UISprite sprite = music.AddComponent<UISprite>();
		music.AddComponent<LabelData>().data = "MusicOn";
		music.SendMessage("RefreshDisplay");
		Assert.Equal(0, sprite.color.a);
		et.MusicToggle();
		music.SendMessage("RefreshDisplay");
		// The music sprite is transparent while music is off and opaque once toggled on.
		Assert.Equal(1, sprite.color.a);

		GameObject best = World.Make("NewBest");
		best.AddComponent<LabelData>().data = "NewBest";
		best.SendMessage("RefreshDisplay");
		Assert.False(best.activeSelf);
	}

	[Fact]
	public void AHintStaysShownUntilItIsDone()
	{
		ElvoniaTools et = Boot();
		// The hint is chosen before any UIHint exists, and each UIHint then shows only if it
		// matches the chosen name.
		et.ChangeHint("HintJump");
		GameObject jump = World.Make("HintJump");
		jump.AddComponent<UIHint>();
		GameObject swim = World.Make("HintSwim");
		swim.AddComponent<UIHint>();
		Assert.True(jump.activeSelf);
		Assert.False(swim.activeSelf);
		Assert.Equal("HintJump", PlayerPrefs.GetString("hint"));

		et.HintDone("HintSwim");
		// Finishing a hint other than the current one changes nothing.
		Assert.Equal("HintJump", et.hint);
		et.HintDone("HintJump");
		jump.SendMessage("RefreshDisplay");
		Assert.False(jump.activeSelf);
	}

	[Fact]
	public void SaveScoresKeepsTheBestScoreAndSubmitsItAndTheStats()
	{
		ElvoniaTools et = Boot();
		et.score = 0;
		et.SaveScores();
		Assert.Empty(Kongregate.submitted);

		et.score = 41.2f;
		et.level = 3;
		et.SaveScores();
		// A score of 41.2 is saved rounded up to 42, marked as a new top score and submitted along
		// with the level.
		Assert.Equal(42, et.GetBestScore());
		Assert.True(et.newTopScore);
		Assert.Equal(new[] { "level1=42", "level=3" }, Kongregate.submitted.Select(s => s.Key + "=" + s.Value).ToArray());

		et.newTopScore = false;
		et.score = 30;
		et.scoreID = 0;
		et.SaveScores();
		Assert.Equal(42, et.GetBestScore(0));
		Assert.False(et.newTopScore);
		// A lower score for the same ID neither replaces 42 nor sets newTopScore, and the other ID
		// has no best yet.
		Assert.Equal(0, et.GetBestScore(1));
	}

	[Fact]
	public void StatsAreSavedAsKeyValuePairsAndLoadedOnTheNextBoot()
	{
		ElvoniaTools et = Boot();
		et.AddStat("Turkey", 2);
		et.AddStat("turkey", 3);
		et.AddStat("chicken", 1);
		// Stat names match without regard to case, and an unknown one reads as 0.
		Assert.Equal(5, et.GetStat("TURKEY"));
		Assert.Equal(0, et.GetStat("goose"));
		et.SaveScores();
		// Stats are saved under the scene name as name|value| pairs with lower-case names.
		Assert.Equal("turkey|5|chicken|1|", PlayerPrefs.GetString("Demo_stats"));

		Engine.Reset();
		Engine.AddScene("Demo", () => { });
		ElvoniaTools next = World.Boot("Demo");
		World.Run(0.05f);
		Assert.Equal(5, next.GetStat("turkey"));
		Assert.Equal(1, next.GetStat("chicken"));
	}
}
