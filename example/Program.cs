// The start: does the engine's part for one game. It registers that game's scenes, built in code
// as the editor would have laid them out, loads the first one and runs frames, reading commands
// from standard input:
//   wait SECONDS        run frames
//   click NAME          press the active button named NAME, as NGUI would
//   key KEYCODE SECONDS hold a key down for that long
//   hit NAME            the player touches the scene object named NAME
// After each command it prints one status line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Every scene builder below reads the static game field, so Main has to set it before any scene is
/// loaded.
/// </summary>
static class Program
{
	/// <summary>
	/// The accepted game names. Each one picks the controller and player scripts in GameScene, and
	/// it also forms the names of that game's scenes.
	/// </summary>
	static readonly string[] games = { "FlappyAlien", "Panda", "Halloweeen", "Knight", "TurkeyBounce" };
	static string game;

	static int Main(string[] args)
	{
		// With no argument the name is the empty string, which fails the check below. The program
		// then prints the usage line and exits with code 2.
		game = args.Length > 0 ? args[0] : string.Empty;
		if (!games.Contains(game))
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- " + string.Join("|", games));
			return 2;
		}
		// The prefs file is per game and lives in the temp folder. A later run of the same game
		// starts from the prefs saved by an earlier one, because the path setter reads back an
		// existing file.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "elvonia-" + game + "-prefs.json");
		// Reset clears the registered scenes, so it must come before the AddScene calls.
		Engine.Reset();
		// Panda's boot scene is SplashPanda; every other game uses its name plus Splash, for
		// example KnightSplash.
		string boot = game == "Panda" ? "SplashPanda" : game + "Splash";
		Engine.AddScene(boot, Boot);
		Engine.AddScene(game, GameScene);
		// All three level scenes share one builder. For Knight the scenes register in the order
		// KnightSplash, Knight, KnightLevel1, KnightLevel2, KnightLevel3, which gives loaded level
		// indices 0 to 4.
		foreach (string level in new[] { "Level1", "Level2", "Level3" }) Engine.AddScene(game + level, LevelScene);
		// The boot scene is built at once, so its objects exist before the first command is read.
		Engine.LoadScene(boot);

