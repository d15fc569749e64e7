using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A game as the scenes join it: ElvoniaTools booted first, then the game's scene with
// GameControl holding the controller and the menus, and level scenes with Level and Scenery.
static class Games
{
	public static readonly string[] menuNames =
	{
		"Black", "Fade", "Splash", "Title", "Start", "Game", "Pause", "Quit", "GameOver", "AwardXP", "AwardItem",
		"Cheats", "Hats", "Street", "Party", "Promo", "Twitter", "Intro", "Upgrades", "AwardUpgrades", "AwardCurrency", "Screenshot",
	};

	public static T Play<T>(string gameName, Action<T> setup = null, Action<GameObject> scene = null, Action<GameObject> boot = null) where T : MonoBehaviour
	{
		Engine.AddScene(gameName, () =>
		{
			GameObject control = World.Make("GameControl");
			T game = control.AddComponent<T>();
			if (setup != null) setup(game);
			GameObject menus = World.Make("Menus", control.transform);
			menus.AddComponent<Menu>();
			foreach (string m in menuNames) World.Make(m, menus.transform).AddComponent<UITweener>();
			if (scene != null) scene(control);
		});
		World.Boot(gameName, null, boot);
		World.Run(0.05f);
		return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}

	// Level scenes named after the game and its levels, each with Level and Scenery.
	public static void Levels(string gameName, Action<GameObject> fill = null, params string[] levels)
	{
		foreach (string level in levels)
			Engine.AddScene(gameName + level, () =>
			{
				GameObject go = World.Make("Level");
				World.Make("Scenery");
				if (fill != null) fill(go);
			});
	}

	public static ElvoniaTools tools { get { return UnityEngine.Object.FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools; } }
	public static GameObject control { get { return GameObject.Find("GameControl"); } }

	// What an eUIButton sends when it is pressed.
	public static void Click(string button)
	{
		control.BroadcastMessage("ButtonClicked", button, SendMessageOptions.DontRequireReceiver);
	}

	public static Menu menu { get { return UnityEngine.Object.FindObjectOfType(typeof(Menu)) as Menu; } }

	public static string[] Shown()
	{
		return menu.menus.Where(m => m.gameObject.activeSelf).Select(m => m.name).ToArray();
	}

	// A press of an eUIButton as NGUI makes it: selected, pressed for a frame, released.
	public static void PressButton(GameObject button)
	{
		UICamera.selectedObject = button;
		button.SendMessage("OnPress", true);
		Engine.Step();
		button.SendMessage("OnPress", false);
	}

	// A click, then the half second the controllers' own button lock lasts.
	public static void Press(string button)
	{
		Click(button);
		World.Run(0.6f);
	}
}

// A scene's controller that handles nothing.
class NoGame : MonoBehaviour { }

// Records the messages that reach it, as any child of GameControl would receive them.
class Probe : MonoBehaviour
{
	public List<string> got = new List<string>();
	public float scrollSpeed = -1;

	void ElvoniaReset() { got.Add("ElvoniaReset"); }
	void ElvoniaStart() { got.Add("ElvoniaStart"); }
	void SetScrollSpeed(float speed) { scrollSpeed = speed; got.Add("SetScrollSpeed"); }
	void PlayerAttacked() { got.Add("PlayerAttacked"); }
	void RandomHat() { got.Add("RandomHat"); }
	void SwapHatWithEffect(string hat) { got.Add("SwapHatWithEffect " + hat); }
	void CameraFocus(Vector3 focus) { got.Add("CameraFocus " + focus.x + "," + focus.y); }
	void CameraSize(float size) { got.Add("CameraSize " + size); }
	void CameraQuickMove(float seconds) { got.Add("CameraQuickMove"); }
	void ShowItem() { got.Add("ShowItem"); }
	void LevelWon() { got.Add("LevelWon"); }
	void RemoveCollectObject() { got.Add("RemoveCollectObject"); }
	void NextAnimation() { got.Add("NextAnimation"); }
	void UpdateUpgrade() { got.Add("UpdateUpgrade"); }
	void GoToPromo() { got.Add("GoToPromo"); }
	void ButtonClicked(string button) { got.Add("Clicked " + button); }
	void ChangeFrequency(float value) { got.Add("ChangeFrequency " + value); }
	void PauseMenu() { got.Add("PauseMenu"); }
	void QuitMenu() { got.Add("QuitMenu"); }
	void ReturnMenu() { got.Add("ReturnMenu"); }
	void RefreshDisplay() { got.Add("RefreshDisplay"); }
	void SetXPLevels() { got.Add("SetXPLevels"); }
	void ShowHint() { got.Add("ShowHint"); }
	void ElvoniaOffset() { got.Add("ElvoniaOffset"); }

	public static Probe Under(GameObject parent, string name = "Probe")
	{
		return World.Make(name, parent.transform).AddComponent<Probe>();
	}
}
