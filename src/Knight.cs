/*
 * Drives menus, level loading and end-of-round scoring, keeping one object alive across scene
 * loads and holding most shared state on the ElvoniaTools instance found in Awake. Button names
 * arrive in ButtonClicked, which debounces them and maps each one to a menu broadcast, a level
 * load or a call into ElvoniaTools. Level loads go through FadeAndLoadLevelCR, and
 * OnLevelWasLoaded then looks up the Level and Scenery objects again and resets lives. After a win
 * or a game over, LevelBonusCR turns the remaining clock and lives into score, drains score into
 * XP, and ends with either a level-up award or the GameOver button path.
 */
using UnityEngine;
using System;
using System.Collections;

public class Knight : MonoBehaviour {
	/// <summary>
	/// Shared game state and services; every method below relies on Awake having found it, because
	/// Awake destroys this object otherwise.
	/// </summary>
	private ElvoniaTools elvoniaTools;
	public AudioClip startSound; 
	public AudioClip bonusSound; 
	public AudioClip clockSound; 
	public AudioClip unlockItemSound; 
	public AudioClip lifeBonusSound; 
	public AudioClip abortGame; 
	public AudioClip buySound;

	public int cheatLevel = 1;
	/// <summary>
	/// Scene name suffixes that are appended to elvoniaTools.gameName to build scene names; indexes
	/// 0 to 2 are used by the Level1 to Level3 buttons and items.
	/// </summary>
	public string[] levels; 
	private int[] unlockPrices;
	/// <summary>
	/// XP-per-tick percentages indexed by player level minus one; levels beyond the end of the
	/// array reuse its last entry (see SetXPLevels).
	/// </summary>
	public int[] xpMultipliers;

	private GameObject levelGO;
	private GameObject sceneryGO;

	/// <summary>
	/// Cleared for half a real second after each accepted click by ButtonReadyCR, so ButtonClicked
	/// ignores every press during that window.
	/// </summary>
	private bool buttonReady = true; 
	/// <summary>
	/// Lets the first Restart on level 0 show the Start menu without reloading the scene; it is
	/// cleared after that first use.
	/// </summary>
	private bool firstRun = true;
	
	/// <summary>
	/// Index into levels of the current stage; LoadNextLevel advances it, and the level buttons and
	/// items set it directly.
	/// </summary>
	private int levelID = 0;
	/// <summary>
	/// Seconds left on the clock when the level was won; LevelBonusCR pays them out one per tick.
	/// GameOver sets it to zero so that no clock bonus is paid.
	/// </summary>
	private int levelBonus = 0;
	private bool levelWon = false;
	/// <summary>
	/// Name of the last accepted button; a repeat of the same name is ignored until ButtonReadyCR,
	/// ResetLastButton or GameOver clears it.
	/// </summary>
	private String lastButton = String.Empty;
	
	/// <summary>
	/// Together with levelWon, this switches Title, GameOver, hat buying and scene reloads onto the
	/// party path.
	/// </summary>
	private bool isParty = false;
	
	
	void Awake () { 
		//this resets the game when we restart App (since object will be NULLED when App is closed)
		DontDestroyOnLoad (this.transform.gameObject);
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		// Without ElvoniaTools the game was not started from the menu scene, so the splash scene
		// is loaded and this object removed before any other setup touches the missing reference.
		if (elvoniaTools == null) {
			//if game is not started from the main MENU scene, we return back to it
			Application.LoadLevel(Application.loadedLevelName + "Splash"); 
			DestroyImmediate (this.gameObject);
			return;
		}
		
		unlockPrices = new int[levels.Length];
		// if you want to skip splash add a 0.0f time or less here
		Invoke("ShowSplash", 0.5f);
		
		elvoniaTools.OrientationInit(true, false);

		// Clears lastButton every two seconds, starting two seconds after Awake, in addition to
		// the clearing done by ButtonReadyCR.
		InvokeRepeating("ResetLastButton", 2.0f, 2.0f);
	}

