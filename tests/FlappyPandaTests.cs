/*
 * Checks whole game flows for FlappyAlien and Panda through the Games helpers: the timed Splash,
 * Title, Start, Game and GameOver screens, presses and clicks, pause, restart, exit and Panda's
 * scroll speed. Probes placed under the control object record the messages that reach them and
 * hold a scrollSpeed the tests read.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The FlappyAlien and Panda flows.
public class FlappyPandaTests
{
	[Fact]
	public void FlappyAlienPlaysARoundWithAPauseToGameOverRestartsAndExits()
	{
		World.Reset();
		Games.Play<FlappyAlien>("FlappyAlien", scene: c => Probe.Under(c));
		Probe probe = Object.FindObjectOfType(typeof(Probe)) as Probe;
		ElvoniaTools et = Games.tools;
		World.Run(2.5f);
		// Splash is shown alone until 2.5 s, and by 3.1 s the title is showing.
		Assert.Equal(new[] { "Splash" }, Games.Shown());

		World.Run(0.6f);
		Assert.Contains("Title", Games.Shown());

		Games.Press("Start");
		Assert.Contains("Start", Games.Shown());
		Games.Press("Tap");
		Assert.Equal("playing", et.state);
		Assert.Contains("Game", Games.Shown());
		// Starting play sends ElvoniaReset and sets the scroll speed to 4.
		Assert.Contains("ElvoniaReset", probe.got);
		Assert.Equal(4f, probe.scrollSpeed);
		et.PauseGame(true);
		Games.Press("Resume");
		Assert.Equal("playing", et.state);

		et.GameOver();
		// The second GameOver adds nothing: 1.3 s later only GameOver is shown.
		et.GameOver();
		World.Run(1.3f);
		Assert.Equal(new[] { "GameOver" }, Games.Shown());

		probe.got.Clear();
		Games.Click("Restart");
		World.Run(0.2f);
		Assert.Contains("Start", Games.Shown());
		Assert.Equal("title", et.state);
		// Restart forwards the click first, then resets, and returns to the title state with Start
		// shown.
		Assert.Equal(new[] { "Clicked Restart", "ElvoniaReset" }, probe.got.ToArray());
		Games.control.BroadcastMessage("MoreGames");
		Assert.Contains("moregames.example", Application.lastExternalEval);
		World.Run(0.3f);
		Games.Press("Exit");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void FlappyAlienSplashComesBackThenTheTitleAndClicksWaitHalfASecond()
	{
		World.Reset();
		Games.Play<FlappyAlien>("FlappyAlien");
		World.Run(4.5f);

		Games.Click("Splash");
		Games.Click("Start");
		World.Run(1.3f);
		// At 4.5 s the Splash click brings the splash back, and the Start click right after it is
		// dropped, so after 1.3 s only Splash shows; the title follows within 2 s.
		Assert.Equal(new[] { "Splash" }, Games.Shown());

		World.Run(2f);
		Assert.Contains("Title", Games.Shown());
		Games.Press("Start");
		Games.Press("Title");
		World.Run(1.3f);
		// Of the two presses in a row, only the title screen remains.
		Assert.Equal(new[] { "Title" }, Games.Shown());
	}

	static Probe PlayPanda(System.Action<Panda> setup = null)
	{
		World.Reset();
		Games.Play<Panda>("Panda", setup, c => Probe.Under(c), go => Probe.Under(go));
		// Both the control and the tools object get a probe, and this returns the one whose parent
		// is GameControl.
		return Object.FindObjectsOfType(typeof(Probe)).Cast<Probe>().First(p => p.transform.parent.name == "GameControl");
	}

	[Fact]
	public void PandaScrollsFasterWhilePlayingAndStopsAtGameOver()
	{
		Probe probe = PlayPanda(p => p.maxScrollSpeed = 5.25f);
		ElvoniaTools et = Games.tools;
		Assert.Equal(5f, probe.scrollSpeed);
		World.Run(3.5f);
		Assert.DoesNotContain("Title", Games.Shown());
		World.Run(0.6f);
		Assert.Contains("Title", Games.Shown());

		Games.Press("Start");
		Games.Press("Tap");
		Assert.Equal("playing", et.state);
		Assert.Contains("Game", Games.Shown());
		Assert.Contains("ElvoniaStart", probe.got);
		float speed = probe.scrollSpeed;
		World.Run(1f);
		// While playing, the speed grows by 0.1 each second. Two more seconds would take it past
		// 5.25, so it is held at maxScrollSpeed.
		Assert.Equal(speed + 0.1f, probe.scrollSpeed, 3);
		World.Run(2f);
		Assert.Equal(5.25f, probe.scrollSpeed, 3);

		et.GameOver();
		// GameOver stops the scroll at once, and the GameOver screen appears between 1.9 and 2.1 s
		// later.
		Assert.Equal(0f, probe.scrollSpeed);
		World.Run(1.9f);
		Assert.DoesNotContain("GameOver", Games.Shown());
		World.Run(0.2f);
		Assert.Contains("GameOver", Games.Shown());

		World.Run(2f);
		Games.Click("Restart");
		// Restart sends RandomHat, and back in the title state the speed is 5 again.
		Assert.Contains("RandomHat", probe.got);
		World.Run(0.2f);
		Assert.Contains("Start", Games.Shown());
		Assert.Equal("title", et.state);
		Assert.Equal(5f, probe.scrollSpeed);
	}

	[Fact]
	public void PandaRestartsAtOnceWhenTheLastStartCameSoonAfterAReset()
	{
		Probe probe = PlayPanda();
		ElvoniaTools et = Games.tools;
		World.Run(5f);
		et.ResetGame();
		World.Run(1f);
		Games.Press("Tap");
		// The tap comes within a second of ResetGame, so autoRestart is set and the later Restart
		// goes straight to playing.
		Assert.True(et.autoRestart);
		et.GameOver();
		World.Run(2.5f);

		Games.Click("Restart");
		World.Run(0.2f);
		Assert.Equal("playing", et.state);
		Assert.Contains("Game", Games.Shown());
	}

	[Fact]
	public void PandaIgnoresARepeatOfTheLastButtonUntilItsLockEnds()
	{
		PlayPanda();
		World.Run(5f);
		Games.Click("Start");
		World.Run(0.3f);
		// Intro clicked 0.3 s after Start is refused, so Start stays. Pressing Intro then works,
		// the repeat click on it is ignored, and PromoClose goes back to Start.
		Games.Click("Intro");
		World.Run(1.3f);
		Assert.Equal(new[] { "Start" }, Games.Shown());

		Games.Press("Intro");
		Games.Click("Intro");
		World.Run(1.3f);
		Assert.Equal(new[] { "Intro" }, Games.Shown());
		Games.Press("PromoClose");
		World.Run(1.3f);
		Assert.Equal(new[] { "Start" }, Games.Shown());
	}

	[Fact]
	public void PandaButtonsReachTheLinksScoresPromoPauseAndExit()
	{
		Probe probe = PlayPanda();
		ElvoniaTools et = Games.tools;
		Probe toolsProbe = et.GetComponentInChildren<Probe>();
		bool cyberpunk = false;
		Engine.AddScene("Cyberpunk", () => cyberpunk = true);
		World.Run(5f);

		Games.Press("MoreGames");
		Assert.Contains("moregames.example", Application.lastExternalEval);

		Games.Press("Twitter");
		// The share text carries the current score, 0.
		Assert.StartsWith("http://twitter.com/home?status=I+just+scored+0+in+", Application.lastURL);
		Games.Press("Facebook");
		Assert.StartsWith("https://www.facebook.com/sharer/sharer.php", Application.lastURL);

		et.social = "gameCenter";
		int shown = Social.leaderboardShown;
		Games.Press("ShowScores");
		// With social set, ShowScores opens the leaderboard once.
		Assert.Equal(shown + 1, Social.leaderboardShown);

		Games.Press("PromoGet");
		// PromoGet reaches the tools object's probe as GoToPromo, and Start is shown again.
		Assert.Contains("GoToPromo", toolsProbe.got);
		World.Run(1.3f);
		Assert.Equal(new[] { "Start" }, Games.Shown());

		Games.Press("Tap");
		et.PauseGame(true);
		// Pause sets timeScale to 0, and Resume puts it back to 1.
		Assert.Equal(0, Time.timeScale);
		Games.Press("Resume");
		Assert.Equal("playing", et.state);
		Assert.Equal(1, Time.timeScale);

		Games.Click("Exit");
		World.Run(0.05f);
		Assert.False(Engine.quit);
		World.Run(0.1f);
		// Exit quits only after a short delay: not yet at 0.05 s, done by 0.15 s.
		Assert.True(Engine.quit);

		Engine.quit = false;
		World.Run(0.5f);
		et.multiGame = true;
		Games.Press("MoreGames");
		// With multiGame set, MoreGames loads the other registered scene and returns to the title
		// state.
		Assert.True(cyberpunk);
		Assert.Equal("title", et.state);
	}
}
