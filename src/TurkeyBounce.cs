/*
 * Runs the game's menus, level loading, shop and end-of-round rewards as one object that survives
 * scene loads and shares all game data through a single ElvoniaTools instance. Most work is done
 * by BroadcastMessage to this object's children and to the scene's Level and Scenery objects,
 * which OnLevelWasLoaded looks up again after every load; DontRequireReceiver lets a missing
 * handler pass silently. UI presses arrive as names in ButtonClicked, which filters out repeated
 * presses and then opens menus, loads levels, buys items or runs cheats. A win goes through
 * LevelWon and a loss through GameOver, and both run LevelBonusCR, which turns score into XP and
 * then shows either an item award or the game over menu. Timed steps are coroutines that wait on
 * realtimeSinceStartup, so their delays do not depend on Time.timeScale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurkeyBounce : MonoBehaviour
{
	/// <summary>
	/// Found once in Awake. Every other method uses it without a null check, because Awake destroys
	/// this object when no instance exists.
	/// </summary>
	private ElvoniaTools elvoniaTools;
	
	public AudioClip gameMusic;
	public AudioClip[] startSounds;
	public AudioClip bonusSound;
	public AudioClip clockSound;
	public AudioClip unlockItemSound;
	public AudioClip lifeBonusSound;
	public AudioClip abortGame;
	public AudioClip buySound;
	public AudioClip explodeSound;
	
	public int cheatLevel;
	public string[] levels;
	private int[] unlockPrices;
	/// <summary>
	/// Percent values, one per player level from level 1. SetXPLevels divides by 100, so an entry
	/// of 150 gives an XP step of 1.5 per tick. Awake uses the array length as the level cap.
	/// </summary>
	public int[] xpMultipliers;
	public string[] sayings;
	
	// game variables
	private GameObject levelGO;
	private GameObject sceneryGO;
	/// <summary>
	/// Index into levels. LoadNextLevel advances it and the Level buttons set it directly. It keeps
	/// its value across scene loads because this object is not destroyed.
	/// </summary>
	private int levelID;
	private int levelBonus;
	/// <summary>
	/// Set by LevelWon and cleared on each scene load. BuyItem opens the party scene from a hat
	/// only when this and isParty are both true.
	/// </summary>
	private bool levelWon;
	private bool isParty = false;
	/// <summary>
	/// Chooses which DoShare variant runs. The Share and ShareLogo buttons set it just before they
	/// start the coroutine.
	/// </summary>
	private bool showLogo = false;
	
	/// <summary>
	/// buttonReady and lastButton together filter presses in ButtonClicked. Any accepted press
	/// starts a half-second lockout. The same name is refused again until lastButton is cleared by
	/// ButtonReadyCR, by ResetLastButton every 2 s, or by GameOver.
	/// </summary>
	private bool buttonReady = true;
	/// <summary>
	/// True until the first Restart on level 0. While it is true, a scene load only starts music
	/// and frames the intro camera instead of playing the house sequence.
	/// </summary>
	private bool firstRun = true;
	private string lastButton = string.Empty;

	void Awake ()
	{
		// Keeps this controller, its children and its running coroutines alive through
		// Application.LoadLevel.
		DontDestroyOnLoad(transform.gameObject);

		// Without a ElvoniaTools in the scene, the splash scene for this scene name is loaded and
		// this object is destroyed at once. The early return keeps the rest of Awake from touching
		// the null reference.
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		if (elvoniaTools == null) {
			Application.LoadLevel(Application.loadedLevelName + "Splash");
			DestroyImmediate(gameObject);
			return;
		}
		
		unlockPrices = new int[levels.Length];
		
		// The level cap is the number of XP multipliers, so SetXPLevels has an entry for every
		// level up to the cap.
		elvoniaTools.maxLevels = xpMultipliers.Length;
		
		// ShowSplash runs 0.5 s later and loads the first level under the Title menu.
		Invoke("ShowSplash", 0.5f);
		elvoniaTools.OrientationInit(true, false);
		// Clears lastButton every 2 s, starting 2 s from now. A repeat press of one button is
		// therefore accepted again within 2 seconds at most.
		InvokeRepeating("ResetLastButton", 2f, 2f);
	}
	
	void ShowSplash ()
	{
		// A scene name is gameName followed by the level entry. levelID is still 0 here, so this
		// loads the first level.
		StartCoroutine(FadeAndLoadLevelCR(elvoniaTools.gameName + levels[levelID], "Title"));
	}
	
	/// <summary>
	/// Tells the menus to fade to menuName and waits one real-time second for the fade. It then
	/// loads the scene and waits another 0.1 s. OnLevelWasLoaded runs in between and binds the new
	/// scene's objects.
	/// </summary>
	IEnumerator FadeAndLoadLevelCR(string levelName, string menuName)
	{
		gameObject.BroadcastMessage("ShowMenuFade", menuName, SendMessageOptions.DontRequireReceiver);

		float done = Time.realtimeSinceStartup + 1f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		
		Application.LoadLevel(levelName);

		done = Time.realtimeSinceStartup + 0.1f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Fades to the Party menu and changes scene at once, without the one-second wait used by
	/// FadeAndLoadLevelCR, then hides the banner ad.
	/// </summary>
	void StartParty ()
	{
		gameObject.BroadcastMessage("ShowMenuFade", "Party", SendMessageOptions.DontRequireReceiver);
		
		Application.LoadLevel("HalloweeenParty");
		elvoniaTools.BannerAdHide();
	}
	
	/// <summary>
	/// First step of a purchase. For upgrade items the camera frames the building being upgraded. A
	/// priced item the player can afford is stored in confirmBuy for the BuyYes or BuyNo prompt. An
	/// item the player cannot afford plays the abort sound. An item priced 0 goes straight to
	/// BuyItem.
	/// </summary>
	void CheckItem (string itemID)
	{
		// Ids are matched by substring at any position. An id that contains several building names
		// runs each matching branch, and the last one sets the camera.
		if (itemID.IndexOf("upgrade_") != -1) {
			if (itemID.IndexOf("truck") != -1) {
				BroadcastMessage("CameraFocus", new Vector3(-4.3f, 1f, -10f), SendMessageOptions.DontRequireReceiver);
				// Landscape means width greater than height. A square screen gets the portrait
				// size, which is wider for the truck.
				if (Screen.width > Screen.height) {
					BroadcastMessage("CameraSize", 6f, SendMessageOptions.DontRequireReceiver);
				} else {
					BroadcastMessage("CameraSize", 10f, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			if (itemID.IndexOf("house") != -1) {
				BroadcastMessage("CameraFocus", new Vector3(-12.7f, 1f, -10f), SendMessageOptions.DontRequireReceiver);
				if (Screen.width > Screen.height) {
					BroadcastMessage("CameraSize", 6f, SendMessageOptions.DontRequireReceiver);
				} else {
					BroadcastMessage("CameraSize", 7f, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			if (itemID.IndexOf("watertank") != -1) {
				BroadcastMessage("CameraFocus", new Vector3(-18.5f, 1f, -10f), SendMessageOptions.DontRequireReceiver);
				BroadcastMessage("CameraSize", 6f, SendMessageOptions.DontRequireReceiver);
			}
			
			if (itemID.IndexOf("windmill") != -1) {
				BroadcastMessage("CameraFocus", new Vector3(-22.6f, 3f, -10f), SendMessageOptions.DontRequireReceiver);
				BroadcastMessage("CameraSize", 6f, SendMessageOptions.DontRequireReceiver);
			}
		}

		int price = elvoniaTools.GetItemPrice(itemID);
		if (price != 0) {
			if (price <= elvoniaTools.currency) {
				elvoniaTools.confirmBuy = itemID;
				DoRefreshDisplay();
			} else {
				if (abortGame) {
					elvoniaTools.PlaySound(abortGame);
				}
				return;
			}
		} else {
			BuyItem(itemID);
		}
	}

	/// <summary>
	/// Completes a purchase. confirmBuy is cleared first so the prompt closes whatever the outcome.
	/// A nonzero price is checked again against currency and deducted, then set to 0, which makes
	/// later calls treat the item as already owned. An item already at price 0 costs nothing and
	/// leaves upgrade false.
	/// </summary>
	void BuyItem (string itemID)
	{
		bool upgrade = false;
		elvoniaTools.confirmBuy = string.Empty;
		gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);

		int price = elvoniaTools.GetItemPrice(itemID);
		if (price != 0) {
			if (price <= elvoniaTools.currency) {
				if (buySound) {
					elvoniaTools.PlaySound(buySound);
				}

				elvoniaTools.AddCurrency(-price);
				elvoniaTools.SetItemPrice(itemID, 0);
				DoRefreshDisplay();
				upgrade = true;
			} else {
				if (abortGame) {
					elvoniaTools.PlaySound(abortGame);
				}
				return;
			}
		}
		
		// A hat is put on every time this runs, whether it was just bought or was already owned.
		if (itemID.IndexOf("hats_") != -1) {
			if (isParty && levelWon) {
				StartParty();
			}
			gameObject.BroadcastMessage("SwapHatWithEffect", itemID, SendMessageOptions.DontRequireReceiver);
			gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		}
		
		// The upgrade reveal plays only for an upgrade paid for in this call, not when an owned
		// upgrade is selected again.
		if (itemID.IndexOf("upgrade_") != -1 && upgrade) {
			StartCoroutine("ShowUpgrade");
		}
	}
	
	/// <summary>
	/// Stops the music and opens the award menu after 0.5 s. After another 0.5 s it plays the
	/// explosion and tells the scenery to update the upgrade. After a final 0.5 s it plays the
	/// unlock sound and reports achievements.
	/// </summary>
	IEnumerator ShowUpgrade ()
	{
		elvoniaTools.PlayMusic(null);

		float done = Time.realtimeSinceStartup + 0.5f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}

		gameObject.BroadcastMessage("ShowMenu", "AwardUpgrades", SendMessageOptions.DontRequireReceiver);

		done = Time.realtimeSinceStartup + 0.5f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}

		if (explodeSound) {
			elvoniaTools.PlaySound(explodeSound);
		}
		// Needs a Scenery object in the current scene, found by OnLevelWasLoaded.
		sceneryGO.BroadcastMessage("UpdateUpgrade", SendMessageOptions.DontRequireReceiver);
		done = Time.realtimeSinceStartup + 0.5f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}

		if (unlockItemSound) {
			elvoniaTools.PlaySound(unlockItemSound);
		}
		AddAchievements();
	}
	
	void ResetLastButton ()
	{
		lastButton = string.Empty;
	}
		
	/// <summary>
	/// An index past the end of levels is ignored. Otherwise the index is stored as scoreID and the
	/// level loads behind a fade to the Start menu.
	/// </summary>
	void LoadGameLevel (int levelID)
	{
		if (levels.Length > levelID) {
			elvoniaTools.scoreID = levelID;
			StartCoroutine(FadeAndLoadLevelCR(elvoniaTools.gameName + levels[levelID], "Start"));
		}
	}
	
	/// <summary>
	/// Unity calls this after every scene load. Level and Scenery are looked up by name again
	/// because the previous scene's objects are gone. Win state is then cleared and the game reset.
	/// After the first run every load plays the house sequence; before that, a load only starts
	/// music if it is new and points the camera at the intro position.
	/// </summary>
	void OnLevelWasLoaded ()
	{
		// GameObject.Find gives null when no object has that name. DoRefreshDisplay and ResetGame
		// check for this; the Scenery broadcasts elsewhere do not.
		levelGO = GameObject.Find("Level");
		sceneryGO = GameObject.Find("Scenery");
	
		levelBonus = 0;
		levelWon = false;
		
		ResetGame();

		if (!firstRun) {
			ShowHouse();
		} else {
			if (gameMusic) {
				elvoniaTools.PlayMusicIfNew(gameMusic);
			}
			BroadcastMessage("CameraFocus", new Vector3(-2f, 1f, -10f), SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void ShowHouse ()
	{
		elvoniaTools.PlayMusic(null);

		StartCoroutine("ShowHouseCR");
	}
	
	/// <summary>
	/// Timed intro of about 6 real-time seconds. It frames the house, and after 2 s starts the next
	/// scenery animation and schedules CameraOnTruck for 2 s later. After another 2 s it plays a
	/// random start sound, and after 2 more it starts the game music. StartGame can cut it short
	/// with StopCoroutine by name, which works only because ShowHouse starts it by name.
	/// </summary>
	IEnumerator ShowHouseCR ()
	{
		if (Screen.width > Screen.height) {
			BroadcastMessage("CameraFocus", new Vector3(-8f, 1f, -10f), SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("CameraSize", 3.5f, SendMessageOptions.DontRequireReceiver);
		} else {
			BroadcastMessage("CameraFocus", new Vector3(-10.4f, 0.5f, -10f), SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("CameraSize", 3.5f, SendMessageOptions.DontRequireReceiver);
		}
		
		float done = Time.realtimeSinceStartup + 2f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		
		sceneryGO.BroadcastMessage("NextAnimation", SendMessageOptions.DontRequireReceiver);
		Invoke("CameraOnTruck", 2f);

		done = Time.realtimeSinceStartup + 2f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		if (startSounds.Length > 0) {
			// The integer Random.Range leaves out its upper bound, so with 3 clips the index is 0,
			// 1 or 2.
			elvoniaTools.PlaySound(startSounds[Random.Range(0, startSounds.Length)]);
		}
		
		done = Time.realtimeSinceStartup + 2f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		
		if (gameMusic) {
			elvoniaTools.PlayMusic(gameMusic);
		}
	}
	
	/// <summary>
	/// Cancels any other pending call of itself. It moves the camera to the truck only when no
	/// round is playing, so a late call does not pull the camera away during play.
	/// </summary>
	void CameraOnTruck ()
	{
		CancelInvoke("CameraOnTruck");
		if (elvoniaTools.state != "playing") {
			BroadcastMessage("CameraFocus", new Vector3(0f, 2f, -10f), SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("CameraSize", 6f, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Entry point for a win. It records the win, stores the remaining clock, stops the music and
	/// starts the reward sequence. It then passes LevelWon on to the level and scenery objects.
	/// </summary>
	void LevelWon ()
	{
		levelWon = true;
		
		levelBonus = elvoniaTools.clock;
		elvoniaTools.PlayMusic(null);
		StartCoroutine("LevelBonusCR");
		
		levelGO.BroadcastMessage("LevelWon", SendMessageOptions.DontRequireReceiver);
		sceneryGO.BroadcastMessage("LevelWon", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Turns player level into the XP added per tick. Level n uses xpMultipliers[n-1] / 100, and
	/// any level above the array length uses the last entry. With {100, 120, 150}, level 2 gives
	/// 1.2 and level 5 gives 1.5.
	/// </summary>
	void SetXPLevels ()
	{
		if (elvoniaTools.level > xpMultipliers.Length) {
			elvoniaTools.xpMult = xpMultipliers[xpMultipliers.Length - 1] / 100f;
		} else {
			elvoniaTools.xpMult = xpMultipliers[elvoniaTools.level - 1] / 100f;
		}
	}
	
	/// <summary>
	/// Achievements are unlocked only when platform is "google", but scores and stats are posted on
	/// every platform. The thresholds are strict: a score of exactly 100 does not unlock the 100
	/// achievement.
	/// </summary>
	void AddAchievements ()
	{
		if (elvoniaTools.platform == "google") {
			if (elvoniaTools.level >= 16) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_LEVEL");
			}
			
			if (elvoniaTools.GetStat("turkey") > 1000) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_TURKEY");
			}
			
			if (elvoniaTools.GetStat("currency") > 100) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_CURRENCY");
			}
			
			if (elvoniaTools.GetStat("mega_turkey") > 100) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_MEGA_TURKEY");
			}
			
			if (elvoniaTools.GetStat("chicken") > 100) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_CHICKEN");
			}
			
			if (elvoniaTools.score > 100f) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_SCORE_100");
			}
			
			if (elvoniaTools.score > 1000f) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_SCORE_1000");
			}
			
			// The combined achievement needs all four upgrades at item level 4.
			if (elvoniaTools.GetItemLevel("upgrade_truck") == 4 &&
			    elvoniaTools.GetItemLevel("upgrade_house") == 4 &&
			    elvoniaTools.GetItemLevel("upgrade_watertank") == 4 &&
				elvoniaTools.GetItemLevel("upgrade_windmill") == 4) {
				elvoniaTools.SocialAddAchievement("ACHIEVEMENT_ID_ALL_UPGRADES");
			}
		}
		
		// The score is a float and is rounded up for the board, so 10.2 is posted as 11.
		elvoniaTools.SocialAddScore("score", Mathf.CeilToInt(elvoniaTools.score));
		elvoniaTools.SocialAddScore("level", elvoniaTools.level);
		elvoniaTools.SocialAddScore("turkey", elvoniaTools.GetStat("turkey"));
		elvoniaTools.SocialAddScore("chicken", elvoniaTools.GetStat("chicken"));
		elvoniaTools.SocialAddScore("mega_turkey", elvoniaTools.GetStat("mega_turkey"));
		elvoniaTools.SocialAddScore("currency", elvoniaTools.GetStat("currency"));
	}
	
	/// <summary>
	/// End-of-round sequence shared by wins and losses. It frames the player and waits 3 s. If the
	/// score is positive it shows the XP award. It then saves scores and drains xpCounter into XP
	/// one step every 0.05 s. A level-up next grants currency at some levels and shows the item
	/// award; otherwise the game over menu follows.
	/// </summary>
	IEnumerator LevelBonusCR ()
	{
		GameObject player = GameObject.Find("Player");
		if (player) {
			BroadcastMessage("CameraFocus", player.transform.position + new Vector3(0f, 1f, 0f), SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("CameraSize", 3.5f, SendMessageOptions.DontRequireReceiver);
		}
		
		float done = Time.realtimeSinceStartup + 3f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}

		elvoniaTools.xpCounter = elvoniaTools.score;
		
		if (elvoniaTools.xpCounter > 0f) {
			gameObject.BroadcastMessage("ShowMenu", "AwardXP", SendMessageOptions.DontRequireReceiver);
		
			done = Time.realtimeSinceStartup + 1f;
			while(Time.realtimeSinceStartup < done) {
				yield return null;
			}
		}
		
		elvoniaTools.ResetHUD();
		elvoniaTools.BannerAdShow(false);
		
		// Scores are saved before the drain. SetXPLevels runs here so the step size matches the
		// player level at the start of the drain.
		elvoniaTools.SaveScores();
		SetXPLevels();
		// The counter reaches zero after ceil(score / xpMult) ticks, and each tick adds a full
		// xpMult. For example, a score of 10 with a step of 1.5 takes 7 ticks and adds 10.5 XP.
		while(elvoniaTools.xpCounter > 0f) {
			done = Time.realtimeSinceStartup + 0.05f;
			while(Time.realtimeSinceStartup < done) {
				yield return null;
			}
			
			elvoniaTools.xpCounter -= elvoniaTools.xpMult;
			if (elvoniaTools.xpCounter <= 0f) {
				elvoniaTools.xpCounter = 0f;
			}
			
			elvoniaTools.AddXP(elvoniaTools.xpMult);
		}
		elvoniaTools.XPDone();
		
		done = Time.realtimeSinceStartup + 1f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		
		// The flag is read and cleared once here, so each level-up gives its reward once. A
		// level-up to a level not listed below still shows the award menu but grants no currency.
		if (elvoniaTools.levelledUp) {
			elvoniaTools.levelledUp = false;
		
			if (elvoniaTools.level == 4) {
				elvoniaTools.AddCurrency(5);
			}
			
			if (elvoniaTools.level == 8) {
				elvoniaTools.AddCurrency(10);
			}
			
			if (elvoniaTools.level == 12) {
				elvoniaTools.AddCurrency(15);
			}
			
			if (elvoniaTools.level == 14) {
				elvoniaTools.AddCurrency(20);
			}
			
			if (elvoniaTools.level == 16) {
				elvoniaTools.AddCurrency(25);
			}

			gameObject.BroadcastMessage("ShowMenu", "AwardItem", SendMessageOptions.DontRequireReceiver);
			
			if (unlockItemSound) {
				elvoniaTools.PlaySound(unlockItemSound);
			}
			
			done = Time.realtimeSinceStartup + 0.75f;
			while(Time.realtimeSinceStartup < done) {
				yield return null;
			}
			
			gameObject.BroadcastMessage("ShowItem", SendMessageOptions.DontRequireReceiver);

		} else {
			// ButtonClicked returns early during the lockout, when lastButton is already GameOver,
			// or while the menu is locked. GameOver clears lastButton before starting this
			// sequence so the press is not treated as a repeat.
			ButtonClicked("GameOver");
		}
	}
	
	/// <summary>
	/// Moves on to the next level. Past the last level it shows the game over menu instead.
	/// </summary>
	void LoadNextLevel ()
	{
		levelID++;
		if (levelID >= levels.Length) {
			// Back on the last level, so Restart replays it.
			levelID = levels.Length - 1;
			gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
		} else {
			LoadGameLevel(levelID);
			gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
		}
	}
		
	/// <summary>
	/// Half-second lockout started by every accepted press. Clearing lastButton at the end lets the
	/// same button be pressed again.
	/// </summary>
	IEnumerator ButtonReadyCR ()
	{
		buttonReady = false;
		
		float done = Time.realtimeSinceStartup + 0.5f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		
		buttonReady = true;
		lastButton = string.Empty;
	}
	
	/// <summary>
	/// Central handler for button names. A press is dropped during the lockout, when it repeats the
	/// last accepted name, or while the menu is locked. Otherwise the HUD is reset, the name
	/// recorded and the lockout started before the switch runs. An unknown name gets only those
	/// first steps.
	/// </summary>
	void ButtonClicked (string thisButton)
	{
		if (!buttonReady) {
			return;
		}
		
		if (lastButton == thisButton) {
			return;
		}
		
		if (elvoniaTools.menuLocked) {
			return;
		}
		elvoniaTools.ResetHUD();
		
		lastButton = thisButton;
		StartCoroutine("ButtonReadyCR");
					
		switch (thisButton) {
			case "Splash":
				gameObject.BroadcastMessage("ShowMenu", thisButton, SendMessageOptions.DontRequireReceiver);
				// The title appears after 3 s, unless ShowTitle is called first, which cancels
				// this pending call.
				Invoke("ShowTitle", 3f);
				break;
				
			case "Title":
				// "none" means no special menu is due. Any other value is opened as a menu in
				// place of the title.
				string menuName = elvoniaTools.SpecialMenu();
				if (menuName == "none") {
					ShowTitle();
				} else {
					gameObject.BroadcastMessage("ShowMenu", menuName, SendMessageOptions.DontRequireReceiver);
				}
				break;
				
			case "PromoClose":
				gameObject.BroadcastMessage("ShowMenu", "Title", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "PromoGet":
				elvoniaTools.PromoGet();
				gameObject.BroadcastMessage("ShowMenu", "Title", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "Start":
				gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "Restart":
				// The first Restart on level 0 reuses the scene already loaded and plays the house
				// sequence directly. Later restarts reload the level, and OnLevelWasLoaded then
				// plays the house sequence.
				if (firstRun && levelID == 0) {
					firstRun = false;
					gameObject.BroadcastMessage("ShowMenu", "Start", SendMessageOptions.DontRequireReceiver);
					ShowHouse();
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
				// Cheat level changes stay within 1 to 20. XP is reset, prefs are saved and the XP
				// step is refreshed for the new level.
				elvoniaTools.level = Mathf.Clamp(elvoniaTools.level + 1, 1, 20);
				elvoniaTools.xp = 0f;
				elvoniaTools.ClearAndSavePrefs();
				SetXPLevels();
				break;
				
			case "CheatCoinsLess":
				elvoniaTools.AddCurrency(-100);
				elvoniaTools.PlaySound(abortGame);
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "CheatCoinsAdd":
				elvoniaTools.AddCurrency(100);
				elvoniaTools.PlaySound(buySound);
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "CheatLevelDown":
				elvoniaTools.level = Mathf.Clamp(elvoniaTools.level - 1, 1, 20);
				elvoniaTools.xp = 0f;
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
				// Runs 0.1 s later, while the one-second fade is still under way and before the
				// scene is reloaded.
				Invoke("ResetGameDelayed", 0.1f);
				break;
				
			case "CheatReset":
				elvoniaTools.level = 1;
				elvoniaTools.xp = 0f;
				elvoniaTools.ClearAndSavePrefs();
				SetXPLevels();
				elvoniaTools.PauseGame(false);
				break;
				
			case "Cheats":
				// Opens the cheat menu when the device lies face down or the C key is held.
				// Otherwise this button acts like MoreGames.
				if (Input.deviceOrientation == DeviceOrientation.FaceDown || Input.GetKey(KeyCode.C)) {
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
				
			case "TwitterRedeem":
				StartCoroutine("TwitterRedeemCR");
				break;
				
			case "Twitter":
				print("Twitter");
				// The message is URL-escaped before it is added to the share link.
				string tweet = WWW.EscapeURL("I just scored " + elvoniaTools.score + " in Zombie Jetpack, see if you can beat me! http://www.elvonia.example/moreapps #zombiejetpack");
				print(tweet);
				Application.OpenURL("http://twitter.com/home?status=" + tweet);
				break;
				
			case "Facebook":
				print("Facebook");
				Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=http%3A%2F%2Fezone.example/moreapps");
				break;
				
			case "Apple":
				elvoniaTools.VistURL("http://elvonia.example/ios/cf");
				break;
				
			case "Amazon":
				elvoniaTools.VistURL("http://elvonia.example/amazon/cf");
				break;
				
			case "Google":
				elvoniaTools.VistURL("http://elvonia.example/android/cf");
				break;
				
			case "AddToSite":
				elvoniaTools.VistURL("http://www.elvonia.example/affiliates/");
				break;
				
			case "Rate":
				elvoniaTools.Rated();
				gameObject.BroadcastMessage("ShowMenu", "Title", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "Exit":
				elvoniaTools.Exit();
				break;
				
			case "Return":
				gameObject.BroadcastMessage("ReturnMenu", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "Resume":
				elvoniaTools.PauseGame(false);
				break;
				
			case "EndLevel":
				// In a scene whose name does not contain "Level", the round ends straight at the
				// game over menu with ads and achievements. In a level scene, lives and clock are
				// set to zero and ElvoniaTools.GameOver ends the round.
				if (Application.loadedLevelName.IndexOf("Level") == -1) {
					elvoniaTools.PauseGame(false);
					elvoniaTools.state = "gameOver";
					gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
					elvoniaTools.ShowAds();
					AddAchievements();
				} else {
					elvoniaTools.PauseGame(false);
					elvoniaTools.lives = 0;
					elvoniaTools.clock = 0;
					if (abortGame) {
						elvoniaTools.PlaySound(abortGame);
					}
					elvoniaTools.GameOver();
				}
				break;
				
			case "Street":
				gameObject.BroadcastMessage("ShowMenu", "Street", SendMessageOptions.DontRequireReceiver);
				elvoniaTools.HintDone("HintChangeStreet");
				break;
				
			case "Upgrades":
				elvoniaTools.confirmBuy = string.Empty;
				gameObject.BroadcastMessage("ShowMenu", "Upgrades", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "Hats":
				elvoniaTools.confirmBuy = string.Empty;
				gameObject.BroadcastMessage("ShowMenu", "Hats", SendMessageOptions.DontRequireReceiver);
						
				GameObject player = GameObject.Find("Player");
				if (player) {
					// Moves the camera to a point just below the player for the hat menu.
					BroadcastMessage("CameraFocus", player.transform.position + new Vector3(0f, -1f, 0f), SendMessageOptions.DontRequireReceiver);
					BroadcastMessage("CameraSize", 3.5f, SendMessageOptions.DontRequireReceiver);
				}
				break;
				
			case "BuyYes":
				// Buys whatever CheckItem stored in confirmBuy while the prompt was open.
				BuyItem(elvoniaTools.confirmBuy);
				elvoniaTools.confirmBuy = string.Empty;
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
				break;
				
			case "BuyNo":
				elvoniaTools.confirmBuy = string.Empty;
				gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
				break;
				
			// LevelBonusCR also reaches this case when the round ended without a level-up.
			case "GameOver":
				elvoniaTools.state = "gameOver";
				gameObject.BroadcastMessage("ShowMenu", "GameOver", SendMessageOptions.DontRequireReceiver);
				elvoniaTools.InterstitialShow();
				AddAchievements();
				break;
				
			case "Music":
				elvoniaTools.MusicToggle();
				break;
				
			case "ShareLogo":
				showLogo = true;
				StartCoroutine("DoShare");
				break;
				
			case "Share":
				showLogo = false;
				StartCoroutine("DoShare");
				break;
		}
	}
	
	/// <summary>
	/// Grants 10 currency one second after the redeem call and shows the award menu. The grant does
	/// not check any result from TwitterRedeem.
	/// </summary>
	IEnumerator TwitterRedeemCR ()
	{
		elvoniaTools.TwitterRedeem();
		
		float done = Time.realtimeSinceStartup + 1f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		
		elvoniaTools.AddCurrency(10);
		gameObject.BroadcastMessage("ShowMenu", "AwardCurrency", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Shares a shot of the screen with the score line, the buttons held still while it is taken.
	/// The logo variant shows the screenshot menu for about a second before the shot and returns
	/// to the previous menu about 2 seconds after it.
	/// </summary>
	IEnumerator DoShare ()
	{
		elvoniaTools.screenshot = true;
		if (showLogo) {
			gameObject.BroadcastMessage("ShowMenu", "Screenshot", SendMessageOptions.DontRequireReceiver);
			
			float done = Time.realtimeSinceStartup + 1f;
			while(Time.realtimeSinceStartup < done) {
				yield return null;
			}
		}
		
		// A frame for every button to settle, then the shot at the end of the next.
		yield return null;
		elvoniaTools.ImageShare(elvoniaTools.productName, "I just scored " + elvoniaTools.score + " in Zombie Jetpack, see if you can beat me! http://www.elvonia.example/moreapps #zombiejetpack");
		yield return null;
		elvoniaTools.screenshot = false;
		
		if (showLogo) {
			float done = Time.realtimeSinceStartup + 2f;
			while(Time.realtimeSinceStartup < done) {
				yield return null;
			}

			gameObject.BroadcastMessage("ReturnMenu", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Ends the button lockout at once, without the half-second wait of ButtonReadyCR.
	/// </summary>
	void ButtonReady ()
	{
		buttonReady = true;
		lastButton = string.Empty;
	}
	
	/// <summary>
	/// Cancels the pending call from the Splash button so the title is not opened twice. Music
	/// starts only if it is not already playing.
	/// </summary>
	void ShowTitle ()
	{
		CancelInvoke("ShowTitle");
		gameObject.BroadcastMessage("ShowMenu", "Title", SendMessageOptions.DontRequireReceiver);
		if (gameMusic) {
			elvoniaTools.PlayMusicIfNew(gameMusic);
		}
	}
	
	/// <summary>
	/// Invoke target for CheatRestart, because Invoke needs a method name.
	/// </summary>
	void ResetGameDelayed ()
	{
		elvoniaTools.ResetGame();
	}
	
	/// <summary>
	/// Refreshes this object's children, and the level and scenery objects when the current scene
	/// has them.
	/// </summary>
	void DoRefreshDisplay ()
	{
		gameObject.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		if (levelGO) {
			levelGO.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		}
		if (sceneryGO) {
			sceneryGO.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Sets the shared state back to title, tells every part to reset, and sets starting lives by
	/// player level. That is 0 below level 7, 2 from 7, 3 from 13 and 4 from 18, so level 10 starts
	/// with 2.
	/// </summary>
	void ResetGame ()
	{
		elvoniaTools.state = "title";
		gameObject.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		if (levelGO) {
			levelGO.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		}
		if (sceneryGO) {
			sceneryGO.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
		}

		elvoniaTools.startLives = 0;
		if (elvoniaTools.level >= 7) {
			elvoniaTools.startLives = 2;
		}
		
		if (elvoniaTools.level >= 13) {
			elvoniaTools.startLives = 3;
		}
		
		if (elvoniaTools.level >= 18) {
			elvoniaTools.startLives = 4;
		}
		// The large negative step clears lives left over from the last round before the starting
		// amount is added.
		elvoniaTools.AddLives(-1000);
		elvoniaTools.AddLives(elvoniaTools.startLives);
		
		DoRefreshDisplay();
	}
	
	/// <summary>
	/// Switches from the intro to play. It cuts short the house sequence and its pending truck
	/// shot, moves the camera quickly, and starts the next scenery animation.
	/// </summary>
	void StartGame ()
	{
		gameObject.BroadcastMessage("ShowMenu", "Game", SendMessageOptions.DontRequireReceiver);
		
		CancelInvoke("CameraOnTruck");
		BroadcastMessage("CameraQuickMove", 1f, SendMessageOptions.DontRequireReceiver);
		
		elvoniaTools.AddClock(0);
		elvoniaTools.AddScore(0f, null);
		elvoniaTools.AddLives(0);
		
		StopCoroutine("ShowHouseCR");
		sceneryGO.BroadcastMessage("NextAnimation", SendMessageOptions.DontRequireReceiver);
		
		if (gameMusic) {
			elvoniaTools.PlayMusicIfNew(gameMusic);
		}
	}
	
	/// <summary>
	/// Does nothing while a round is playing. Otherwise it resets ElvoniaTools and starts a new
	/// round 0.1 s later, without reloading the scene.
	/// </summary>
	IEnumerator QuickRestartCR ()
	{
		if (elvoniaTools.state == "playing") {
			yield break;
		}
		
		elvoniaTools.ResetGame();
		
		float done = Time.realtimeSinceStartup + 0.1f;
		while(Time.realtimeSinceStartup < done) {
			yield return null;
		}
		
		elvoniaTools.StartGame();
	}
	
	/// <summary>
	/// Entry point for a loss. It clears lastButton so the GameOver press at the end of
	/// LevelBonusCR is not dropped as a repeat, sets no clock bonus, and runs the same sequence as
	/// a win.
	/// </summary>
	void GameOver ()
	{
		lastButton = string.Empty;
		
		levelBonus = 0;
		elvoniaTools.PlayMusic(null);
		StartCoroutine("LevelBonusCR");
	}
}