	private void ShowSplash() {
		// Loads the scene for the current levelID (0 on first start) behind the Title menu fade.
		StartCoroutine( FadeAndLoadLevelCR(elvoniaTools.gameName + levels[levelID], "Title") );
	}
	
	/// <summary>
	/// Asks the menu components to fade in the named menu and waits one real second so the fade can
	/// show, then loads the scene and waits another 0.1 second. Because the waits use
	/// realtimeSinceStartup, they still end when Time.timeScale is zero.
	/// </summary>
	private IEnumerator FadeAndLoadLevelCR(string levelName, string menuName) {
		gameObject.BroadcastMessage("ShowMenuFade", menuName, SendMessageOptions.DontRequireReceiver);
		float done = Time.realtimeSinceStartup + 1.0f;
		while( Time.realtimeSinceStartup < done ) { yield return null; }
		Application.LoadLevel(levelName);
		done = Time.realtimeSinceStartup + 0.1f;
		while( Time.realtimeSinceStartup < done ) { yield return null; }
	}
	
	/// <summary>
	/// Unlike FadeAndLoadLevelCR, this loads the party scene at once without a wait, and it also
	/// hides the banner ad.
	/// </summary>
	private void StartParty() {
		gameObject.BroadcastMessage("ShowMenuFade", "Party", SendMessageOptions.DontRequireReceiver);
		Application.LoadLevel("HalloweeenParty");
		elvoniaTools.BannerAdHide();
	}
	
	/// <summary>
	/// First step of a purchase. A price of 0 means the item is free or already owned, so it goes
	/// straight to BuyItem. An affordable price is stored in confirmBuy so the display can show a
	/// prompt that BuyYes or BuyNo answers. An unaffordable price only plays abortGame.
	/// </summary>
	private void CheckItem( String itemID ) {
		int itemPrice = elvoniaTools.GetItemPrice( itemID );
		if( itemPrice==0 ) {
			BuyItem(itemID);
		} else {
			// show confirm buy menu
			if( itemPrice <= elvoniaTools.currency) {
				elvoniaTools.confirmBuy = itemID;
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
			} else {
				if (abortGame) elvoniaTools.PlaySound(abortGame);
			}
		}
	}
	
	/// <summary>
	/// Clears any pending confirmation, then charges for the item and marks it owned by setting its
	/// price to 0. For example, with 12 coins and a price of 5, currency drops to 7 and every later
	/// call treats the item as free. Afterwards, hat items are equipped and the Level1 to Level3
	/// items load their level.
	/// </summary>
	private void BuyItem( String itemID ) {
		elvoniaTools.confirmBuy = String.Empty;
		gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		int itemPrice = elvoniaTools.GetItemPrice( itemID );
		if( itemPrice==0 ) {
			//item is free or already bought (dont need to buy it), proceed
		} else {
			//item is paid for - check if we have enough money then charge us
			if( itemPrice <= elvoniaTools.currency) {
				if (buySound) elvoniaTools.PlaySound(buySound); 
				elvoniaTools.AddCurrency(-itemPrice);
				// A price of 0 is the owned marker that CheckItem and the branch above test for.
				elvoniaTools.SetItemPrice( itemID, 0 );
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
			} else {
				if (abortGame) elvoniaTools.PlaySound(abortGame);
				// Returning here stops an unaffordable item from being equipped or loaded further
				// down.
				return;
			}
		}
		
		// Any ID that contains hats_ counts as a hat. When a won party round is pending, the party
		// scene is started before the hat is swapped in.
		if( itemID.IndexOf( "hats_" ) != -1 )  {
			if (isParty && levelWon) StartParty();
			gameObject.BroadcastMessage("SwapHatWithEffect", itemID, SendMessageOptions.DontRequireReceiver);
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		}
		
		// check for special items (like level appearence)
		switch( itemID ) {
		case "Level1" :
			levelID = 0;
			LoadGameLevel( levelID );
			break;
		case "Level2" :
			levelID = 1;
			LoadGameLevel( levelID );
			break;
		case "Level3" :
			levelID = 2;
			LoadGameLevel( levelID );
			break;
		}
	}
	
