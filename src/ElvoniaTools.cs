using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///<summary>
///Elvonia Tools v9.0
///</summary>


public class ElvoniaTools : MonoBehaviour 
{

	//PUBLIC VARIABLES
	public string gameName;
	public string productName;
	public string firstLevel = string.Empty;
	public string version = "1.0";
	public string platform = "google";
	
	public string adMobIDiOS = "YOUR_ADMOB_IOS_ID";
	public string adMobIDAndroid = "YOUR_ADMOB_ANDROID_ID";
	public string amazonAppKey = "YOUR_AMAZON_APP_KEY";
	
	public string chartboostiOS1 = "YOUR_CHARTBOOST_IOS_APP_ID";
	public string chartboostiOS2 = "YOUR_CHARTBOOST_IOS_APP_SIGNATURE";
	public string chartboostAndroid1 = "YOUR_CHARTBOOST_ANDROID_APP_ID";
	public string chartboostAndroid2 = "YOUR_CHARTBOOST_ANDROID_APP_SIGNATURE";
	public string chartboostAmazon1 = "YOUR_CHARTBOOST_AMAZON_APP_ID";
	public string chartboostAmazon2 = "YOUR_CHARTBOOST_AMAZON_APP_SIGNATURE";
	
	public string vungleiOS = string.Empty;
	public string vungleAndroid = string.Empty;
	[HideInInspector]
	public bool buttonReady = true;
	
	[HideInInspector]
	public string state = "title";
	private string lastState = "title";
	
	[HideInInspector]
	public int startLives = 3;
	[HideInInspector]
	public int lives = 1;
	
	public int maxLevels = 20;
	[HideInInspector]
	public int level = 1;
	[HideInInspector]
	public float xpMult = 10;
	
	public bool adsOn = true;
	[HideInInspector]
	public bool showLinks = true;
	[HideInInspector]
	public string devicemodel = "default";
	private float adDelta = 10;
	
	[HideInInspector]
	public float musicVolume = 1;
	[HideInInspector]
	public string socialButton = string.Empty;
	
	private Dictionary<string, int> items = new Dictionary<string, int>();
	private Dictionary<string, int> stats = new Dictionary<string, int>();
	[HideInInspector]
	public string hint = string.Empty;
	[HideInInspector]
	public string instruction = string.Empty;
	[HideInInspector]
	public string confirmBuy = string.Empty;
	
	public AudioClip xpSoundClip;
	public AudioClip levelUpSoundClip;
	public Transform onscreenScorePrefab;
	
	public bool device2;
	public string[] scoreIDs;
	public string[] googleScoreIDs;
	public string[] amazonScoreIDs;
	public bool screenshot;
	public bool multiGame;
	
	private GameObject scoreHUD;
	private GameObject clockHUD;
	private GameObject livesHUD;
	private GameObject xpHUD;
	
	
	//HIDDEN VARIABLES
	[HideInInspector]
	public float score;
	[HideInInspector]
	public int clock;
	[HideInInspector]
	public string social;
	[HideInInspector]
	public bool levelledUp;
	[HideInInspector]
	public float xp;
	private bool iAdConnected;
	private bool adPositionBottom;
	private float restartTimer;
	private float pauseTimer;
	[HideInInspector]
	public bool autoRestart;
	[HideInInspector]
	public int multiplier;
	[HideInInspector]
	public int maxMultiplier;
	private float adTime;
	private int adCount;
	
	private AudioSource audioMusic;
	private AudioSource audioEffects;
	private AudioSource audioBonus;
	private AudioSource audioBackground;
	
	[HideInInspector]
	public int clockStart;
	[HideInInspector]
	public bool newTopScore;
	[HideInInspector]
	public int currency;
	[HideInInspector]
	public bool cheatsOn;
	[HideInInspector]
	public int scoreID;
	[HideInInspector]
	public float xpCounter;
	[HideInInspector]
	public bool menuLocked;
	[HideInInspector]
	public int gamesPlayed;
	[HideInInspector]
	public int lastAward;
	
	private float cameraShake;
	private Transform mainCamera;
	private Vector3 mainCameraOrigPos;
	
