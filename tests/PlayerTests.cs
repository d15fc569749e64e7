/*
 * Exercises the player scripts against the shared tools object by making bodies with Level.Body
 * and faking contacts with Level.Touch, then checking score, lives, state, velocity and animator
 * flags. The tests rely on the order of contacts and on the simulated clock, since hits start a
 * blink in which further damage is ignored. Each game's player gets its own test, and a theory
 * covers the height bonus and explosion they share.
 */
using UnityEngine;
using Xunit;

// Player collisions.
public class PlayerTests
{
	/// <summary>
	/// Every pickup made here is worth 10, so score changes come in steps of 10.
	/// </summary>
	static GameObject Pickup(string name, Vector3 at, string tag = "Pickup")
	{
		return Level.Add<Pickup>(name, at, p => p.score = 10, tag).gameObject;
	}

	[Fact]
	public void HalloweeenPlayerCollectsStompsAndIsHurtByWhatItTouches()
	{
		ElvoniaTools et = Level.Start();
		// With no lives, damage costs score instead of a life.
		et.startLives = 0;
		GameObject player = Level.Body("Player", new Vector3(0, 1, 0), "Player", "Player", typeof(Hop2D), typeof(HalloweeenPlayer));
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		Level.Touch(player, Pickup("Candy", new Vector3(1, 1, 0)));
		Assert.Equal(10, et.score);

		Level.Touch(player, Pickup("Ghost", new Vector3(0, 0.9f, 0), "Enemy"));
		Assert.Equal(20, et.score);
		// The ghost just below the player is stomped: it scores 10 and bounces the player up at
		// 12.
		Assert.Equal(12, body.velocity.y);

		body.velocity = new Vector2(3, 0);
		Level.Touch(player, Pickup("Bat", new Vector3(0, 0.95f, 0), "Enemy"));
		Assert.Equal(10, et.score);
		// The bat hit costs 10 points and throws the player back, turning x velocity 3 into -3
		// with an upward 15.
		Assert.Equal(new Vector2(-3, 15), body.velocity);
		Level.Touch(player, World.Make("Spikes", null, "Damage"));
		Assert.Equal(0, et.score);

		World.Run(2f);
		et.startLives = 2;
		et.lives = 2;
		Level.Touch(player, World.Make("Spikes2", null, "Damage"));
		Assert.Equal(1, et.lives);
		World.Run(1f);
		GameObject spikes = World.Make("Spikes3", null, "Damage");
		Level.Touch(player, spikes);
		World.Run(0.9f);
		// The second hit started the blink again, so the third still finds the player blinking.
		Level.Touch(player, spikes);
		Assert.Equal(1, et.lives);
		World.Run(2f);
		// Two seconds later the blink has ended and the art child is visible again.
		Assert.True(player.transform.GetChild(0).gameObject.activeSelf);
		Level.Touch(player, World.Make("Spikes4", null, "Damage"));
		Assert.Equal("gameOver", et.state);
		Assert.True(player.GetComponentInChildren<Animator>().GetBool("died"));
		// The last life lost ends the game, sets the died animator flag and turns the collider
		// into a trigger.
		Assert.True(player.GetComponent<CircleCollider2D>().isTrigger);

		player.SendMessage("ElvoniaReset");
		Assert.Equal(new Vector3(0, 1, 0), player.transform.position);
		et.state = "playing";
		Level.Touch(player, World.Make("Pit", null, "Fall"));
		Assert.Equal("gameOver", et.state);
	}

	[Theory]
	[InlineData(typeof(HalloweeenPlayer), 1f, 100)]
	[InlineData(typeof(KnightPlayer), 5f, 200)]
	[InlineData(typeof(TurkeyBouncePlayer), -9f, 50)]
	public void AWonLevelAddsAHeightBonusAndAGameOverAnExplosion(System.Type script, float y, int bonus)
	{
		ElvoniaTools et = Level.Start();
		GameObject player = Level.Body("Player", new Vector3(0, y, 0), "Player", "Player", script);
		Engine.Build(() => player.SendMessage("ElvoniaReset"));
		// The explosion field is set by reflection because the three player types share no shown
		// base type for it.
		player.GetComponent(script).GetType().GetField("explodeObject").SetValue(player.GetComponent(script), Engine.Prefab("Boom").transform);
		player.SendMessage("LevelWon");
		// The bonus depends on the height the player reached: y 1 gives 100 for one player, y 5
		// gives 200 for another and y -9 gives 50 for the third.
		Assert.Equal(bonus, et.score);
		player.SendMessage("GameOver");
		Assert.NotNull(GameObject.Find("Boom(Clone)"));
	}

	[Fact]
	public void KnightPlayerIsAttackedByAnEnemyItMeetsFromBelow()
	{
		ElvoniaTools et = Level.Start();
		et.startLives = 3;
		et.lives = 3;
		GameObject player = Level.Body("Player", Vector3.zero, "Player", "Player", typeof(KnightPlayer));
		GameObject enemy = Level.Body("Orc", new Vector3(0, 0.5f, 0), "Enemy", null);
		Engine.Build(() => enemy.AddComponent<NPC>().attackHP = 2);
		Level.Touch(player, enemy);
		// Touching an enemy from below costs its attackHP of 2 lives, taking 3 down to 1.
		Assert.Equal(1, et.lives);
		World.Run(0.2f);
		Level.Touch(player, enemy);
		World.Run(0.1f);
		Level.Touch(player, enemy);
		// Hits 0.2 and 0.3 seconds later fall inside the blink and cost nothing.
		Assert.Equal(1, et.lives);

		player.transform.position = new Vector3(0, 1, 0);
		World.Run(0.5f);
		Level.Touch(player, enemy);
		Assert.Equal(1, et.lives);
		// From above, the same enemy is stomped for 10 points with no life lost.
		Assert.Equal(10, et.score);
	}

