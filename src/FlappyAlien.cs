/*
 * Turns menu button names into ShowMenu, ElvoniaReset and SetScrollSpeed messages, which
 * BroadcastMessage sends to this object and its children. Game progress is kept in the state
 * string on the ElvoniaTools found in Start, so Start must run before any click. Each handled
 * click starts a 0.5 second lockout that drops further clicks.
 */
using UnityEngine;

public class FlappyAlien : MonoBehaviour {

	// state
	private ElvoniaTools elvoniaTools;
	public float scrollSpeed = 4f;

	void Start () {
		// find ElvoniaTools in the scene and remember it
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;

		// The title shows after 3 seconds unless a click calls ShowTitle first, which cancels this
		// pending call.
		Invoke("ShowTitle", 3f);
	}

	void Update () {
	}

	private bool buttonReady = true;

	void ButtonClicked (string thisButton) {
		// return if the button isn't ready yet
		if (! buttonReady) return;

		switch (thisButton) {
		case "Splash" :
			gameObject.BroadcastMessage("ShowMenu", thisButton, SendMessageOptions.DontRequireReceiver);
			Invoke("ShowTitle", 3f);
			break;
		case "Title" :
			ShowTitle();
			break;
		case "Start" :
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
			break;
		case "Restart" :
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
			// The delay makes children reset only after the Start menu broadcast.
			Invoke("ResetGame", 0.1f);
			break;
		case "Tap" :
			StartGame();
			break;
		case "Resume" :
			elvoniaTools.PauseGame(false);
			break;
		case "Exit" :
			elvoniaTools.Exit();
			break;
		}
		// This also runs for unknown button names, so they start the lockout too.
		buttonReady = false;
		Invoke ("ButtonReady", 0.5f);
	}
	void ButtonReady () {
		CancelInvoke("ButtonReady");
		buttonReady = true;
	}

	void ShowTitle () {
		CancelInvoke("ShowTitle");
		gameObject.BroadcastMessage("ShowMenu", "Title", SendMessageOptions.DontRequireReceiver);
	}

	void MoreGames () {
		elvoniaTools.MoreGames();
	}

	void ResetGame () {
		elvoniaTools.state = "title";
		gameObject.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
	}
	void StartGame () {
		// Taps during play do nothing.
		if (elvoniaTools.state == "playing") {
			return;
		}
		elvoniaTools.StartGame();
		gameObject.BroadcastMessage("ShowMenu", "Game", SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("SetScrollSpeed", scrollSpeed, SendMessageOptions.DontRequireReceiver);
	}
	void GameOver () {
		// ElvoniaTools.GameOver sets gameOver before it broadcasts, and broadcasts once per round,
		// so the menu shows once a round.
		if (elvoniaTools.state != "gameOver") {
			return;
		}
		elvoniaTools.state = "gameOver";
		gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
	}

}