	/// <summary>
	/// The hint is saved as soon as it changes, so it survives a restart.
	/// </summary>
	public void ChangeHint(string newHint)
	{
		hint = newHint;
		PlayerPrefs.SetString("hint",hint);
	}
	
	public void HintDone(string newHint)
	{
		// A hint is only cleared if it is still the current one, so a late call for an old hint
		// leaves a newer hint alone.
		if(hint == newHint)ChangeHint(string.Empty);
	}
	
	
	/// <summary>
	/// Any volume other than exactly 1 (for example 0.5 loaded from prefs) toggles to 1.
	/// </summary>
	public void MusicToggle()
	{
		//turn the music on or off
		if(musicVolume == 1) musicVolume = 0;
		else musicVolume = 1;
		MusicAdjust(musicVolume);
	}
	
	void MusicAdjust(float newVolume)
	{
		musicVolume = newVolume;
		// One volume drives all four sources: music, effects, bonus and background.
		audioMusic.volume = musicVolume;
		audioEffects.volume = musicVolume;
		audioBonus.volume = musicVolume;
		audioBackground.volume = musicVolume;
		PlayerPrefs.SetFloat("musicVolume",musicVolume);
		
		//tell the game control to refresh the HUD display
		GameObject gameControl = GameObject.Find("GameControl");
		if(gameControl) gameControl.BroadcastMessage("RefreshDisplay", SendMessageOptions.DontRequireReceiver);
	}
	
	public void ResetHUD()
	{
		xpHUD = null;
		livesHUD = null;
		clockHUD = null;
		scoreHUD = null;
	}

	/// <summary>
	/// Order matters here: the extra audio sources must exist before MusicAdjust, which sets volume
	/// on all four.
	/// </summary>
	void Awake()
	{
		//prevent the ez tools from being destroyed
		DontDestroyOnLoad(this);
		useGUILayout = false;
		
		//on awake since we only want 1 otherwise we get recursive music
		audioMusic = audio;	
		audioEffects = gameObject.AddComponent<AudioSource>();
		audioBonus = gameObject.AddComponent<AudioSource>();
		audioBackground = gameObject.AddComponent<AudioSource>();

		//load any player prefs we've stored
		level = PlayerPrefs.GetInt("level",1);
		// xp is stored as an int, so fractional xp is rounded when it is saved and reloaded.
		xp = PlayerPrefs.GetInt("xp",0);
		currency = PlayerPrefs.GetInt("currency",5);
		musicVolume = PlayerPrefs.GetFloat("musicVolume",1);
		MusicAdjust(musicVolume);
		hint = PlayerPrefs.GetString("hint",string.Empty);
		// The multiplier depends on level, so this must run after level is loaded.
		XPMultipler();
		
		PlayerPrefs.SetString("version", string.Empty + version);

		// This runs in Awake, before Start calls AdsInit and SocialInit, so device overrides of
		// adsOn and platform are already in place.
		CheckSpecialBuild();
	}

	// Use this for initialization
	void Start () 
	{
		// With the default empty firstLevel this loads the scene named gameName.
		Application.LoadLevel(gameName+firstLevel);
		Application.targetFrameRate = 60;
		AdsInit();
		SocialInit();
		BroadcastMessage("StartPromo", SendMessageOptions.DontRequireReceiver);
		// AddStat adds to existing entries, so loaded values are summed with anything recorded
		// before this call.
		LoadStats();
	}

	public void ResetGame()
	{
		
		print ("Reset game");
		
		//stop the game if player doesn't start soon enough	
		state = "title";

		// StartGame reads this: starting within 2 seconds of a reset sets autoRestart.
		restartTimer = Time.realtimeSinceStartup;

		//tell the gamecontrol about the new game
		GameObject gameControl = GameObject.Find("GameControl");
		if(gameControl) gameControl.BroadcastMessage("ResetGame", SendMessageOptions.DontRequireReceiver);
	}