	private void ResetLastButton() {
		lastButton = String.Empty;
	}
	
	/// <summary>
	/// Ignores an index past the end of levels. Otherwise it stores the index as scoreID, so scores
	/// are kept per level, and starts the fade and load with the Start menu.
	/// </summary>
	private void LoadGameLevel( int levelID ) {
		if(levels.Length  > levelID){
			elvoniaTools.scoreID = levelID; 	// store level index for scores 
			StartCoroutine( FadeAndLoadLevelCR(elvoniaTools.gameName + levels[levelID], "Start") ); 
		}
	}
	
	/// <summary>
	/// Called by Unity after each scene load. Level and Scenery are looked up again because the
	/// previous scene's objects are gone; ResetGame and RefreshDisplay null-check them in case a
	/// scene lacks them.
	/// </summary>
	void OnLevelWasLoaded () {
		levelGO = GameObject.Find("Level");
		sceneryGO = GameObject.Find("Scenery");
		// After a won party round, only the clock, the invoke and the state are reset and play
		// continues. Otherwise the bonus and the win flag are cleared and a full ResetGame runs.
		if (isParty && levelWon) {
			// just finished a game, flip from WIN to click HATS!
			isParty = false;
			levelWon = false;
			gameObject.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
			elvoniaTools.clockStart = 0;
			CancelInvoke("UpdateClock");
			elvoniaTools.state = "playing";
		} else {
			levelBonus = 0;
			levelWon = false;
			// The start sound plays only in scenes whose name contains Level, not in menu scenes.
			if (Application.loadedLevelName.IndexOf( "Level" ) != -1) {
				if (startSound) elvoniaTools.PlaySound(startSound);
			}
			ResetGame();
		}
	}
	