	[Fact]
	public void TurkeyBouncePlayerEndsTheRoundOnAHitAndCountsItsHeightAndAbilities()
	{
		ElvoniaTools et = Level.Start();
		et.level = 11;
		GameObject player = Level.Body("Player", new Vector3(1, 7, 0), "Player", "Player", typeof(HopAnalog2D), typeof(TurkeyBouncePlayer));
		player.GetComponent<HopAnalog2D>().canUpgrade = false;
		player.SendMessage("ElvoniaReset");
		// Level 11 with upgrades off gives three jumps after ElvoniaReset.
		Assert.Equal(3, player.GetComponent<HopAnalog2D>().maxJumps);
		World.Run(1.1f);
		Assert.Equal(2, et.multiplier);
		player.transform.position = new Vector3(-1, 7, 0);
		World.Run(0.5f);
		// The multiplier comes from height while on the x 1 side and drops to 0 on the x -1 side.
		Assert.Equal(0, et.multiplier);

		et.level = 15;
		player.transform.position = new Vector3(1, 30, 0);
		player.SendMessage("ElvoniaReset");
		player.transform.position = new Vector3(1, 30, 0);
		World.Run(0.5f);
		// At level 15 and height 30 the multiplier reaches 5; landing on the floor resets it to 0.
		Assert.Equal(5, et.multiplier);
		Level.Touch(player, World.Make("Floor"));
		World.Run(0.05f);
		Assert.Equal(0, et.multiplier);

		et.startLives = 2;
		et.lives = 2;
		Level.Touch(player, World.Make("Fox", null, "Damage"));
		Assert.Equal(1, et.lives);
		Assert.True(player.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal("gameOver", et.state);
		Level.Touch(player, World.Make("Fox2", null, "Damage"));
		// The first hit costs a life, freezes the body and ends the round, so a second hit costs
		// nothing more.
		Assert.Equal(1, et.lives);
	}

	[Fact]
	public void PandaPlayerIsGroundedScoresAndEndsTheRoundOnDamage()
	{
		ElvoniaTools et = Level.Start();
		GameObject player = Level.Body("Player", new Vector3(0, 1, 0), "Player", "Player", typeof(JumpFloat2D), typeof(PandaPlayer));
		player.GetComponent<JumpFloat2D>().jumpSounds = new[] { new AudioClip("jump") };
		BoxCollider2D ground = Level.Block("Ledge", new Vector3(0, 0.6f, 0), new Vector2(2, 0.2f), "Ground", "Ground");
		ActivatedByPlayer lit = null;
		Engine.Build(() =>
		{
			lit = ground.gameObject.AddComponent<ActivatedByPlayer>();
			lit.startObject = World.Make("Dark", ground.transform);
			lit.activatedObject = World.Make("Lit", ground.transform);
		});
		Engine.Step();
		Assert.True(player.GetComponentInChildren<Animator>().GetBool("grounded"));
		// Standing on a Ground ledge sets grounded, scores 1 and switches the ledge's
		// ActivatedByPlayer to its lit child.
		Assert.Equal(1, et.score);
		Assert.True(lit.activatedObject.activeSelf);
		player.transform.position = new Vector3(3, 1, 0);
		Engine.Step();
		// The player is held at its x, so a move to x 3 is undone on the next frame.
		Assert.Equal(new Vector3(0, 1, 0), player.transform.position);

		Collider2D gate = World.Make("Gate", null, "Score").AddComponent<BoxCollider2D>();
		player.SendMessage("OnTriggerEnter2D", gate);
		player.SendMessage("OnTriggerEnter2D", gate);
		// The same Score gate sent twice counts once.
		Assert.Equal(2, et.score);

		ground.enabled = false;
		Engine.Step();
		Assert.False(player.GetComponentInChildren<Animator>().GetBool("grounded"));
		Level.Block("Pipe", new Vector3(0.8f, 0.8f, 0), new Vector2(0.2f, 0.2f), null, "Damage");
		Engine.Step();
		// A Damage block the player overlaps ends the round as soon as the frame runs.
		Assert.Equal("gameOver", et.state);

		foreach (string tag in new[] { "Damage", "Fall" })
		{
			et.state = "playing";
			Level.Touch(player, World.Make(tag, null, tag));
			Assert.Equal("gameOver", et.state);
		}
		Transform art = player.transform.GetChild(0);
		Vector3 artAt = art.localPosition;
		player.GetComponent<PandaPlayer>().explodeObject = Engine.Prefab("Boom").transform;
		player.SendMessage("GameOver");
		player.SendMessage("ElvoniaReset");
		// ElvoniaReset after GameOver restores the art child's local position.
		Assert.Equal(artAt, art.localPosition);
	}
}