		string line;
		// The loop ends when the game quits or standard input runs out, and both cases return 0.
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			// Repeated spaces are dropped, so "wait  2" reads the same as "wait 2".
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			switch (words[0])
			{
				case "wait": Engine.Run(float.Parse(words[1])); break;
				case "click": Click(words[1]); break;
				case "key":
					// The key must be spelled as a KeyCode member, for example Space. It stays
					// down for the frames of the given time and is released afterwards.
					KeyCode key = Enum.Parse<KeyCode>(words[1]);
					Input.SetKey(key, true);
					// Without a time the key is held for one frame. Run ends half a frame early,
					// so Run(1/60) stops after exactly one Step.
					Engine.Run(words.Length > 2 ? float.Parse(words[2]) : Engine.frameTime);
					Input.SetKey(key, false);
					break;
				case "hit": Hit(words[1]); break;
				default: Console.WriteLine("unknown command: " + words[0]); break;
			}
			// The status line is printed after unknown commands too.
			Status();
		}
		return 0;
	}

	static void Click(string name)
	{
		// Only buttons on active objects are found. When several showing buttons share a name, as
		// Title does across menus, the first one found wins.
		eUIButton button = (Object.FindObjectsOfType(typeof(eUIButton)) as eUIButton[]).FirstOrDefault(b => b.name == name);
		if (button == null)
		{
			Console.WriteLine("no active button " + name);
			return;
		}
		// The button is selected before it is pressed, so it receives OnSelect(true) first, the
		// way NGUI delivers a click.
		UICamera.selectedObject = button.gameObject;
		button.SendMessage("OnPress", true);
		// One frame passes between press and release, so scripts see the button held down for one
		// Update.
		Engine.Step();
		button.SendMessage("OnPress", false);
	}

	static void Hit(string name)
	{
		// The player is found by the name GameScene gives it.
		GameObject player = GameObject.Find("Player"), other = GameObject.Find(name);
		// The collision is sent straight to the player's scripts with no physics contact.
		// DontRequireReceiver keeps the call quiet if no script handles it.
		if (player == null || other == null) Console.WriteLine("nothing named " + name + " to hit");
		else player.SendMessage("OnCollisionEnter2D", new Collision2D(other), SendMessageOptions.DontRequireReceiver);
	}

	static void Status()
	{
		ElvoniaTools et = Object.FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		Menu menu = Object.FindObjectOfType(typeof(Menu)) as Menu;
		// The names of the menus that are showing, joined with a plus, for example Pause+Game. The
		// m check skips entries that are null or destroyed.
		string menus = menu == null ? "-" : string.Join("+", menu.menus.Where(m => m && m.gameObject.activeSelf).Select(m => m.name));
		// Before ElvoniaTools exists, or after it is gone, only the clock is printed.
		if (et == null) Console.WriteLine("t={0:F2} no ElvoniaTools", Time.realtimeSinceStartup);
		else Console.WriteLine("t={0:F2} state={1} menu={2} score={3} lives={4} clock={5} level={6} xp={7:F0} coins={8}",
			Time.realtimeSinceStartup, et.state, menus == string.Empty ? "-" : menus, et.score, et.lives, et.clock, et.level, et.xp, et.currency);
	}

	/// <summary>
	/// Without a parent the object sits at the scene root; a null tag leaves the default tag.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, string tag = null, int layer = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		if (tag != null) go.tag = tag;
		go.layer = layer;
		return go;
	}

	// The first scene: the shared ElvoniaTools, which loads the game's own scene.
	static void Boot()
	{
		GameObject go = Make("ElvoniaTools");
		go.AddComponent<AudioSource>();
		ElvoniaTools et = go.AddComponent<ElvoniaTools>();
		et.gameName = game;
		et.productName = game;
		et.scoreIDs = new[] { "level1", "level2", "level3" };
		et.xpSoundClip = new AudioClip("xp");
		et.levelUpSoundClip = new AudioClip("levelup");
		// The score template is built as a prefab, so it stays out of the scene. ElvoniaTools
		// keeps its transform.
		et.onscreenScorePrefab = Engine.Prefab("OnscreenScore", p =>
		{
			UIOnScreenScore score = p.AddComponent<UIOnScreenScore>();
			score.myTextMesh = p.AddComponent<TextMesh>();
		}).transform;
	}

	/// <summary>
	/// These games use level scenes, a Restart title button, and Street and Hats menus, and they
	/// get their hazards from LevelScene.
	/// </summary>
	static readonly string[] levelGame = { "Halloweeen", "Knight", "TurkeyBounce" };

	// The buttons each menu offers, per game; every game also has Black, Fade, Splash and Game.
	static string[][] MenuTable()
	{
		// The level games handle Restart on the title: its first press shows Start, later ones
		// reload the level.
		string[] title = { "Title", levelGame.Contains(game) ? "Restart" : "Start", "MoreGames", "ShowScores", "Music", "Cheats" };
		// TurkeyBounce's title adds Upgrades and Share; Halloweeen and Knight add Street and Hats
		// instead.
		if (game == "TurkeyBounce") title = title.Concat(new[] { "Upgrades", "Share" }).ToArray();
		else if (levelGame.Contains(game)) title = title.Concat(new[] { "Street", "Hats" }).ToArray();
		// In each entry the first name is the menu and the rest are its buttons.
		string[][] common =
		{
			title,
			new[] { "Start", "Tap" },
			new[] { "Pause", "Resume", "Exit" },
			new[] { "Quit", "Resume", "Exit" },
			new[] { "GameOver", "Restart", "Title", "ShowScores", "Twitter", "Facebook" },
			new[] { "AwardXP" }, new[] { "AwardItem", "Restart", "Title" },
			new[] { "Promo", "PromoGet", "PromoClose" },
		};
		string[][] extra;
		// Panda adds an Intro menu, FlappyAlien adds none, and Halloweeen and Knight fall through
		// to the last branch.
		if (game == "Panda") extra = new[] { new[] { "Intro", "Start" } };
		else if (game == "TurkeyBounce") extra = new[]
		{
			new[] { "Twitter", "TwitterRedeem", "Title" }, new[] { "Upgrades", "upgrade_truck", "BuyYes", "BuyNo", "Return" },
			new[] { "AwardUpgrades", "Return" }, new[] { "AwardCurrency", "Title" }, new[] { "Screenshot" },
			new[] { "Hats", "BuyYes", "BuyNo", "Title" }, new[] { "Cheats", "CheatLevelUp", "CheatCoinsAdd", "CheatWin", "Title" },
		};
		else if (game == "FlappyAlien") extra = new string[0][];
		else extra = new[]
		{
			new[] { "Street", "Level1", "Level2", "Level3" }, new[] { "Hats", "BuyYes", "BuyNo", "Title" }, new[] { "Party" },
			new[] { "Cheats", "CheatToggle", "CheatLevelUp", "CheatLevelDown", "CheatCoinsAdd", "CheatCoinsLess", "CheatWin", "CheatRestart", "CheatReset", "Title" },
		};
		// Menus are created in this order: the four fixed menus, then the common ones, then the
		// game's extras.
		return new[] { new[] { "Black" }, new[] { "Fade" }, new[] { "Splash", "Title" }, new[] { "Game" } }.Concat(common).Concat(extra).ToArray();
	}

	// The game's scene: GameControl with its controller, the menus, the HUD, the camera and the player.
	static void GameScene()
	{
		GameObject control = Make("GameControl");
		// Twenty multipliers rising by ten: 100, 110, up to 290 when i is 19.
		int[] xpMultipliers = Enumerable.Range(0, 20).Select(i => 100 + 10 * i).ToArray();
		string[] levels = { "Level1", "Level2", "Level3" };
		switch (game)
		{
			case "FlappyAlien": control.AddComponent<FlappyAlien>(); break;
			case "Panda": control.AddComponent<Panda>(); break;
			case "Halloweeen":
				Halloweeen h = control.AddComponent<Halloweeen>();
				h.levels = levels;
				h.xpMultipliers = xpMultipliers;
				break;
			case "Knight":
				Knight k = control.AddComponent<Knight>();
				k.levels = levels;
				k.xpMultipliers = xpMultipliers;
				break;
			case "TurkeyBounce":
				TurkeyBounce t = control.AddComponent<TurkeyBounce>();
				t.levels = levels;
				t.xpMultipliers = xpMultipliers;
				break;
		}

		GameObject menus = Make("Menus", control.transform);
		menus.AddComponent<Menu>();
		// Every menu becomes a child of Menus with a UITweener, and each of its buttons becomes a
		// child eUIButton.
		foreach (string[] entry in MenuTable())
		{
			GameObject menu = Make(entry[0], menus.transform);
			menu.AddComponent<UITweener>();
			for (int b = 1; b < entry.Length; b++)
			{
				eUIButton button = Make(entry[b], menu.transform).AddComponent<eUIButton>();
				// FlappyAlien's MoreGames calls the controller's own method, as its scene sets it.
				if (game == "FlappyAlien" && entry[b] == "MoreGames") button.actionMethod = "MoreGames";
			}
			// Only the Start menu also gets a PadTap object with CheckForPress.
			if (entry[0] == "Start") Make("PadTap", menu.transform).AddComponent<CheckForPress>();
		}
		GameObject hud = Make("HUD", menus.transform, "Overlay");
		GameObject score = Make("GameScore", hud.transform);
		score.AddComponent<UILabel>().text = "0";
		score.AddComponent<UIChanger>();
		GameObject clock = Make("GameClock", hud.transform);
		clock.AddComponent<UILabel>();
		clock.AddComponent<UIClock>();
		Make("GameLives", hud.transform).AddComponent<UILives>();
		GameObject xp = Make("GameXP", hud.transform);
		xp.AddComponent<UISprite>();
		xp.AddComponent<UIXP>();

		// The camera is tagged MainCamera so Camera.main can find it. It sits at z -10, and its
		// orthographic size of 6 spans 12 units of height.
		GameObject cam = Make("Main Camera", control.transform, "MainCamera");
		cam.transform.position = new Vector3(0, 1, -10);
		cam.AddComponent<Camera>().orthographicSize = 6;

		int playerLayer = LayerMask.NameToLayer("Player");
		// The name Player is what Hit looks up.
		GameObject player = Make("Player", control.transform, "Player", playerLayer);
		player.transform.position = new Vector3(0, 1, 0);
		player.AddComponent<Rigidbody2D>();
		player.AddComponent<CircleCollider2D>();
		Make("Body", player.transform).AddComponent<Animator>();
		switch (game)
		{
			case "FlappyAlien":
				// FlappyAlien reuses PandaPlayer together with its own jump and gravity scripts.
				player.AddComponent<Jump2D>().jumpForce = new Vector2(0, 6);
				player.AddComponent<GravityToggle>();
				player.AddComponent<PandaPlayer>();
				break;
			case "Panda":
				player.AddComponent<JumpFloat2D>().jumpSounds = new[] { new AudioClip("jump") };
				player.AddComponent<PandaPlayer>();
				break;
			case "Halloweeen":
				player.AddComponent<Hop2D>();
				player.AddComponent<HalloweeenPlayer>();
				break;
			case "Knight":
				player.AddComponent<Hop2D1>();
				player.AddComponent<KnightPlayer>();
				break;
			case "TurkeyBounce":
				player.AddComponent<HopAnalog2D>();
				player.AddComponent<TurkeyBouncePlayer>();
				// Only TurkeyBounce's camera follows the player.
				cam.AddComponent<Camera2D>().follow = player.transform;
				break;
		}
		// FlappyAlien and Panda load no level scene, so their ground, spikes and pit go into the
		// game scene at the root.
		if (!levelGame.Contains(game)) Hazards(null);
	}

	// A level: Level and Scenery, with ground, a pickup, the winning star, an enemy, spikes and a pit.
	static void LevelScene()
	{
		GameObject level = Make("Level");
		LevelData data = level.AddComponent<LevelData>();
		data.gameName = game;
		data.music = new AudioClip("music");
		GameObject scenery = Make("Scenery");
		scenery.AddComponent<AnimChanger>();
		// In a level the hazards are children of Level. Along x the pickup is at 3, the enemy at
		// 8, the spikes at 10 and the star at 20.
		Hazards(level.transform);
		GameObject pickup = Make("Pickup", level.transform, "Pickup");
		pickup.transform.position = new Vector3(3, 1, 0);
		pickup.AddComponent<Pickup>().currency = 1;
		GameObject star = Make("Star", level.transform, "Pickup");
		star.transform.position = new Vector3(20, 4, 0);
		// The star carries the same Pickup tag and script as the pickup, but it is set to win the
		// level.
		star.AddComponent<Pickup>().winLevel = true;
		GameObject enemy = Make("Enemy", level.transform, "Enemy");
		enemy.transform.position = new Vector3(8, 1, 0);
		enemy.AddComponent<Rigidbody2D>();
		enemy.AddComponent<BoxCollider2D>();
		Make("Body", enemy.transform).AddComponent<Animator>();
		enemy.AddComponent<NPC>().range = 3;
	}

	static void Hazards(Transform parent)
	{
		// The ground is a 40 by 1 box at the origin.
		Make("Ground", parent, "Ground", LayerMask.NameToLayer("Ground")).AddComponent<BoxCollider2D>().size = new Vector2(40, 1);
		Make("Spikes", parent, "Damage", LayerMask.NameToLayer("Damage")).transform.position = new Vector3(10, 0, 0);
		// The pit has no collider; it is only an object tagged Fall at y -8.
		Make("Pit", parent, "Fall").transform.position = new Vector3(0, -8, 0);
	}
}
