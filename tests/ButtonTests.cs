/*
 * Checks eUIButton, CheckForPress and eInput through a probe that records what the buttons send.
 * The Start helper builds buttons under the Title menu, lets 0.2 s pass and then broadcasts
 * ShowMenu, so the waits in each test count from that broadcast.
 */
using UnityEngine;
using Xunit;

// Buttons and taps.
public class ButtonTests
{
	// Buttons under the Title menu, shown; the probe under GameControl receives what they send.
	static Probe Start(params (string name, float x, float y)[] buttons)
	{
		World.Reset();
		// The callback runs while the Demo scene is built, so Title and the probe exist before the
		// buttons are made; only the button named Middle starts selected.
		Games.Play<NoGame>("Demo", scene: control =>
		{
			Probe.Under(control);
			Transform title = GameObject.Find("Title").transform;
			foreach (var b in buttons)
			{
				GameObject go = World.Make(b.name, title);
				go.transform.position = new Vector3(b.x, b.y, 0);
				go.AddComponent<UISprite>().color = new Color(1, 1, 1, 1);
				go.AddComponent<eUIButton>().startsSelected = b.name == "Middle";
			}
		});
		World.Run(0.2f);
		Games.control.BroadcastMessage("ShowMenu", "Title");
		return Object.FindObjectOfType(typeof(Probe)) as Probe;
	}

	[Fact]
	public void AButtonAppearsAfterItsDelayAndAPressSendsItsName()
	{
		Probe probe = Start(("Play", 0, 0), ("Other", 100, 0));
		// With touch control no button is left selected after the press, unlike the gamepad tests,
		// where a selection is kept.
		Input.touchSupported = true;
		GameObject play = GameObject.Find("Play");
		// Half a second after the menu shows, the button is still at scale zero; by 1.5 s it has
		// grown past 0.9, so its appear delay falls between those times.
		World.Run(0.5f);
		Assert.Equal(Vector3.zero, play.transform.localScale);

		World.Run(1f);
		Assert.True(play.transform.localScale.x > 0.9f);

		play.SendMessage("OnHover", true);
		// Hover darkens the sprite to 0.75 grey, and hover off restores white.
		Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 1), play.GetComponent<UISprite>().color);
		play.SendMessage("OnHover", false);
		Assert.Equal(new Color(1, 1, 1, 1), play.GetComponent<UISprite>().color);

		Games.PressButton(play);
		Assert.Equal(new[] { "Clicked Play" }, probe.got.ToArray());
		Assert.Null(UICamera.selectedObject);
	}

	[Fact]
	public void APressLocksEveryButtonForHalfASecond()
	{
		Probe probe = Start(("Play", 0, 0), ("Other", 100, 0));
		// A non-empty joystick name makes eInput report a gamepad, as the last test shows.
		Input.joystickNames = new[] { "Pad" };
		World.Run(1.5f);

		Games.PressButton(GameObject.Find("Play"));
		Assert.False(Games.tools.buttonReady);
		// This second press falls inside the lock and is dropped; after 0.5 s buttonReady is back
		// and the same press goes through.
		Games.PressButton(GameObject.Find("Other"));
		Assert.Equal(new[] { "Clicked Play" }, probe.got.ToArray());

		World.Run(0.5f);
		Assert.True(Games.tools.buttonReady);
		Games.PressButton(GameObject.Find("Other"));
		Assert.Equal(new[] { "Clicked Play", "Clicked Other" }, probe.got.ToArray());
	}

	[Fact]
	public void APressedButtonDarkensAndShrinks()
	{
		Start(("Play", 0, 0));
		Input.touchSupported = true;
		World.Run(1.5f);
		GameObject play = GameObject.Find("Play");

		play.SendMessage("OnPress", true);
		World.Run(0.3f);

		Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 1), play.GetComponent<UISprite>().color);
		Assert.True(play.transform.localScale.z < 0.95f);
	}

	[Fact]
	public void AGamepadMovesTheSelectionToTheClosestButtonAndPressesIt()
	{
		// From Middle at x 0, RightArrow picks Right at 100 over FarRight at 300; from Right, up
		// picks Up at (100, 200), the only button above it.
		Probe probe = Start(("Left", -100, 0), ("Middle", 0, 0), ("Right", 100, 0), ("FarRight", 300, 0), ("Up", 100, 200));
		Input.joystickNames = new[] { "Pad" };
		World.Run(1.5f);
		Assert.Equal("Middle", UICamera.selectedObject.name);

		Input.SetKey(KeyCode.RightArrow, true);
		Engine.Step();
		Input.SetKey(KeyCode.RightArrow, false);
		Assert.Equal("Right", UICamera.selectedObject.name);
		Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 1), GameObject.Find("Right").GetComponent<UISprite>().color);
		Assert.Equal(new Color(1, 1, 1, 1), GameObject.Find("Middle").GetComponent<UISprite>().color);

		World.Run(0.6f);
		Input.SetAxis("Vertical", 1);
		Engine.Step();
		Input.SetAxis("Vertical", 0);
		Assert.Equal("Up", UICamera.selectedObject.name);

		World.Run(0.6f);
		// Holding JoystickButton0 for 0.1 s presses the selected button, Up.
		Input.SetKey(KeyCode.JoystickButton0, true);
		World.Run(0.1f);
		Input.SetKey(KeyCode.JoystickButton0, false);
		Assert.Equal(new[] { "Clicked Up" }, probe.got.ToArray());
	}

	[Fact]
	public void CheckForPressSendsTapFromThePadTwoSecondsAfterItIsEnabled()
	{
		Probe probe = Start();
		GameObject tap = World.Make("PadTap", GameObject.Find("Title").transform);
		tap.AddComponent<CheckForPress>();
		Input.SetKey(KeyCode.LeftArrow, true);
		// The key is held the whole time: nothing is sent by 1.9 s, and by 2.1 s the tap has been
		// sent.
		World.Run(1.9f);
		Assert.Empty(probe.got);

		World.Run(0.2f);
		Assert.Contains("Clicked Tap", probe.got);
	}

	[Fact]
	public void eInputTellsTheKindOfControl()
	{
		World.Reset();
		Assert.Equal("keyboard", eInput.controlType);
		Input.touchSupported = true;
		Assert.Equal("touch", eInput.controlType);
		// A joystick list holding only an empty name still counts as touch; a named pad counts as
		// gamepad.
		Input.joystickNames = new[] { string.Empty };
		Assert.Equal("touch", eInput.controlType);
		Input.joystickNames = new[] { "Pad" };
		Assert.Equal("gamepad", eInput.controlType);
	}
}
