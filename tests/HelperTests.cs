/*
 * Checks the small components that show, hide or adjust objects in a booted Level scene. Each
 * object is built through Level.Add so its fields are set before it wakes; the test then steps the
 * engine and reads activeSelf, renderer settings or UIRoot height. A destroyed object is detected
 * through Unity's boolean conversion, which turns false once the object is gone.
 */
using UnityEngine;
using Xunit;

// Show and hide helpers.
public class HelperTests
{
	[Fact]
	public void AHintKeepsItsChildrenHiddenUntilItIsShown()
	{
		Level.Start();
		GameObject arrow = null;
		// The arrow is made inside the setup callback, so it is already a child when the Hint
		// wakes and hides it.
		Hint hint = Level.Add<Hint>("Hint", Vector3.zero, h => arrow = World.Make("Arrow", h.transform));
		Assert.False(arrow.activeSelf);
		hint.SendMessage("ShowHint");
		Assert.True(arrow.activeSelf);
	}

	/// <summary>
	/// The gate shows from startShowing up to but not including stopShowing, and only when the
	/// chance roll passes: level 3 within 2 to 5 shows, levels 5 and 1 do not, and chance 0 never
	/// does.
	/// </summary>
	[Theory]
	[InlineData(3, 2, 5, 100f, true)]
	[InlineData(5, 2, 5, 100f, false)]
	[InlineData(1, 2, 5, 100f, false)]
	[InlineData(3, 2, 5, 0f, false)]
	public void LevelLockShowsItsObjectOnlyWithinItsLevelsAndChance(int level, int from, int to, float chance, bool shown)
	{
		ElvoniaTools et = Level.Start();
		et.level = level;
		LevelLock gate = Level.Add<LevelLock>("Gate", Vector3.zero, l => { l.startShowing = from; l.stopShowing = to; l.chanceOfAppearing = chance; });
		Assert.Equal(shown, gate.gameObject.activeSelf);
	}

	[Fact]
	public void HidePlatformRemovesWebOnlyHiddenObjects()
	{
		Level.Start();
		HidePlatform web = Level.Add<HidePlatform>("WebBadge", Vector3.zero, h => h.hideWeb = true);
		HidePlatform apple = Level.Add<HidePlatform>("AppleBadge", Vector3.zero, h => h.hideApple = true);
		// One step lets HidePlatform act; the web-hidden badge is destroyed while the Apple-hidden
		// one stays.
		Engine.Step();
		Assert.False(web);
		Assert.True(apple);
	}

	[Fact]
	public void ShowIfExistsShowsItsObjectNearTheStartForTenSeconds()
	{
		Level.Start();
		GameObject tip = World.Make("Tip");
		ShowIfExists show = Level.Add<ShowIfExists>("TipShower", Vector3.zero, s => { s.showIfItemNamed = "Key"; s.showGO = tip; });
		// The tip stays hidden until an object named Key exists and RefreshDisplay checks again.
		World.Run(0.3f);
		Assert.False(tip.activeSelf);

		World.Make("Key");
		show.SendMessage("RefreshDisplay");
		World.Run(0.3f);
		Assert.True(tip.activeSelf);
		// Ten seconds after showing, it hides again.
		World.Run(10f);
		Assert.False(tip.activeSelf);

		// With the camera moved to x 12, enabling the shower again does not show the tip.
		Camera.main.transform.position = new Vector3(12, 0, -10);
		show.gameObject.SetActive(false);
		show.gameObject.SetActive(true);
		World.Run(0.3f);
		Assert.False(tip.activeSelf);
	}

	[Fact]
	public void SortLayersUIRootAdjustmentAndImmersiveMode()
	{
		Level.Start();
		SpriteRenderer sprite = null;
		Level.Add<SortLayers>("Front", Vector3.zero, s => { sprite = World.Make("Art", s.transform).AddComponent<SpriteRenderer>(); s.orderInLayer = 4; });
		UIRootAdjustment adjust = Level.Add<UIRootAdjustment>("UI Root", Vector3.zero);
		Level.Add<ImmersiveModeInitializer>("Immersive", Vector3.zero);
		// The height is set to 100 first so the step can be seen overwriting it.
		adjust.GetComponent<UIRoot>().manualHeight = 100;
		Engine.Step();
		Assert.Equal("Foreground", sprite.sortingLayerName);
		Assert.Equal(4, sprite.sortingOrder);
		Assert.Equal(720, adjust.GetComponent<UIRoot>().manualHeight);
		Screen.width = 1080;
		Screen.height = 1920;
		Engine.Step();
		// For a 1080 by 1920 screen, 720 is scaled by 1920/1080, giving 1280.
		Assert.Equal(1280, adjust.GetComponent<UIRoot>().manualHeight);
	}
}