	/// <summary>
	/// Records the remaining clock as the bonus before the music stops and the tally starts. It
	/// also forwards LevelWon to the level and scenery objects without a null check, so both must
	/// exist in the scene.
	/// </summary>
	private void LevelWon() {
		levelWon = true;
		levelBonus = elvoniaTools.clock;
		elvoniaTools.PlayMusic(null);	// stop music
		StartCoroutine("LevelBonusCR");
		levelGO.BroadcastMessage("LevelWon", SendMessageOptions.DontRequireReceiver);
		sceneryGO.BroadcastMessage("LevelWon", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Converts the current level's percentage into a per-tick XP amount. For example, with
	/// xpMultipliers {100, 80}, a level 2 player gets 0.8, and a level 5 player also gets 0.8
	/// because 5 is past the array length and the last entry is used.
	/// </summary>
	private void SetXPLevels() {
		// add a new level/multiplier after constructing more levels
		if( elvoniaTools.level > xpMultipliers.Length ) {
			elvoniaTools.xpMult = xpMultipliers[xpMultipliers.Length-1] / 100.0f;
		} else {
			elvoniaTools.xpMult = xpMultipliers[elvoniaTools.level-1] / 100.0f;
		}
	}

	private void AddAchievements() {
		// Achievements are sent only on the google platform. Each call resends every threshold at
		// or below the current level, so level 16 sends the 5, 9 and 15 achievements.
		if( elvoniaTools.platform == "google" ) {
			if( elvoniaTools.level >= 5 ) {
				elvoniaTools.SocialAddAchievement( "ACHIEVEMENT_ID_LEVEL_5" ); 
			}
			if( elvoniaTools.level >= 9 ) {
				elvoniaTools.SocialAddAchievement( "ACHIEVEMENT_ID_LEVEL_9" ); 
			}
			if( elvoniaTools.level >= 15 ) {
				elvoniaTools.SocialAddAchievement( "ACHIEVEMENT_ID_LEVEL_15" ); 
			}
			if( elvoniaTools.level >= 17 ) {
				elvoniaTools.SocialAddAchievement( "ACHIEVEMENT_ID_LEVEL_17" ); 
			}
			if( elvoniaTools.level >= 20 ) {
				elvoniaTools.SocialAddAchievement( "ACHIEVEMENT_ID_LEVEL_20" ); 
			}
		}
	}
	
	/// <summary>
	/// Runs the end-of-round tally as steps timed in real seconds. After a win it pauses three
	/// seconds, then removes one clock second every 0.1 second, each worth level/2 points clamped
	/// to 3..10. For example, a level 8 player with 12 seconds left gets 12 ticks of 4 points, 48
	/// in all. Life bonuses and the XP drain follow. When GameOver starts this coroutine,
	/// levelBonus is 0, so the clock loop is skipped.
	/// </summary>
	private IEnumerator LevelBonusCR() {
		if (levelWon) {
			float done = Time.realtimeSinceStartup + 3.0f;
			while(Time.realtimeSinceStartup < done) { yield return null; }
		}
		int bonusCounter = levelBonus;
		for( int tm = 0; tm < levelBonus; tm++) {
			float done = Time.realtimeSinceStartup + 0.1f;
			while(Time.realtimeSinceStartup < done) { yield return null; }
			elvoniaTools.AddClock(-1);
			elvoniaTools.AddScore(Mathf.Clamp(elvoniaTools.level/2.0f, 3, 10));
			elvoniaTools.PlaySound(bonusSound);
		}
		
		float done2 = Time.realtimeSinceStartup + 0.5f;
		while(Time.realtimeSinceStartup < done2) { yield return null; }
		
		// Life bonuses apply only in modes that have starting lives. The loop starts at 1, so one
		// life is kept: with 3 lives, two are cashed in, each for 10 ticks of 5 points, 100 points
		// in all.
		if( elvoniaTools.startLives>0 ) {
			int livesBonus = elvoniaTools.lives;
			for( int lv=1; lv<livesBonus;lv++) {
				elvoniaTools.PlaySound(lifeBonusSound);
				elvoniaTools.AddLives(-1);
				for( int tm = 0; tm < 10; tm++) {
					float done = Time.realtimeSinceStartup + 0.1f;
					while(Time.realtimeSinceStartup < done) { yield return null; }
					elvoniaTools.AddScore(5);
					elvoniaTools.PlaySound(bonusSound);
				}
				float done3 = Time.realtimeSinceStartup + 0.5f;
				while(Time.realtimeSinceStartup < done3) { yield return null; }
			}
		}
		
		// finalScore keeps the tallied score so it can be restored after the XP drain below lowers
		// the displayed score.
		float finalScore = elvoniaTools.score;
		float xpCounter = finalScore;
		if( xpCounter>0 ) {
			gameObject.BroadcastMessage("ShowMenu", "AwardXP", SendMessageOptions.DontRequireReceiver);
			float done5 = Time.realtimeSinceStartup + 1.0f;
			while(Time.realtimeSinceStartup < done5) { yield return null; }
		}
		
		elvoniaTools.ResetHUD();
		elvoniaTools.AddScore(0.0f);
		elvoniaTools.BannerAdShow(false);
		// SaveScores runs before the drain below starts lowering elvoniaTools.score.
		elvoniaTools.SaveScores();
		int lastLevel = elvoniaTools.level;
		SetXPLevels();
		// Moves score into XP by xpMult every 0.05 second. With 48 points and an xpMult of 0.8,
		// this takes 60 steps, about three seconds. The loop stops only once xpCounter is 0 or
		// less, so the last step can overshoot.
		while( xpCounter>0 ) {
			float done = Time.realtimeSinceStartup + 0.05f;
			while(Time.realtimeSinceStartup < done) { yield return null; }
			xpCounter -= elvoniaTools.xpMult;
			elvoniaTools.AddXP(elvoniaTools.xpMult);
			elvoniaTools.AddScore(-elvoniaTools.xpMult);
		}
		elvoniaTools.AddScore(-100f);
		elvoniaTools.XPDone();
		
		float done4 = Time.realtimeSinceStartup + 1.0f;
		while(Time.realtimeSinceStartup < done4) { yield return null; }
		// Puts back the full tallied score that the drain and the -100 adjustment lowered.
		elvoniaTools.score = finalScore;
			
		// levelledUp is read and cleared here. Reaching levels 3, 12 and 20 also grants coins, and
		// level 3 shows the street-change hint. Without a level-up, the round ends through the
		// GameOver button path.
		if( elvoniaTools.levelledUp ) {
			elvoniaTools.levelledUp = false;
			if( elvoniaTools.level==3 ) { // hats
				elvoniaTools.AddCurrency(5); // $5 in coins for HATS!
				elvoniaTools.ChangeHint( "HintChangeStreet" );
			}
			if( elvoniaTools.level==12 ) {
				elvoniaTools.AddCurrency(10);
			}
			if( elvoniaTools.level==20 ) {
				elvoniaTools.AddCurrency(10);
			}
			gameObject.BroadcastMessage("ShowMenu", "AwardItem", SendMessageOptions.DontRequireReceiver);
			if (unlockItemSound) elvoniaTools.PlaySound(unlockItemSound);
			
			float done = Time.realtimeSinceStartup + 0.75f;
			while(Time.realtimeSinceStartup < done) { yield return null; }
			gameObject.BroadcastMessage("ShowItem", SendMessageOptions.DontRequireReceiver);
		} else {
			// NOT leveled up - so awrd XP (and we are done)
			ButtonClicked("GameOver");
		}
	}

	private void LoadNextLevel() {
		levelID++;
		if( levelID >= levels.Length ) {
			// you ae done!
			// Back on the last level, so Restart replays it.
			levelID = levels.Length - 1;
			gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
		} else {
			LoadGameLevel( levelID );
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Blocks all buttons for half a real second, then also clears lastButton so that the same
	/// button can be pressed again.
	/// </summary>
	private IEnumerator ButtonReadyCR() {
		buttonReady = false;
		float done = Time.realtimeSinceStartup + 0.5f;
	 	while(Time.realtimeSinceStartup < done) { yield return null; }
		buttonReady = true;
		lastButton = String.Empty;
	}
	
	/// <summary>
	/// Handles each button by name after two filters: nothing is accepted while buttonReady is
	/// false, and a name equal to the last accepted one is ignored. Every accepted press resets the
	/// HUD before it is dispatched.
	/// </summary>
	private void ButtonClicked (String thisButton) {
		if( !buttonReady ) return;
		if( lastButton==thisButton ) return;
		elvoniaTools.ResetHUD();
		lastButton = thisButton;

		StartCoroutine ("ButtonReadyCR");	// limit deboucing to once every half a sec
		
		switch (thisButton) {
		case "Splash":
			gameObject.BroadcastMessage("ShowMenu", thisButton, SendMessageOptions.DontRequireReceiver);
			// The Title menu follows after three seconds, unless a Title press calls ShowTitle
			// sooner; ShowTitle cancels this pending call.
			Invoke ("ShowTitle", 3f);
			break;
		case "Title":
			if (isParty && levelWon)  {
				// NO splash in game mode!
				StartParty();
			} else {
				ShowTitle ();
			}
			break;
		case "PromoClose":
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
			break;
		case "Start":
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
			break;
		case "Restart":
			if (firstRun && levelID==0 )  {
				// NO splash in game mode!
				firstRun = false;
				gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
			} else {
				gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
				LoadGameLevel(levelID);
			}
			break;
		case "Level1":
			levelID = 0;
			gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
			LoadGameLevel(levelID);
			break;
		case "Level2":
			levelID = 1;
			gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
			LoadGameLevel(levelID);
			break;
		case "Level3":
			levelID = 2;
			gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
			LoadGameLevel(levelID);
			break;
		case "Tap":
			elvoniaTools.StartGame();
			break;
		case "CheatToggle":
			elvoniaTools.cheatsOn = !elvoniaTools.cheatsOn;
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
			break;
		case "CheatLevelUp":
			// Cheat level steps are kept within 1 to 20 and reset XP, then SetXPLevels recomputes
			// the rate for the new level.
			elvoniaTools.level = Mathf.Clamp(elvoniaTools.level + 1, 1, 20);
			elvoniaTools.xp = 0;
			elvoniaTools.ClearAndSavePrefs();
			SetXPLevels();
			break;
		case "CheatCoinsLess":
			elvoniaTools.AddCurrency(-10);
			elvoniaTools.PlaySound(abortGame);
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);	
			break;
		case "CheatCoinsAdd":
			elvoniaTools.AddCurrency(10);
			elvoniaTools.PlaySound(buySound);
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);	
			break;
		case "CheatLevelDown":
			elvoniaTools.level = Mathf.Clamp(elvoniaTools.level - 1, 1, 20);
			elvoniaTools.xp = 0;
			elvoniaTools.ClearAndSavePrefs();
			SetXPLevels();
			break;
		case "CheatWin":
			elvoniaTools.PauseGame(false);
			SetXPLevels();
			elvoniaTools.CheatWin();
			break;
		case "CheatRestart":
			elvoniaTools.PauseGame(false);
			elvoniaTools.ClearAndSavePrefs();
			gameObject.BroadcastMessage("ShowMenuFade", "Start", SendMessageOptions.DontRequireReceiver);
			LoadGameLevel(levelID);
			// elvoniaTools.ResetGame runs 0.1 second from now, while the one-second wait before
			// the scene load is still running.
			Invoke ("ResetGameDelayed", 0.1f);
			break;
		case "CheatReset":
			elvoniaTools.level = 1;
			elvoniaTools.xp = 0;
			elvoniaTools.ClearAndSavePrefs();
			SetXPLevels();
			elvoniaTools.PauseGame(false);
			break;
		case "Cheats":	
			// Holding the device upside down, or holding the C key, opens the cheat menu; any
			// other press of this button opens MoreGames instead.
			if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown || Input.GetKey(KeyCode.C)) {
				elvoniaTools.cheatsOn = true;
				gameObject.BroadcastMessage("ShowMenu", "Cheats", SendMessageOptions.DontRequireReceiver);
			} else {
				elvoniaTools.MoreGames();
			}
			break;
		case "MoreGames":	
			elvoniaTools.MoreGames();
			break;
		case "ShowScores":
			elvoniaTools.SocialShow();
			break;
		case "Twitter":
			print ("Twitter");
			// The score is URL-escaped as part of the share text before it is appended to the
			// share address.
			String tweetText = WWW.EscapeURL("I just scored "+elvoniaTools.score+" in Zombie Jetpack, see if you can beat me! http://www.games.example/moreapps #zombiejetpack");
			print (tweetText);
			Application.OpenURL("http://twitter.com/home?status="+tweetText);
			break;
		case "Facebook":
			print ("Facebook");
			Application.OpenURL( "https://www.facebook.com/sharer/sharer.php?u=http%3A%2F%2Fgames.example/moreapps" );
			break;
		case "Apple":
			elvoniaTools.VistURL("http://games.example/ios/h");
			break;
		case "Amazon":
			elvoniaTools.VistURL("http://games.example/amazon/h");
			break;
		case "Google":
			elvoniaTools.VistURL("http://games.example/android/h");
			break;
		case "AddToSite":
			elvoniaTools.VistURL( "http://www.games.example/affiliates/" );
			break;
		case "PromoGet":
			elvoniaTools.PromoGet();
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
			break;
		case "Exit":
			elvoniaTools.Exit();
			break;
		case "Resume":
			elvoniaTools.PauseGame(false);
			break;
		case "EndLevel":
			// Outside Level scenes, this shows game over directly. Inside one, it zeroes lives and
			// clock and leaves the ending to elvoniaTools.GameOver.
			if( Application.loadedLevelName.IndexOf( "Level" ) == -1 ) {
				//if NOT in a game level, show regular game over
				elvoniaTools.PauseGame(false);
				elvoniaTools.state = "gameOver";
				gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
				elvoniaTools.ShowAds();
				AddAchievements();
			} else {
				// kill the player
				elvoniaTools.PauseGame(false);
				elvoniaTools.lives = 0;
				elvoniaTools.clock = 0;
				if (abortGame) elvoniaTools.PlaySound(abortGame);
				elvoniaTools.GameOver();
			}
			break;
		case "Street":
			gameObject.BroadcastMessage("ShowMenu", "Street", SendMessageOptions.DontRequireReceiver);
			elvoniaTools.HintDone("HintChangeStreet");
			break;
		case "Hats":
			elvoniaTools.confirmBuy = String.Empty;
			gameObject.BroadcastMessage("ShowMenu", "Hats", SendMessageOptions.DontRequireReceiver);
			break;
		case "BuyYes":
			// confirmBuy holds the item chosen in CheckItem. BuyItem clears it first, and it is
			// cleared again here after BuyItem returns.
			BuyItem( elvoniaTools.confirmBuy );
			elvoniaTools.confirmBuy = String.Empty;
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);	
			break;
		case "BuyNo":
			elvoniaTools.confirmBuy = String.Empty;
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);	
			break;
		case "GameOver":
			// In a won party round, the Hats menu replaces the game over screen, so the player can
			// pick a hat next.
			if (isParty && levelWon) {
				// NO splash in game mode!
				gameObject.BroadcastMessage("ShowMenu", "Hats", SendMessageOptions.DontRequireReceiver);
				elvoniaTools.BannerAdHide();
			} else {
				elvoniaTools.state = "gameOver";
				gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
				elvoniaTools.InterstitialShow();
				AddAchievements();
			}
			break;
		case "Music":
			elvoniaTools.MusicToggle();
			break;
		case "Share":
			break;
		}
	}
	
	private void ButtonReady () {
		buttonReady = true;
		lastButton = String.Empty;
	}
	
	private void ShowTitle () {
		CancelInvoke("ShowTitle");
		gameObject.BroadcastMessage("ShowMenu", "Title", SendMessageOptions.DontRequireReceiver);
	}
	
	private void ResetGameDelayed () {
		elvoniaTools.ResetGame();
	}

	private void RefreshDisplay() {
		if (levelGO) levelGO.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		if (sceneryGO) sceneryGO.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Resets this object's children, the level and the scenery, then sets starting lives by level:
	/// 0 below 7, 2 from 7, 3 from 13 and 4 from 18. The -1000 add clears any lives left over from
	/// the last round before startLives is added, for example 3 lives at level 15.
	/// </summary>
	private void ResetGame() {
		gameObject.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		if (levelGO) levelGO.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		if (sceneryGO) sceneryGO.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
			elvoniaTools.startLives = 0;
		if( elvoniaTools.level >= 7 ) elvoniaTools.startLives = 2;
		if( elvoniaTools.level >= 13 ) elvoniaTools.startLives = 3;
		if( elvoniaTools.level >= 18 ) elvoniaTools.startLives = 4;
		elvoniaTools.AddLives(-1000);
		elvoniaTools.AddLives(elvoniaTools.startLives);
	}
	
	private void StartGame () {
		gameObject.BroadcastMessage("ShowMenu", "Game", SendMessageOptions.DontRequireReceiver);
		elvoniaTools.AddClock(0);
		elvoniaTools.AddScore(0f);
		elvoniaTools.AddLives(0);
	}
	
	/// <summary>
	/// Does nothing while a game is already playing; otherwise it resets the game, waits 0.1 real
	/// second and starts a new game.
	/// </summary>
	private IEnumerator QuickRestartCR() {
		if( elvoniaTools.state == "playing" ) yield break;
		elvoniaTools.ResetGame();
		float done = Time.realtimeSinceStartup + 0.1f;
		while(Time.realtimeSinceStartup < done) { yield return null; }
		elvoniaTools.StartGame();
	}
	
	/// <summary>
	/// Zeroing levelBonus makes LevelBonusCR skip the clock payout. Clearing lastButton keeps the
	/// GameOver call at the end of the tally from being filtered as a repeat.
	/// </summary>
	private void GameOver() {
		lastButton = String.Empty;
		levelBonus = 0;
		elvoniaTools.PlayMusic(null);	// stop music
		StartCoroutine("LevelBonusCR");
	}
}
