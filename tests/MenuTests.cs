/*
 * Drives the menu system of a freshly booted demo game through broadcast messages and the
 * simulated clock, then checks which menus Games.Shown reports as visible. Timing carries the
 * meaning here: the boot shows Black first, the Splash replaces it within 0.2 seconds, and a plain
 * menu switch has settled after about 1.3 seconds. Fades add a longer window in which the menus
 * are locked.
 */
using UnityEngine;
using Xunit;

// Menus.
public class MenuTests
{
	/// <summary>
	/// Clears the world and boots the Demo scene with NoGame, returning the live menu object; every
	/// test but the promo one begins here.
	/// </summary>
	static Menu Start()
	{
		World.Reset();
		Games.Play<NoGame>("Demo");
		return Games.menu;
	}

	/// <summary>
	/// Waits 1.3 seconds because a switch is not finished until the old menu's reverse tween ends,
	/// which the second test shows takes longer than 1 second.
	/// </summary>
	static void Show(string menu)
	{
		Games.control.BroadcastMessage("ShowMenu", menu);
		World.Run(1.3f);
	}

	[Fact]
	public void BlackIsShownFirstThenTheSplash()
	{
		Start();
		Assert.Equal(new[] { "Black" }, Games.Shown());

		World.Run(0.2f);

		Assert.Equal(new[] { "Splash" }, Games.Shown());
	}

	[Fact]
	public void ShowMenuPlaysTheOldMenuBackAndTurnsItOffAfterTheTween()
	{
		Start();
		World.Run(0.2f);
		UITweener splash = Games.menu.MenuTransform("Splash").GetComponent<UITweener>();
		UITweener title = Games.menu.MenuTransform("Title").GetComponent<UITweener>();

		Games.control.BroadcastMessage("ShowMenu", "Title");
		// After 1 second both menus are still listed: the Splash is playing its tween backwards
		// and is only turned off by 1.3 seconds.
		World.Run(1f);

		Assert.Equal(new[] { "Splash", "Title" }, Games.Shown());
		Assert.False(splash.playedForward);
		Assert.True(title.playedForward);

		World.Run(0.3f);

		Assert.Equal(new[] { "Title" }, Games.Shown());
		// An unknown name gives null from MenuTransform, not an error.
		Assert.Null(Games.menu.MenuTransform("NoSuchMenu"));
	}

	[Fact]
	public void ShowMenuFadeSwitchesUnderTheFadeAndLocksTheMenus()
	{
		Start();
		World.Run(0.2f);
		ElvoniaTools et = Games.tools;

		Games.control.BroadcastMessage("ShowMenuFade", "GameOver");
		// At 0.5 seconds the fade covers the old Splash and menus are locked; GameOver is swapped
		// in under the fade by 1.5 seconds, and by 3.5 seconds the fade is gone and the lock
		// released.
		World.Run(0.5f);

		Assert.True(et.menuLocked);
		Assert.Equal(new[] { "Fade", "Splash" }, Games.Shown());

		World.Run(1f);
		Assert.Contains("GameOver", Games.Shown());

		World.Run(2f);
		Assert.Equal(new[] { "GameOver" }, Games.Shown());
		Assert.False(et.menuLocked);

		// The menu already shown fades in again.
		Games.control.BroadcastMessage("ShowMenuFade", "GameOver");
		World.Run(3.1f);
		Assert.Equal(new[] { "GameOver" }, Games.Shown());
		Assert.False(et.menuLocked);
	}

	[Fact]
	public void ReturnMenuGoesBackThroughTheHistoryWithoutRepeats()
	{
		Start();
		Show("Title");
		Show("Start");
		Show("Game");
		// Showing Game twice records it once, so two ReturnMenu calls from Pause step back to Game
		// and then Start rather than to Game twice.
		Show("Game");
		Games.control.BroadcastMessage("PauseMenu");
		World.Run(1.3f);
		Assert.Equal(new[] { "Pause" }, Games.Shown());

		Games.control.BroadcastMessage("ReturnMenu");
		World.Run(1.3f);
		Assert.Equal(new[] { "Game" }, Games.Shown());

		Games.control.BroadcastMessage("ReturnMenu");
		World.Run(1.3f);
		Assert.Equal(new[] { "Start" }, Games.Shown());

		// Title starts the history again, so there is nothing before it.
		Show("Quit");
		Show("Title");
		Games.control.BroadcastMessage("ReturnMenu");
		World.Run(1.3f);
		Assert.Equal(new[] { "Title" }, Games.Shown());
	}

	[Fact]
	public void QuitMenuShowsQuit()
	{
		Start();
		World.Run(0.2f);
		Games.control.BroadcastMessage("QuitMenu");
		World.Run(1.3f);
		Assert.Equal(new[] { "Quit" }, Games.Shown());
	}

	[Fact]
	public void FadeInOutLocksTheMenusWhileTheFadeIsUp()
	{
		Start();
		World.Run(0.2f);
		Games.control.BroadcastMessage("FadeInOut");
		World.Run(0.5f);

		Assert.True(Games.tools.menuLocked);
		Assert.Contains("Fade", Games.Shown());

		World.Run(0.5f);

		Assert.False(Games.tools.menuLocked);
		Assert.DoesNotContain("Fade", Games.Shown());
	}

	[Fact]
	public void ShowPromoCountsALoadedOfferAsShown()
	{
		World.Reset();
		// Marking today as already checked keeps PromoControl from fetching an offer, so the
		// status set by hand below is the only one in play.
		PlayerPrefs.SetString("lastDayChecked", System.DateTime.Now.ToString("MM/dd/yyyy"));
		Games.Play<NoGame>("Demo", boot: go => go.AddComponent<PromoControl>());
		PromoControl promo = Object.FindObjectOfType(typeof(PromoControl)) as PromoControl;
		promo.status = "loaded";

		Games.control.BroadcastMessage("ShowPromo");

		// ShowPromo switches a loaded offer off at once, with no clock time needed.
		Assert.Equal("off", promo.status);
	}
}
