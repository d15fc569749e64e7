/*
 * Keeps one controller alive across scene loads: it drives the menus by broadcasting to its own
 * hierarchy and passes progress to the shared ElvoniaTools object. Menu buttons arrive through
 * ButtonClicked, which throttles repeat presses and then loads levels, handles purchases, runs
 * cheats or switches menus. Level loads go through FadeAndLoadLevelCR. OnLevelWasLoaded then finds
 * the new scene's "Level" and "Scenery" objects, rolls whether this run is a party, and calls
 * ResetGame to set lives and the clock. On a win or a loss, LevelBonusCR counts leftover clock and
 * lives into score, turns score into XP, and then shows either the item award or the game-over
 * menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Halloweeen : MonoBehaviour {
	/// <summary>
	/// Found in Awake; almost every method here reads or writes its score, lives, clock, level,
	/// currency or state.
	/// </summary>
	private ElvoniaTools elvoniaTools;
	
	/// <summary>
	/// Percentage from 0 to 100. A run is a party when Random.Range(0,100) is at or below this
	/// value and the player level is at least 4.
	/// </summary>
	public float chanceOfParty = 50f;
	public AudioClip startSound;
	public AudioClip bonusSound;
	public AudioClip clockSound;
	public AudioClip unlockItemSound;
	public AudioClip lifeBonusSound;
	public AudioClip abortGame;
	public AudioClip buySound;
	public int cheatLevel;
	
	public string[] levels;
	private int[] unlockPrices;
	
	/// <summary>
	/// Percentages indexed by player level minus one. SetXPLevels divides by 100, so an entry of
	/// 150 gives xpMult 1.5.
	/// </summary>
	public int[] xpMultipliers;
	
	private GameObject levelGO;
	private GameObject sceneryGO;
	/// <summary>
	/// Index into levels. Restart reloads it, and LoadNextLevel advances it.
	/// </summary>
	private int levelID;
	/// <summary>
	/// Clock seconds left at the moment of a win, which LevelBonusCR counts into score. GameOver
	/// sets it to zero.
	/// </summary>
	private int levelBonus;
	
	private bool levelWon;
	
	private bool isParty;
	
	/// <summary>
	/// Together with lastButton, this throttles ButtonClicked. It is false during the 0.5 s
	/// cooldown after each accepted press.
	/// </summary>
	private bool buttonReady = true;
	private bool firstRun = true;
	
	/// <summary>
	/// Name of the last accepted button. A second press with the same name is dropped until this is
	/// cleared by the cooldown, by ResetLastButton every 2 s, or by GameOver.
	/// </summary>
	string lastButton = string.Empty;

	void Awake() {
		// The controller must persist, because levelID, isParty and levelWon have to survive each
		// level scene load.
		DontDestroyOnLoad(transform.gameObject);
		
		// Without a ElvoniaTools in the scene, loads the "<scene>Splash" scene instead and
		// removes itself, so a later copy can start once the tools exist.
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		if(elvoniaTools == null) {
			Application.LoadLevel(Application.loadedLevelName + "Splash");
			DestroyImmediate(this.gameObject);
			return;
		}
		
		unlockPrices = new int[levels.Length];
		
		// After half a second, loads the scene for levelID 0 behind a fade to the "Title" menu.
		Invoke("ShowSplash", 0.5f);
		
		elvoniaTools.OrientationInit(true, false);
		
		// Clears lastButton every 2 seconds, so the same button can be used again even after the
		// cooldown window.
		InvokeRepeating("ResetLastButton", 2, 2);
	}
	
	void ShowSplash() {
		StartCoroutine(FadeAndLoadLevelCR(elvoniaTools.gameName + levels[levelID], "Title"));
	}
	/// <summary>
	/// Broadcasts a fade to the given menu and waits one second of real time before loading the
	/// scene. Real time is used so the wait still runs when the time scale is slowed or zero.
	/// </summary>
	IEnumerator FadeAndLoadLevelCR(string levelName, string menuName) {
		gameObject.BroadcastMessage("ShowMenuFade", menuName, SendMessageOptions.DontRequireReceiver);
		float done = Time.realtimeSinceStartup + 1;
		while (Time.realtimeSinceStartup < done) { yield return null; }
			
		Application.LoadLevel(levelName);
		done = Time.realtimeSinceStartup + 0.1f;
		while (Time.realtimeSinceStartup < done) { yield return null; }
	}
	
	/// <summary>
	/// Loads the party scene at once, without the one-second fade wait, and hides the banner ad.
	/// </summary>
	void StartParty() {
		gameObject.BroadcastMessage("ShowMenuFade", "Party", SendMessageOptions.DontRequireReceiver);
		Application.LoadLevel("HalloweeenParty");
		elvoniaTools.BannerAdHide();
	}
	
	/// <summary>
	/// First step of a purchase. Free items go straight to BuyItem. Affordable items are parked in
	/// confirmBuy so the display can ask the player, and the BuyYes button later passes them to
	/// BuyItem. Unaffordable items only play the abort sound.
	/// </summary>
	void CheckItem(string itemID) {
		int cost = elvoniaTools.GetItemPrice(itemID);
		if(cost == 0) {
			BuyItem(itemID);
		}
		else if(cost <= elvoniaTools.currency) {
			elvoniaTools.confirmBuy = itemID;
			
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
			return;
		} else {
			if(abortGame) elvoniaTools.PlaySound(abortGame);
			return;
		}
	}
	/// <summary>
	/// Checks the price again, since currency can change between confirmation and purchase. A paid
	/// item has its price set to 0, so it counts as owned and later selections take the free path.
	/// </summary>
	void BuyItem(string itemID) {
		elvoniaTools.confirmBuy = string.Empty;
		gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		
		int cost = elvoniaTools.GetItemPrice(itemID);
		// Nothing to pay; execution continues to the hat and level handling below.
		if(cost == 0) {
			
		}
		else if(cost <= elvoniaTools.currency) {
			if(buySound) elvoniaTools.PlaySound(buySound);
			
			elvoniaTools.AddCurrency(-cost);
			elvoniaTools.SetItemPrice(itemID, 0);
			
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		} else {
			if(abortGame) elvoniaTools.PlaySound(abortGame);
			return;
		}
		
		// Hat?
		if(itemID.IndexOf("hats_") != -1) {
			if(isParty && levelWon) {
				StartParty();
			}
			gameObject.BroadcastMessage("SwapHatWithEffect", itemID, SendMessageOptions.DontRequireReceiver);
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		}
		
		// Level items load their level as soon as they are bought or reselected for free.
		switch(itemID) {
		case "Level1": levelID = 0; LoadGameLevel(levelID); break;
		case "Level2": levelID = 1; LoadGameLevel(levelID); break;
		case "Level3": levelID = 2; LoadGameLevel(levelID); break;
		}
	}
	
	void ResetLastButton() {
		lastButton = string.Empty;
	}
	/// <summary>
	/// An index at or beyond the end of levels is ignored. scoreID is set before loading so that
	/// scores are recorded against this level.
	/// </summary>
	void LoadGameLevel(int levelID) {
		if(levels.Length > levelID) {
			elvoniaTools.scoreID = levelID;
			StartCoroutine(FadeAndLoadLevelCR(elvoniaTools.gameName + levels[levelID], "Start"));
		}
	}
	
	/// <summary>
	/// Runs after each scene load, because this object persists. Arriving in the party scene after
	/// a won party level clears both flags, resets the scene, and sets clockStart to 0 so
	/// UpdateClock does nothing. Any other load rolls a new party chance and calls ResetGame.
	/// </summary>
	void OnLevelWasLoaded() {
		levelGO = GameObject.Find("Level");
		sceneryGO = GameObject.Find("Scenery");
		
		if(isParty && levelWon) { 
			isParty = false;
			levelWon = false;
			gameObject.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
			elvoniaTools.clockStart = 0;
			CancelInvoke("UpdateClock");
			elvoniaTools.state = "playing";
			
		} else {
	
			levelBonus = 0;
			levelWon = false;
			// Example with chanceOfParty 50 at level 6: a roll of 30 gives a party and a roll of
			// 70 does not. At level 3, no roll gives a party.
			isParty = UnityEngine.Random.Range(0f, 100f) > chanceOfParty || elvoniaTools.level < 4 ? false:true;
			if(!isParty) {
				// A run that is not a party removes the loaded scene's "GhostParty" object.
				GameObject ghosts = GameObject.Find("GhostParty");
				if(ghosts) Destroy(ghosts);
				isParty = false;
				
			} else {
				GameObject level = GameObject.Find("halloween_mansion");
				if(level) level.BroadcastMessage("RemoveCollectObject", SendMessageOptions.DontRequireReceiver);
				
			}
			// The start sound plays only in scenes whose name contains "HalloweeenLevel".
			if(Application.loadedLevelName.IndexOf("HalloweeenLevel") != -1 && startSound) elvoniaTools.PlaySound(startSound);
			ResetGame();
		}
	}
	/// <summary>
	/// The remaining clock becomes the bonus, the music stops and the bonus sequence starts.
	/// levelGO and sceneryGO must have been found by OnLevelWasLoaded.
	/// </summary>
	void LevelWon() {
		levelWon = true;
		levelBonus = elvoniaTools.clock;
		
		elvoniaTools.PlayMusic(null);
		
		StartCoroutine("LevelBonusCR");
		levelGO.BroadcastMessage("LevelWon", SendMessageOptions.DontRequireReceiver);
		sceneryGO.BroadcastMessage("LevelWon", SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// Example with multipliers {100,150,200}: level 2 uses index 1 and gives 1.5. Level 5 is past
	/// the length and uses the last entry, giving 2.0.
	/// </summary>
	void SetXPLevels() {
		if(elvoniaTools.level > xpMultipliers.Length) {
			elvoniaTools.xpMult = xpMultipliers[xpMultipliers.Length-1] / 100f;
		} else {
			elvoniaTools.xpMult = xpMultipliers[elvoniaTools.level-1] / 100f;
		}
	}

	
	/// <summary>
	/// Runs only on the "google" platform. Every threshold already reached is submitted again on
	/// each call, so at level 15 the achievements for 5, 9 and 15 are all sent.
	/// </summary>
	void AddAchievements() {
		if(elvoniaTools.platform == "google") {
			if(elvoniaTools.level >= 5) elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_LEVEL_5");
			if(elvoniaTools.level >= 9) elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_LEVEL_9");
			if(elvoniaTools.level >= 15) elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_LEVEL_15");
			if(elvoniaTools.level >= 17) elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_LEVEL_17");
			if(elvoniaTools.level >= 20) elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_LEVEL_20");
		}
	}
	
	/// <summary>
	/// Shared by wins and losses. On a loss, levelWon is false and levelBonus is 0, so the 3 s
	/// pause and the clock loop are skipped. All waits use real time.
	/// </summary>
	IEnumerator LevelBonusCR() {
		
		
		if(levelWon) {
			// Slow mo wait
			float done = Time.realtimeSinceStartup + 3f;
			while (Time.realtimeSinceStartup < done) { yield return null; }
		}
		
		// Add clock to score
		
		int bonusCounter = levelBonus;
		
		// Each clock second takes 0.1 s and pays level/2, clamped to 3..10. At level 14 that is 7
		// per second, so 30 seconds give 210 points.
		for(int i = 0; i < levelBonus; i++) {
			float done = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < done) { yield return null; }
			elvoniaTools.AddClock(-1);
			elvoniaTools.AddScore(Mathf.Clamp(elvoniaTools.level/2f, 3f, 10f));
			elvoniaTools.PlaySound(bonusSound);
		}
		
		float done2 = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < done2) { yield return null; }
		
		// Any lives left? add them too
		if(elvoniaTools.startLives > 0) {
			int livesBonus = elvoniaTools.lives;
			// Convert all lives but one to points
			for(int i = 1; i < livesBonus; i++) {
				elvoniaTools.PlaySound(lifeBonusSound);
				elvoniaTools.AddLives(-1);
				for(int a = 0; a < 10; a++) {
					float done = Time.realtimeSinceStartup + 0.1f;
					while (Time.realtimeSinceStartup < done) { yield return null; }
					elvoniaTools.AddScore(5);
					elvoniaTools.PlaySound(bonusSound);
				}
				float done3 = Time.realtimeSinceStartup + 0.5f;
				while (Time.realtimeSinceStartup < done3) { yield return null; }
			}
		}
		
		// Kept so it can be put back after the XP countdown drains the displayed score.
		float finalScore = elvoniaTools.score;
		float xpCounter = finalScore;
		
		// The AwardXP menu appears only when there is score to convert.
		if(xpCounter > 0) { 
			gameObject.BroadcastMessage("ShowMenu", "AwardXP", SendMessageOptions.DontRequireReceiver);
			
			float done = Time.realtimeSinceStartup + 1f;
			while (Time.realtimeSinceStartup < done) { yield return null; }
		}
		elvoniaTools.ResetHUD();
		elvoniaTools.AddScore(0);
		elvoniaTools.BannerAdShow(false);
		elvoniaTools.SaveScores();
		
		int lastLevel = elvoniaTools.level;
		SetXPLevels();
		// Every 0.05 s, moves xpMult from score to XP. A score of 300 with xpMult 1.5 takes 200
		// steps, about 10 seconds.
		while(xpCounter > 0) {
		
			float done = Time.realtimeSinceStartup + 0.05f;
			while (Time.realtimeSinceStartup < done) { yield return null; }
			
			xpCounter -= elvoniaTools.xpMult;
			elvoniaTools.AddXP(elvoniaTools.xpMult);
			elvoniaTools.AddScore(-elvoniaTools.xpMult);
		}
		elvoniaTools.AddScore(-100);
		
		elvoniaTools.XPDone();
		
		done2 = Time.realtimeSinceStartup + 1f;
		while (Time.realtimeSinceStartup < done2) { yield return null; }
		
		// Restores the score from before the conversion; the Twitter share message later reads
		// this value.
		elvoniaTools.score = finalScore;
		
		// The level-up flag is consumed here. Reaching level 3 grants 5 currency and switches the
		// hint; reaching levels 12 and 20 grants 10 each.
		if(elvoniaTools.levelledUp) {
			elvoniaTools.levelledUp = false;
			if(elvoniaTools.level == 3) {
				elvoniaTools.AddCurrency(5);
				elvoniaTools.ChangeHint("HintChangeStreet");
			} else if(elvoniaTools.level == 12) {
				elvoniaTools.AddCurrency(10);
			} else if(elvoniaTools.level == 20) {
				elvoniaTools.AddCurrency(10);
			}
			gameObject.BroadcastMessage("ShowMenu", "AwardItem", SendMessageOptions.DontRequireReceiver);
			if(unlockItemSound) elvoniaTools.PlaySound(unlockItemSound);
			
			done2 = Time.realtimeSinceStartup + 0.75f;
			while (Time.realtimeSinceStartup < done2) { yield return null; }
			
			gameObject.BroadcastMessage("ShowItem", SendMessageOptions.DontRequireReceiver);
		} else {
			// Back to title
			ButtonClicked("GameOver");
		}
		
	}
	
	/// <summary>
	/// Past the last level, levelID stays on the final entry and the game-over menu is shown
	/// instead.
	/// </summary>
	void LoadNextLevel() {
		levelID++;
		if(levelID >= levels.Length) {
			// Back on the last level, so Restart replays it.
			levelID = levels.Length - 1;
			gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
		}
		else {
			LoadGameLevel(levelID);
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Cooldown of 0.5 s of real time after each accepted press.
	/// </summary>
	IEnumerator ButtonReadyCR() {
		
		buttonReady = false;
		
		float done = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < done) { yield return null; }
		
		buttonReady = true;
		lastButton = string.Empty;
	}
	
	/// <summary>
	/// Dispatches button names sent by the menus. A press is dropped during the cooldown or when it
	/// matches the last accepted name. ResetHUD runs before each accepted action.
	/// </summary>
	void ButtonClicked(string thisButton) {
		if(!buttonReady) return;
		if(lastButton == thisButton) return;
		
		elvoniaTools.ResetHUD();
		
		lastButton = thisButton;
		StartCoroutine("ButtonReadyCR");
	
		switch(thisButton) {
		case "Splash": gameObject.BroadcastMessage("ShowMenu", thisButton, SendMessageOptions.DontRequireReceiver);
						// The title appears 3 s after the splash, unless ShowTitle is called
						// earlier and cancels this invoke.
						Invoke("ShowTitle", 3f);
						break;
			
		// After a won party level, Title leads into the party scene instead of the title menu.
		case "Title":	if(isParty && levelWon) {
							StartParty();
						} else {
							ShowTitle();
						}
						break;
						
		case "PromoClose":	gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
						break;
						
		case "Start":	gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
						break;
			
		// The first Restart on level 0 only shows the Start menu, since the splash already loaded
		// that scene. Every later Restart reloads the level.
		case "Restart":	if(firstRun && levelID == 0) {
							firstRun = false;
							gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
						
						} else {
							gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
							LoadGameLevel(levelID);
						}
						break;
		case "Level1":	levelID = 0;
						gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
						LoadGameLevel(levelID);
						break;
		case "Level2":	levelID = 1;
						gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
						LoadGameLevel(levelID);
						break;
		case "Level3":	levelID = 2;
						gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
						LoadGameLevel(levelID);
						break;
			
		case "Tap":		// Start level
						elvoniaTools.StartGame();
						break;
			
		case "CheatToggle": {
				elvoniaTools.cheatsOn = !elvoniaTools.cheatsOn;
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case "CheatLevelUp": {
				// Level stays within 1..20. XP is zeroed and prefs are cleared and saved.
				elvoniaTools.level = Mathf.Clamp(elvoniaTools.level + 1, 1, 20);
				elvoniaTools.xp = 0;
				elvoniaTools.ClearAndSavePrefs();
				SetXPLevels();
			}
			break;
		case "CheatCoinsLess": {
				elvoniaTools.AddCurrency(-10);
				elvoniaTools.PlaySound(abortGame);
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case "CheatCoinsAdd": {
				elvoniaTools.AddCurrency(10);
				elvoniaTools.PlaySound(buySound);
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case "CheatLevelDown": {
				elvoniaTools.level = Mathf.Clamp(elvoniaTools.level - 1, 1, 20);
				elvoniaTools.xp = 0;
				elvoniaTools.ClearAndSavePrefs();
				SetXPLevels();
			}
			break;
		case "CheatWin": {
				elvoniaTools.PauseGame(false);
				SetXPLevels();
				elvoniaTools.CheatWin();
			}
			break;
			
		case "CheatRestart": {
				elvoniaTools.PauseGame(false);
				elvoniaTools.ClearAndSavePrefs();
				gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
				LoadGameLevel(levelID);
				// Runs after 0.1 s of game time, while the one-second fade is still waiting to
				// load.
				Invoke("ResetGameDelayed", 0.1f);
			}
			break;
		case "CheatReset": {
				elvoniaTools.level = 1;
				elvoniaTools.xp = 0;
				elvoniaTools.ClearAndSavePrefs();
				SetXPLevels();
				elvoniaTools.PauseGame(false);
			}
			break;
			
		case "Cheats": {
				// The cheats menu opens only when the device lies face down or C is held.
				// Otherwise the button behaves like MoreGames.
				if(Input.deviceOrientation == DeviceOrientation.FaceDown || Input.GetKey(KeyCode.C)) {
					elvoniaTools.cheatsOn = true;
					gameObject.BroadcastMessage("ShowMenu", "Cheats", SendMessageOptions.DontRequireReceiver);
				} else {
					elvoniaTools.MoreGames();
				}
			}
			break;
		case "MoreGames":	elvoniaTools.MoreGames();
							break;
		case "ShowScores":	elvoniaTools.SocialShow();
							break;
		case "Twitter": 	{
				Debug.Log("Twitter");
				// The score is inserted into the message, which is URL-escaped before it is
				// appended as the status query.
				string message = WWW.EscapeURL("I just scored " + elvoniaTools.score + " in Zombie Jetpack, see if you can beat me! http://www.games.example/moreapps #zombiejetpack");
				Debug.Log(message);
				Application.OpenURL("http://twitter.com/home?status=" + message);
			}
			break;
		case "Facebook": 	{
				Debug.Log("Facebook");
				Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=http%3A%2F%2Fgames.example/moreapps");
			}
			break;
		case "Apple": 	elvoniaTools.VistURL("http://games.example/ios/h");
						break;
		case "Amazon": 	elvoniaTools.VistURL("http://games.example/amazon/h");
						break;
		case "Google": 	elvoniaTools.VistURL("http://games.example/android/h");
						break;
		case "AddToSite": 	elvoniaTools.VistURL("http://www.games.example/affiliates/");
							break;
		case "PromoGet":	elvoniaTools.PromoGet();
							gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
							break;
		
		case "Exit":		elvoniaTools.Exit();
							break;
		
		case "Resume" :		elvoniaTools.PauseGame(false);
							break;
		
		// Scenes without "Level" in their name, such as the party scene, go straight to the
		// game-over menu. In level scenes, lives and clock are zeroed and elvoniaTools.GameOver
		// takes over.
		case "EndLevel":	if(Application.loadedLevelName.IndexOf("Level") == -1) {
							elvoniaTools.PauseGame(false);
							
							elvoniaTools.state = "gameOver";
							gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
							elvoniaTools.ShowAds();
							AddAchievements();
							
						} else {
							elvoniaTools.PauseGame(false);
							elvoniaTools.lives = 0;
							elvoniaTools.clock = 0;
							if(abortGame) elvoniaTools.PlaySound(abortGame);
							elvoniaTools.GameOver();
						}
						break;
						
		case "Street": 	gameObject.BroadcastMessage("ShowMenu", "Street", SendMessageOptions.DontRequireReceiver);
						elvoniaTools.HintDone("HintChangeStreet");
						break;
						
		case "Hats": 	elvoniaTools.confirmBuy = string.Empty;
						gameObject.BroadcastMessage("ShowMenu", "Hats", SendMessageOptions.DontRequireReceiver);
						break;
						
		// BuyItem clears confirmBuy itself; this clears it again after the purchase.
		case "BuyYes": 	BuyItem(elvoniaTools.confirmBuy);
						elvoniaTools.confirmBuy = string.Empty;
						gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
						break;
		case "BuyNo": 	elvoniaTools.confirmBuy = string.Empty;
						gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
						break;
		// After a won party level, the hats menu opens instead, since buying a hat there starts
		// the party.
		case "GameOver": if(isParty && levelWon) {
							gameObject.BroadcastMessage("ShowMenu", "Hats", SendMessageOptions.DontRequireReceiver);
							elvoniaTools.BannerAdHide();
						} else {
							elvoniaTools.state = "gameOver";
							gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
							elvoniaTools.InterstitialShow();
							AddAchievements();
						}
						break;
			
		case "Music":	elvoniaTools.MusicToggle();
						break;
		
		case "Share":	break;
			
		}
	}
	
	void ButtonReady() {
		buttonReady = true;
		lastButton = string.Empty;
	}
		
	/// <summary>
	/// Cancels the pending Splash invoke so the title is not shown twice.
	/// </summary>
	void ShowTitle() {
		CancelInvoke("ShowTitle");
		gameObject.BroadcastMessage("ShowMenu", "Title", SendMessageOptions.DontRequireReceiver);
	}
	void ResetGameDelayed() {
		elvoniaTools.ResetGame();
	}
	/// <summary>
	/// Forwards to the scene objects; either one may be absent in a given scene.
	/// </summary>
	void RefreshDisplay() {
		if(levelGO) levelGO.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		if(sceneryGO) sceneryGO.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// Starting lives: 0 below level 7, 2 from level 7, 3 from 13, and 4 from 18. The -1000 call
	/// brings lives to zero before the new count is added.
	/// </summary>
	void ResetGame() {
		gameObject.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		if(levelGO) levelGO.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		if(sceneryGO) sceneryGO.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		
		elvoniaTools.startLives = 0;
		if(elvoniaTools.level >= 7) elvoniaTools.startLives = 2;
		if(elvoniaTools.level >= 13) elvoniaTools.startLives = 3;
		if(elvoniaTools.level >= 18) elvoniaTools.startLives = 4;
		
		elvoniaTools.AddLives(-1000);
		elvoniaTools.AddLives(elvoniaTools.startLives);
		
		elvoniaTools.clockStart = 0;
		
		// A clockStart of 0 (below level 5) means no countdown. Otherwise it is 80, plus 10 each
		// at levels 8, 14 and 19, which gives 110 from level 19 on.
		if(elvoniaTools.level >= 5) elvoniaTools.clockStart = 80;
		if(elvoniaTools.level >= 8) elvoniaTools.clockStart += 10;
		if(elvoniaTools.level >= 14) elvoniaTools.clockStart += 10;
		if(elvoniaTools.level >= 19) elvoniaTools.clockStart += 10;
		// Cancelling first keeps only one repeating countdown active.
		CancelInvoke("UpdateClock");
		elvoniaTools.ResetClock();
		InvokeRepeating("UpdateClock", 1, 1);
		
	}
	/// <summary>
	/// Ticks once per second while the state is "playing" and the clock is enabled. At zero it
	/// stops and broadcasts PlayerAttacked; during the last five seconds it plays the clock sound.
	/// </summary>
	void UpdateClock() {
		if(elvoniaTools.state != "playing") return;
		if(elvoniaTools.clockStart == 0) return;
		elvoniaTools.AddClock(-1);
		
		if(elvoniaTools.clock <= 0) {
			CancelInvoke("UpdateClock");
			gameObject.BroadcastMessage("PlayerAttacked", SendMessageOptions.DontRequireReceiver);
			
		} else {
			if(elvoniaTools.clock <= 5) elvoniaTools.PlaySound(clockSound);
		}
	}
	
	void StartGame() {
		gameObject.BroadcastMessage("ShowMenu", "Game", SendMessageOptions.DontRequireReceiver);
		elvoniaTools.AddClock(0);
		elvoniaTools.AddScore(0);
		elvoniaTools.AddLives(0);
	}
	
	/// <summary>
	/// Does nothing while a game is in play. Otherwise it resets, waits 0.1 s of real time, and
	/// starts again.
	/// </summary>
	IEnumerator QuickRestartCR() {
		if(elvoniaTools.state == "playing") yield break;
			
		elvoniaTools.ResetGame();
		
		float done = Time.realtimeSinceStartup + 0.1f;
		while (Time.realtimeSinceStartup < done) { yield return null; }
		
		elvoniaTools.StartGame();
	}
	
	/// <summary>
	/// Loss path. With levelBonus at 0 no clock bonus is paid, and clearing lastButton lets the
	/// final "GameOver" press through.
	/// </summary>
	void GameOver() {
		lastButton = string.Empty;
		
		levelBonus = 0;
		elvoniaTools.PlayMusic(null);

		StartCoroutine("LevelBonusCR");
	}
}
