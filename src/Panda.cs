/*
 * Holds the scroll speed and menu timing for a round. The speed starts at its inspector value,
 * rises 0.1 each second while playing up to maxScrollSpeed, drops to zero on GameOver and is
 * restored by ResetGame. Each change reaches children through SetScrollSpeed. Clicks pass a double
 * guard, so one button cannot fire twice within half a second.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Top-level controller on the GameControl object: routes menu button names to ElvoniaTools calls
/// and broadcasts game events to its children.
/// </summary>
public class Panda : MonoBehaviour {

	private ElvoniaTools elvoniaTools;
	public float scrollSpeed = 5.0f;
	public float maxScrollSpeed = 10f;
	private float origScrollSpeed;
	private bool buttonReady = true;
	private string lastButton = string.Empty;

	void Start () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		// Without ElvoniaTools in the scene nothing else can run, so the splash scene is loaded
		// instead.
		if (elvoniaTools == null){
			Application.LoadLevel("SplashPanda");
			return;
		}
		
		// The Title menu appears after 4 seconds unless a ShowTitle call cancels this first.
		Invoke("ShowTitle",4f);
		origScrollSpeed = scrollSpeed;
		InvokeRepeating("UpdateScrollSpeed",1f,1f);
		gameObject.BroadcastMessage("SetScrollSpeed",scrollSpeed,SendMessageOptions.DontRequireReceiver);
		elvoniaTools.OrientationInit(true,false);
	}
	
	private void UpdateScrollSpeed () {
		if (elvoniaTools.state != "playing"){
			return;
		}
		// Example: from 5 with a max of 10, the speed reaches 10 after 50 seconds of play.
		scrollSpeed = Mathf.Clamp(scrollSpeed+0.1f,origScrollSpeed,maxScrollSpeed);
		gameObject.BroadcastMessage("SetScrollSpeed",scrollSpeed,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Real time is used, so the half-second lockout still ends when timeScale is zero, such as
	/// while paused.
	/// </summary>
	IEnumerator ButtonReadyCR(){
		buttonReady = false;
		float done = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < done){
			yield return null;
		}
		buttonReady = true;
		lastButton = string.Empty;
	}
	
	/// <summary>
	/// Two guards apply: buttonReady blocks any click for 0.5 s, and lastButton blocks the same
	/// button until ButtonReadyCR clears it.
	/// </summary>
	void ButtonClicked(string thisButton){
		if (!buttonReady){
			return;
		}
		if (lastButton == thisButton){
			return;
		}
		lastButton = thisButton;
		StartCoroutine("ButtonReadyCR");
		
		
		switch (thisButton){
			case "Splash":
				gameObject.BroadcastMessage("ShowMenu",thisButton,SendMessageOptions.DontRequireReceiver);
				Invoke("ShowTitle",3.0f);
				break;
			case "Title":
				ShowTitle();
				break;
			case "Intro":
				gameObject.BroadcastMessage("ShowMenu","Intro",SendMessageOptions.DontRequireReceiver);
				break;
			case "PromoClose":
				gameObject.BroadcastMessage("ShowMenu","Start",SendMessageOptions.DontRequireReceiver);
				break;
			case "Start":
				gameObject.BroadcastMessage("ShowMenu","Start",SendMessageOptions.DontRequireReceiver);
				break;
			case "Restart":
				gameObject.BroadcastMessage("RandomHat",SendMessageOptions.DontRequireReceiver);
				// With autoRestart the Start menu is skipped. Otherwise the Start menu shows first
				// and the reset follows 0.1 s later.
				if (elvoniaTools.autoRestart){
					StartCoroutine("QuickRestartCR");
				} else {
					gameObject.BroadcastMessage("ShowMenu","Start",SendMessageOptions.DontRequireReceiver);
					Invoke("ResetGameDelayed",0.1f);
				}
				break;
			case "Tap":
				elvoniaTools.StartGame();
				break;
			case "MoreGames":
				if (elvoniaTools.multiGame){
					elvoniaTools.state = "title";
					Application.LoadLevel("Cyberpunk");
				} else {
					elvoniaTools.MoreGames();
				}
				break;
			case "ShowScores":
				elvoniaTools.SocialShow();
				break;
			case "Twitter":
				print ("Twitter");
				// The message is URL-escaped before being appended as the status query value.
				string tweet = WWW.EscapeURL("I just scored " + elvoniaTools.score + " in Zombie Jetpack, see if you can beat me! http://www.games.example/moreapps #zombiejetpack");
				print (tweet);
				Application.OpenURL("http://twitter.com/home?status=" + tweet);
				break;
			case "Facebook":
				print ("Facebook");
				Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=http%3A%2F%2Fgames.example/moreapps");
				break;
			case "PromoGet":
				elvoniaTools.PromoGet();
				gameObject.BroadcastMessage("ShowMenu","Start",SendMessageOptions.DontRequireReceiver);
				break;
			case "Exit":
				elvoniaTools.Exit();
				break;
			case "Resume":
				elvoniaTools.PauseGame(false);
				break;
		}

		
		// Either this Invoke or ButtonReadyCR re-enables clicks, but only the coroutine also
		// clears lastButton.
		buttonReady = false;
		Invoke("ButtonReady",0.5f);
	}
	
	void ButtonReady () {
		CancelInvoke("ButtonReady");
		buttonReady = true;
	}

	
	//show the Title menu
	void ShowTitle () {
		CancelInvoke("ShowTitle");
		gameObject.BroadcastMessage("ShowMenu","Title",SendMessageOptions.DontRequireReceiver);
	}
	
	
	void ResetGame() {
		// Resets are ignored mid-round, so a stray reset cannot wipe a running game.
		if (elvoniaTools.state == "playing") {
			return;
		}
		scrollSpeed = origScrollSpeed;
		gameObject.BroadcastMessage("ElvoniaReset",SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("SetScrollSpeed",scrollSpeed,SendMessageOptions.DontRequireReceiver);
	}
	
	void StartGame() {
		gameObject.BroadcastMessage("ShowMenu","Game",SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("SetScrollSpeed",scrollSpeed,SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("ElvoniaStart",SendMessageOptions.DontRequireReceiver);
	}
	
	void ResetGameDelayed () {
		elvoniaTools.ResetGame();
	}


	/// <summary>
	/// Resets, waits 0.1 s of real time, then starts again, skipping the Start menu. The reset
	/// comes before the start so that objects receive ElvoniaReset first.
	/// </summary>
	IEnumerator QuickRestartCR(){
		if (elvoniaTools.state == "playing") {
			yield break;
		}
		elvoniaTools.ResetGame();
		float done = Time.realtimeSinceStartup + 0.1f;
		while (Time.realtimeSinceStartup < done){
			yield return null;
		}
		elvoniaTools.StartGame();
	}


	//**** GAME OVER
	void GameOver() {
		// Clearing lastButton lets the button that started the round, such as Restart, work again
		// on the game-over menu.
		lastButton = string.Empty;
		// Scrolling stops at once, but the game-over menu follows 2 seconds of game time later.
		Invoke("GameOverMenu",2.0f);
		gameObject.BroadcastMessage("SetScrollSpeed",0,SendMessageOptions.DontRequireReceiver);
	}

	void GameOverMenu () {
		gameObject.BroadcastMessage("ShowMenu","GameOver",SendMessageOptions.DontRequireReceiver);
	}
	
}