	/// <summary>
	/// A second call while playing returns early, so gamesPlayed and the stat count each game once.
	/// </summary>
	public void StartGame()
	{
		//tell the game control to start the game
		if(state == "playing") return;
		
		//if we tap again from the title screen fast enough - we are autorestarting
		if(Time.realtimeSinceStartup-restartTimer<2) autoRestart = true;
		
		//its a new game but is actually a game restart
		gamesPlayed++;
		state = "playing";
		score = 0;
		// Pushes the zeroed score to the HUD; a zero amount plays no sound.
		AddScore(0,null);
		
		BannerAdHide();
		
		//add game start to stats
		AddStat("games_played", 1);

		GameObject gameControl = GameObject.Find("GameControl");
		if(gameControl)
		{
			gameControl.BroadcastMessage("StartGame", SendMessageOptions.DontRequireReceiver);
			gameControl.BroadcastMessage("CameraFocus",new Vector3(0,0,0),SendMessageOptions.DontRequireReceiver);
		}

	}
	
	void Update()
	{
		//only pause if we are playing, and unpause if we are paused
		if(state != "playing" && state != "paused")return;
		
		//don't accept pause button for 1 second after last click
		if(Time.realtimeSinceStartup-pauseTimer<1) return;
		
		// Select only pauses, while rightPadRight toggles both ways. Real time is used because
		// timeScale is 0 while paused.
		if(eInput.rightPadRight || (eInput.Select && state == "playing"))
		{
			pauseTimer = Time.realtimeSinceStartup;
			if(state == "paused") PauseGame(false);
			else PauseGame(true);
		}
	}
	
	
	public void CheatWin()
	{
		clock = 10;
		// Example: at level 5 (xpMult 10) with xp 40, score becomes 1000 - 40 + 10 = 970.
		score = Mathf.RoundToInt( 100 * xpMult - xp + 10);
		LevelWon();
	}
	
	
	public void PauseGame(bool pause)
	{
		// These guards stop a repeated pause from saving "paused" into lastState, which would make
		// unpausing impossible.
		if(state == "paused" && pause == true)return;
		if(state != "paused" && pause == false)return;
		
		GameObject gameControl = GameObject.Find("GameControl");
		
		if(pause)
		{
			//the game is paused, freeze the game and do any special UI popups
			lastState = state;
			state = "paused";
			Time.timeScale = 0;
			
			// Pausing from any state other than playing, such as the title, opens the quit menu
			// instead.
			if(lastState == "playing") 
			{
				if(gameControl) gameControl.BroadcastMessage("PauseMenu", SendMessageOptions.DontRequireReceiver);
			}else if(gameControl) gameControl.BroadcastMessage("QuitMenu", SendMessageOptions.DontRequireReceiver);
		}else
		{
			//the game is unpaused, return to the last state and restart time
			state = lastState;
			Time.timeScale = 1;
			
			if(gameControl) gameControl.BroadcastMessage("ReturnMenu", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void ShowMenu(string whichMenu)
	{
		GameObject gameControl = GameObject.Find("GameControl");
		if(gameControl) gameControl.BroadcastMessage("ShowMenu", whichMenu, SendMessageOptions.DontRequireReceiver);
	}
	
	public void Exit()
	{
		StartCoroutine("ExitCR");
	}
	
	IEnumerator ExitCR()
	{
			// The wait uses real time because timeScale has just been set to 0.
			Time.timeScale = 0;
			float done = Time.realtimeSinceStartup+0.1f;
			while(Time.realtimeSinceStartup < done) yield return null;
			Application.Quit();
	}

	void CheckSpecialBuild()
	{
		
		
		// Lower-casing makes the substring checks case-insensitive. Branch order matters: "amazon
		// aftb" must be tested before plain "amazon", or a Fire TV would be treated as a regular
		// Amazon device with ads on.
		devicemodel = SystemInfo.deviceModel.ToLower();
		
		if(devicemodel.IndexOf("lg google tv") != -1){
			//LG GOOGLE TV
			
			devicemodel = "lgtv";
			adsOn = false;	
		}else if(devicemodel.IndexOf("hkc p774a") != -1){
			//CLICK N KIDS
			
			devicemodel = "clicknkids";
			platform = devicemodel;
			adsOn = false;
			showLinks = false;
		}else if(devicemodel.IndexOf("amazon aftb") != -1){
			//AMAZON FIRE TV
			
			devicemodel = "firetv";
			platform = "amazon";
			adsOn = false;
			
		}else if(devicemodel.IndexOf("amazon") != -1 || devicemodel.IndexOf("widget 3000") != -1 ){
			//AMAZON
			
			devicemodel = "amazon";
			platform = devicemodel;
			
		}else if(devicemodel.IndexOf("nexus 7")!= -1){
			//NEXUS 7
			
			devicemodel = "nexus7";
			// Only links are changed here; platform keeps its current value.
			showLinks = true;
			
		}else if(devicemodel.IndexOf("gamestick")!= -1){
			//GAMESTICK
			
			devicemodel = "gamestick";	
			platform = devicemodel;
			//TURN OFF ADS - TEMPORARY UNTIL CONTROLLER IS FIXED
			adsOn = false;

		}else if(devicemodel.IndexOf("ouya")!= -1){
			//OUYA
			
			
			devicemodel = "ouya";	
			platform = devicemodel;
			//TURN OFF ADS - TEMPORARY UNTIL CONTROLLER IS FIXED
			adsOn = false;
		}
		else if(devicemodel.IndexOf("ios") != -1)
		{
		
			devicemodel = "ios";
			platform = devicemodel;
		}

	}
	
	
	void iAdViewDidChange(bool iAdShowing)
	{
		//call back for iAD status like size
		iAdConnected = iAdShowing;
		if(iAdShowing)
		{
		}
	}
	
	public void AdsInit()
	{
		//start the ad controls
		if(!adsOn)return;
		
		adCount = 0;
		// The first interstitial cannot pass the time check until adDelta (10 s) after init.
		adTime = Time.realtimeSinceStartup+adDelta;
	}
	
	public void InterstitialShow()
	{
		if(!adsOn)return;
		// Interstitials are rate-limited: each one pushes adTime adDelta seconds further out.
		if(Time.realtimeSinceStartup < adTime)return;
		//if it has been too soon since last ad then don't show if we have shown enough not to annoy

		UpdateAdCounter();
		
	}
	

	void UpdateAdCounter()
	{
		//tell the adcounter to update when the next time an ad might be shown
		
		//track how many ads, could limit to only show if counter is this number
		adTime = Time.realtimeSinceStartup+adDelta;
		adCount++;
	}
	
	public void BannerAdShow(bool bottom)
	{
		//show a banner ad
		if(!adsOn)return;

		//tried to show the ad before it went away so cancel the rehide command
		CancelInvoke("BannerAdHideAgain");
		// BannerAdHide starts a repeating hide; showing a banner stops it so the banner is not
		// hidden again.
		adPositionBottom = bottom;
	
	}
	
	void AdMobShow()
	{
		if(!adsOn)return;
	}
	
	/// <summary>
	/// After 0.1 s this repeats every 2 s until BannerAdShow cancels it.
	/// </summary>
	public void BannerAdHide()
	{
		//stop a pending ad since we are hiding the ad
		CancelInvoke("AdMobShow");
		
		//come back in a moment and hide again just in case its not ready
		InvokeRepeating("BannerAdHideAgain",0.1f,2);
	}
	
	void BannerAdHideAgain()
	{
		if(!adsOn)return;
	}
	
	void RefreshDisplay()
	{
		//nothing
	}
	
	void SocialInit()
	{
		Social.localUser.Authenticate(SocialProcessAuthentication);
	}
	
	
	void SocialProcessAuthentication (bool success) 
	{
		if (success) 
		{
			// On success with any platform other than apple or amazon, social is left unchanged.
			if(platform == "apple") social = "gameCenter";
			else if(platform == "amazon") 
			{
				if(amazonScoreIDs.Length > 0) social = "gameCircle";
				else social = string.Empty;
			}
			
			RefreshDisplay();
		}
		else 
		{
			social = "none";
			RefreshDisplay();

		}
	}
	
	public void ClearPrefs()
	{
		PlayerPrefs.DeleteAll();
	}
	
	public int GetBestScore()
	{
		// scoreIDs must be non-empty and scoreID must be in range, or this index throws.
		return PlayerPrefs.GetInt("bestScore"+scoreIDs[scoreID],0);
	}
	
	public int GetBestScore(int whichID)
	{
		return PlayerPrefs.GetInt("bestScore"+scoreIDs[whichID],0);
	}

	
	void SocialSave()
	{
		//remember a new best score
		if(score > GetBestScore(scoreID)) 
		{
			// The best score is stored rounded up, e.g. 12.3 is saved as 13.
			newTopScore = true;
			PlayerPrefs.SetInt("bestScore"+scoreIDs[scoreID],Mathf.CeilToInt(score));
		}
		
		//don't record if score is zero
		if(score == 0) return;
		
		
		// A zero score returns before this point, after the best-score check.
		Kongregate.SubmitStatistic(scoreIDs[scoreID],Mathf.CeilToInt(score));

		Kongregate.SubmitStatistic("level",level);
		
	}

	void SocialProcessScore(bool result)
	{
		print ("GameCenter result: " + result);
	}
	
	
	public void SocialShow()
	{
		//call the social sites build in leaderboard
		if(social == "gameCenter" || social == "gameCircle")Social.ShowLeaderboardUI();	
		else if(social == "google"){
		}
		
	}
	
	public void SocialAddAchievement(string id)
	{
		Social.ReportProgress(id,100,SocialProcessScore);
	}
	
	
	public void SocialAddScore(string statName, int statValue)
	{
		Kongregate.SubmitStatistic(statName,statValue);
	}

	
	
	public void SetMultiplier(int newMultiplier)
	{
		multiplier = newMultiplier;
		
		if(multiplier > maxMultiplier)
		{
			maxMultiplier = multiplier;
		}

	}
	
	/// <summary>
	/// A multiplier of 0 means no adjustment. Otherwise the amount is scaled, e.g. 5 with
	/// multiplier 3 gives 15.
	/// </summary>
	float GetAdjustedScore(float howMuch)
	{
		//used by the show score and the add score to account for the multipliers
		float adjScore = howMuch;
		
		//special action just to adjust the display
		if(multiplier!=0 ) adjScore = howMuch * (multiplier);
		
		return adjScore;
	}
	
	public void ShowScore(float howMuch, Vector3 showPos)
	{
		// Only adjusted amounts above 1 get a popup.
		if(onscreenScorePrefab && GetAdjustedScore(howMuch)>1)
		{
			Transform theMessage = Instantiate(onscreenScorePrefab,showPos,Quaternion.identity) as Transform;
			theMessage.gameObject.BroadcastMessage("ChangeScore","+"+GetAdjustedScore(howMuch),SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	public void ShowMessage(string newMessage, Vector3 showPos)
	{
		if(onscreenScorePrefab)
		{
				Transform theMessage = Instantiate(onscreenScorePrefab,showPos,Quaternion.identity) as Transform;
				theMessage.gameObject.BroadcastMessage("ChangeScore",newMessage,SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	public void AddScore(float howMuch, AudioClip scoreSound = null)
	{
		score = score + GetAdjustedScore(howMuch);
		// The score never drops below 0, even with negative amounts.
		if(score<0)score = 0;
		
		if(howMuch>0)PlaySound(scoreSound);
		
		//add some points so long as it is greater than 1
		if(scoreHUD == null)scoreHUD = GameObject.Find("GameScore");
		// The HUD object is looked up once and cached; ResetHUD clears the cache so the next call
		// finds the new scene's object.
		if(scoreHUD)
		{
			scoreHUD.BroadcastMessage("UpdateLabel","" + Mathf.RoundToInt(score), SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void ResetClock()
	{
		clock = clockStart;
		AddClock(0);
	}
	
	public void AddClock(int howMuch)
	{
		clock = clock + howMuch;
		if(clock<=0)clock = 0;
		
		if(clockHUD == null)clockHUD = GameObject.Find("GameClock");
		if(clockHUD)
		{
			// A clockStart of 0 means the level has no clock, so the clock HUD is hidden.
			if(clockStart == 0){
				clockHUD.SetActive(false);
			}else
				clockHUD.BroadcastMessage("UpdateLabel","" + clock, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void AddLives(int howMuch)
	{
		lives = lives + howMuch;	
		if(lives<=0)lives = 0;
		
		if(livesHUD == null)livesHUD = GameObject.Find("GameLives");
		if(livesHUD)
		{
			livesHUD.BroadcastMessage("UpdateLabel", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void AddCurrency(int howMuch)
	{
		currency = currency + howMuch;
		
		if(howMuch > 0)
		{
			// Only gains count toward the currency stat and lastAward; spending only changes the
			// balance.
			AddStat("currency",howMuch);
			lastAward = howMuch;
		}
		if(currency<=0)currency = 0;	
		
		PlayerPrefs.SetInt("currency",currency);
	}
	
		
	void LevelUp()
	{
		level = level + 1;
		// Level is capped at maxLevels, but xp still resets on each level-up at the cap.
		if(level>maxLevels)level = maxLevels;
		xp = 0;
		
		//adjust the xp multiplier per level		
		XPMultipler();
		
		//tell the gamecontrol to set the levels for the rellax gui
		GameObject gameControl = GameObject.Find("GameControl");
		if(gameControl) gameControl.BroadcastMessage("SetXPLevels", SendMessageOptions.DontRequireReceiver);
		
		//save the level and xp as a player pref incase they exit the game
		PlayerPrefs.SetInt("level",level);
		PlayerPrefs.SetInt("xp",Mathf.RoundToInt(xp));
		
		if(levelUpSoundClip)PlaySound(levelUpSoundClip);
		levelledUp = true;
		
		RefreshDisplay();
	}
	
	/// <summary>
	/// xpMult = clamp(2 * level, 2.5, 100): level 1 gives 2.5, level 5 gives 10, level 50 and above
	/// give 100.
	/// </summary>
	void XPMultipler()
	{
		//the higher the level the more xp required
		xpMult = Mathf.Clamp((2*level),2.5f,100);
	}
	
	public void ClearAndSavePrefs()
	{
		//use this when entering a new game so the old level and xp is not carried over
		
		PlayerPrefs.DeleteAll();
		SavePrefs();
	}
	
	void SavePrefs()
	{
		PlayerPrefs.SetInt("level",level);
		PlayerPrefs.SetInt("xp",Mathf.RoundToInt(xp));
		
		//clear the scores too for a new game
		for(int p = 0; p < scoreIDs.Length; p++) {
			PlayerPrefs.SetInt("bestScore"+scoreIDs[p],0);
		}
	}
		
	public void AddXP(float howMuch)
	{
		// Points become xp divided by xpMult, e.g. 250 points at xpMult 10 gives 25 xp. 100 xp
		// levels up.
		xp = xp + (howMuch/xpMult);
		if(xp <= 0) xp = 0;
	
		PlayerPrefs.SetInt("xp",Mathf.RoundToInt(xp));
		
		// Pitch rises from 1 at 0 xp to 2 at 100 xp.
		audioBonus.pitch = 1+xp/100;
		if(!audioBonus.isPlaying)
		{
			audioBonus.loop = true;
			audioBonus.clip = xpSoundClip;
			audioBonus.Play();
		}
		
		// LevelUp sets xp to 0, so any excess over 100 is dropped.
		if(xp>=100)LevelUp();
			
		if(xpHUD == null)xpHUD = GameObject.Find("GameXP");
		if(xpHUD)
		{
			xpHUD.BroadcastMessage("UpdateLabel", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void XPDone()
	{
		audioBonus.Stop();
	}
	
	
	public void GameOver()
	{
		if(state != "playing")return;
		state = "gameOver";
		
		//tell the game control all is over
		GameObject gameControl = GameObject.Find("GameControl");
		if(gameControl) gameControl.BroadcastMessage("GameOver", SendMessageOptions.DontRequireReceiver);	
	}
	
	public void SaveScores()
	{
		SocialSave();
		SaveStats();
	}
	
	public void LevelWon()
	{
		if(state != "playing")return;
		
		//call this routine to handle a level won
		state = "levelWon";
		
		//tell the game control all is over
		GameObject gameControl = GameObject.Find("GameControl");
		if(gameControl) gameControl.BroadcastMessage("LevelWon", SendMessageOptions.DontRequireReceiver);	
	}
	
	
	public void ShowAds()
	{
		//general ad call to get control over how many ads are shown
		BannerAdShow(false);
		InterstitialShow();
	}
	
	public void VistURL(string whichURL)
	{
		if(!showLinks) return;
		// Backslashes are escaped before quotes; the reverse order would double the backslashes
		// added for quotes inside the single-quoted JavaScript string.
		string safeURL = (whichURL ?? string.Empty).Replace("\\","\\\\").Replace("'","\\'");
		Application.ExternalEval("window.open('"+safeURL+"','_blank')");
	}
	
	public void MoreGames()
	{
		if(!showLinks) return;
		Application.ExternalEval("window.open('http://moregames.example','_blank')");	
	}
	
	public void PromoShow()
	{
		//call this to show a promo
		PromoControl promoControl = FindObjectOfType(typeof(PromoControl)) as PromoControl;
		if(promoControl) promoControl.PromoShow();
	}
	
	public void PromoGet()
	{
		//call this to show a gotopromo tag
		BroadcastMessage("GoToPromo", SendMessageOptions.DontRequireReceiver);
	}
	
	public void ButtonTimer(float delayTime)
	{
		StartCoroutine(ButtonTimerCR(delayTime));
	}
	
	IEnumerator ButtonTimerCR(float delayTime)
	{
		//lock the button for the specified time
		buttonReady = false;
		// Real time is used so the lock also expires while timeScale is 0.
		float done = Time.realtimeSinceStartup + delayTime;
		while(Time.realtimeSinceStartup < done) yield return null;
		buttonReady = true;
	}
	
	
	
	public void PlaySound(AudioClip myClip)
	{
		//play one time
		audioEffects.PlayOneShot(myClip);
	}

	public void PlayMusic(AudioClip music)
	{
		//play a looping bit of music
		audioMusic.clip = music;
		audioMusic.loop = true;
		audioMusic.Play();	
	}
	
	/// <summary>
	/// Calling this again with the same clip does not restart it.
	/// </summary>
	public void PlayMusicIfNew(AudioClip music)
	{
		//only play if its a new background song
		if(audioMusic.clip != music)PlayMusic(music);
	}
	
	public void PlayBGSound(AudioClip music)
	{
		
		audioBackground.clip = music;
		audioBackground.loop = true;
		audioBackground.Play();
	}
	
	public void ShakeCamera(float howMuch)
	{
		//move the camera around randomly
		CancelInvoke("UpdateCameraShake");
		
		cameraShake = howMuch;
		mainCamera = Camera.main.transform;
		mainCameraOrigPos = mainCamera.position;
		// Shake drops by 0.005 per tick, so howMuch 0.5 lasts 100 ticks.
		InvokeRepeating("UpdateCameraShake",0,0.01f);
	}
	
	void UpdateCameraShake()
	{
		cameraShake = cameraShake-0.005f;
		if(cameraShake<=0)
		{
			cameraShake = 0;
			mainCamera.position = mainCameraOrigPos;
			CancelInvoke("UpdateCameraShake");
		}
		
		// After the reset the shake is 0, so this line leaves the camera at its original position.
		mainCamera.position = mainCameraOrigPos + new Vector3(Random.Range(-cameraShake,cameraShake),Random.Range(-cameraShake,cameraShake),Random.Range(-cameraShake,cameraShake));
		
	}
	
	public void OrientationInit(bool portrait, bool landscape)
	{
	}
	
	void AdjustOrientation()
	{
		//let the device rotate freely
		Screen.orientation = ScreenOrientation.AutoRotation;
	}
	
	//A new scene is finished loading.
	void OnLevelWasLoaded(int mylevel)
	{
		// Pause and Exit can leave timeScale at 0, so each new scene starts unfrozen.
		Time.timeScale = 1;
		
		newTopScore = false;
		maxMultiplier = 0;
		
		//only needs to happen once per new scene
		BroadcastMessage("MakeScreenSafe", SendMessageOptions.DontRequireReceiver);

	}
	
	//SHARING FUNCTIONS
	public void ImageShare(string subjectTitle, string textForSharing)
	{	
		StartCoroutine(ImageShareCR(subjectTitle, textForSharing));
	}

	public IEnumerator ImageShareCR(string subjectTitle, string textForSharing)
	{	
		// Waiting for the end of the frame lets ReadPixels capture a fully rendered frame.
		yield return new WaitForEndOfFrame();
		
		Texture2D screenshot = new Texture2D(Screen.width,Screen.height);
		screenshot.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
		screenshot.Apply();
		
		byte[] imgBytes = screenshot.EncodeToPNG();
		uint imgLength =   (uint)(imgBytes.Length);
	
		ActivityView.Share(textForSharing, subjectTitle, imgBytes, imgLength, null);
	}
	
	public void TwitterRedeem()
	{	
		//user follows twitter so stop asking
		PlayerPrefs.SetInt("twitter",-1);
		VistURL("http://twitter.com/examplegames");
	}
	
	public string SpecialMenu()
	{
		PromoControl promoControl = FindObjectOfType(typeof(PromoControl)) as PromoControl;
		if(promoControl && promoControl.PromoShow())
		{
			return "Promo";
		}
		
		//first see if the twitter count is done
		int twitter = PlayerPrefs.GetInt("twitter",8);
		if(twitter != -1)
		{
			// The count starts at 8 and is -1 once redeemed. The first call stores 9, the second
			// returns Twitter at 10, then every tenth call after that.
			twitter++;
			PlayerPrefs.SetInt("twitter",twitter);
			if(twitter%10 == 0)
			{
				return "Twitter";
			}
		}
		
		return "none";
	}
	
	public void Rated()
	{
		//mark this version as rated and send the player to the store page
		PlayerPrefs.SetInt("rating_"+version,-1);
		if(platform == "apple") VistURL("http://moregames.example/ios/"+gameName);
		else if(platform == "google") VistURL("http://moregames.example/android/"+gameName);
	}
	
	void SaveStats()
	{
		//store the stats as key|value| pairs
		string statString = string.Empty;
		foreach(KeyValuePair<string, int> stat in stats)
		{
			// Stored as key|value| pairs, so a key containing '|' would corrupt the load.
			statString = statString + stat.Key + "|" + stat.Value + "|";
		}
		PlayerPrefs.SetString(gameName+"_stats",statString);
	}
	
	void LoadStats()
	{
		string[] statList = PlayerPrefs.GetString(gameName+"_stats",string.Empty).Split('|');
		if(statList.Length > 1)
		{
			for(int s = 0; s < statList.Length; s += 2)
			{
				// The trailing '|' leaves a final empty entry, which is skipped here. A value that
				// is not a number makes int.Parse throw.
				if(statList[s] != string.Empty) AddStat(statList[s], int.Parse(statList[s+1]));
			}
		}
	}
	
	public void AddStat(string key, int value)
	{
		// Keys are lower-cased, so stat names are case-insensitive.
		key = key.ToLower();
		if(stats.ContainsKey(key)) stats[key] = stats[key] + value;
		else stats[key] = value;
	}
	
	public int GetStat(string key)
	{
		key = key.ToLower();
		int statValue = 0;
		if(stats.ContainsKey(key)) statValue = stats[key];
		return statValue;
	}
	
	public int GetItemLevel(string key)
	{
		//the highest bought level of an item
		int itemLevel = 0;
		for(int i = 0; i < 50; i++)
		{
			// Checks item<key>0 through item<key>49. The result is the highest i+1 whose value is
			// 0, or 0 if none is.
			if(PlayerPrefs.GetInt("item"+key+i,-1) == 0) itemLevel = i+1;
		}
		return itemLevel;
	}
	
	public int AddItem(string key, int value)
	{
		if(key == string.Empty)
		{
			Debug.LogWarning("Need to add an itemID to the UIBuy script!!");
			return value;
		}
		
		// A stored price overrides value; value is only the default for the first call.
		items[key] = PlayerPrefs.GetInt("item"+key,value);
		PlayerPrefs.SetInt("item"+key,items[key]);
		return items[key];
	}
	
	public int GetItemPrice(string key)
	{
		if(items.ContainsKey(key)) return items[key];
		
		print ("No key for: " + key);
		// An unknown key is priced at 1000.
		return 1000;
	}
	
	public void SetItemPrice(string key, int value)
	{
		items[key] = value;
		PlayerPrefs.SetInt("item"+key,value);
	}
}
