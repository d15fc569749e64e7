using UnityEngine;
using Xunit;

// Enemies and collectables.
public class EnemyPickupTests
{
	/// <summary>
	/// The setup delegate runs inside the same build callback right after AddComponent, so the
	/// NPC's fields are set while the object is being built; the Body child with an Animator is the
	/// art whose scale the NPC flips.
	/// </summary>
	static NPC Npc(Vector3 at, System.Action<NPC> set)
	{
		GameObject body = null;
		Engine.Build(() =>
		{
			body = World.Make("Orc", null, "Enemy");
			body.transform.position = at;
			body.AddComponent<Rigidbody2D>();
			body.AddComponent<BoxCollider2D>();
			World.Make("Body", body.transform).AddComponent<Animator>();
			set(body.AddComponent<NPC>());
		});
		return body.GetComponent<NPC>();
	}

	static Rigidbody2D Body(Component c) { return c.GetComponent<Rigidbody2D>(); }

	[Fact]
	public void ANpcWalksTurnsPastItsRangeAndWaitsAfterTwoQuickTurns()
	{
		Level.Start();
		NPC npc = Npc(Vector3.zero, n => n.range = 3);
		World.Run(1f);
		// With range 3 from x 0, the NPC starts walking left at speed 1 and its art child is
		// mirrored with scale x -1.
		Assert.Equal(-1, Body(npc).velocity.x);
		Assert.Equal(-1, npc.transform.GetChild(0).localScale.x);

		npc.transform.position = new Vector3(-3.1f, 0, 0);
		Engine.Step();
		// At x -3.1 it is past its range on the left, so one step turns it right and unmirrors the
		// art.
		Assert.Equal(1, Body(npc).velocity.x);
		Assert.Equal(1, npc.transform.GetChild(0).localScale.x);

		npc.transform.position = new Vector3(3.1f, 0, 0);
		Engine.Step();
		// Passing 3.1 on the right is a second turn soon after the first, so it stops and sets the
		// stopped animator bool instead; after 3.1 s it walks again at speed 1.
		Assert.Equal(0, Body(npc).velocity.x);
		Assert.True(npc.GetComponentInChildren<Animator>().GetBool("stopped"));
		npc.transform.position = Vector3.zero;
		World.Run(3.1f);
		Assert.Equal(1, Mathf.Abs(Body(npc).velocity.x));
	}

	[Theory]
	[InlineData("LevelWon")]
	[InlineData("Collected")]
	public void AWaitingNpcStaysStillOnceTheLevelIsWonOrItDiesAndIsDynamicWhenReused(string end)
	{
		Level.Start();
		NPC npc = Npc(Vector3.zero, n => { n.range = 3; n.fallOnDie = false; });
		World.Run(1f);
		npc.transform.position = new Vector3(-3.1f, 0, 0);
		Engine.Step();
		npc.transform.position = new Vector3(3.1f, 0, 0);
		Engine.Step();
		// Once stopped this way, LevelWon or Collected keeps it at zero even past the wait that
		// otherwise restarts it.
		npc.SendMessage(end, npc.gameObject);
		npc.transform.position = Vector3.zero;
		World.Run(3.1f);
		Assert.Equal(0, Body(npc).velocity.x);
		npc.SendMessage("ElvoniaReset");
		// ElvoniaReset makes the body dynamic again.
		Assert.False(Body(npc).isKinematic);
	}

	[Fact]
	public void ANpcThatNeverFallsTurnsAtALedge()
	{
		Level.Start();
		// The floor is 4 wide at x 0, spanning -2 to 2. Moved to x 2, it spans 0 to 4 and leaves
		// no floor ahead on the left, so the NPC turns right within 0.15 s.
		BoxCollider2D floor = Level.Block("Floor", new Vector3(0, -0.5f, 0), new Vector2(4, 0.2f));
		NPC npc = Npc(Vector3.zero, n => n.neverFall = true);
		World.Run(1f);
		Assert.Equal(-1, Body(npc).velocity.x);
		floor.transform.position = new Vector3(2, -0.5f, 0);
		World.Run(0.15f);
		Assert.Equal(1, Body(npc).velocity.x);
	}

	[Fact]
	public void ANpcIsHitDiesScoresAndIsReused()
	{
		ElvoniaTools et = Level.Start();
		AudioClip die = new AudioClip("die");
		NPC npc = Npc(Vector3.zero, n =>
		{
			n.hitsToDie = 2;
			n.objectID = "orc";
			n.dieSound = die;
			n.dieObject = Engine.Prefab("Poof").transform;
			n.reuseAfterSeconds = 2;
			n.attackHP = 3;
			n.GetComponentInChildren<Animator>().transform.rotation = Quaternion.Euler(0, 0, 10);
		});
		GameObject player = Level.Body("Player", new Vector3(0, 1, 0), "Player", "Player", typeof(Hop2D));
		World.Run(1f);
		// Two hits in the same frame count once: 10 points, the player is bounced up at 12 and the
		// NPC turns to +1, while hitsToDie 2 keeps it alive.
		npc.SendMessage("Collected", player);
		npc.SendMessage("Collected", player);
		Assert.Equal(10, et.score);
		Assert.Equal(12, Body(player.transform).velocity.y);
		Assert.Equal(1, Body(npc).velocity.x);

		World.Run(0.2f);
		// 0.2 s later the second hit kills it, giving 20 points, one orc in the stats, the die
		// sound as the latest one-shot, a Poof clone, the collider off and an upward velocity of
		// 15.
		npc.SendMessage("Collected", player);
		Assert.Equal(20, et.score);
		Assert.Equal(1, et.GetStat("orc"));
		Assert.Equal(die, Level.effects.oneShots[Level.effects.oneShots.Count - 1]);
		Assert.NotNull(GameObject.Find("Poof(Clone)"));
		Assert.False(npc.GetComponent<BoxCollider2D>().enabled);
		Assert.Equal(15, Body(npc).velocity.y);
		World.Run(0.2f);
		npc.SendMessage("Collected", player);
		// A hit on a dead NPC scores nothing; after reuseAfterSeconds, 2, the object is
		// deactivated.
		Assert.Equal(20, et.score);
		World.Run(2f);
		Assert.False(npc.gameObject.activeSelf);

		npc.gameObject.SetActive(true);
		Transform art = npc.GetComponentInChildren<Animator>().transform;
		art.rotation = Quaternion.Euler(0, 0, 90);
		// Reset restores the 10 degree art rotation from the build, not the 90 set just before,
		// re-enables the collider and walks left again.
		npc.SendMessage("ElvoniaReset");
		Assert.Equal(10, art.eulerAngles.z, 3);
		Assert.True(npc.GetComponent<BoxCollider2D>().enabled);
		Assert.Equal(-1, Body(npc).velocity.x);

		npc.SendMessage("LevelWon");
		Assert.Equal(0, Body(npc).velocity.x);
		npc.transform.position = new Vector3(-10, 0, 0);
		Engine.Step();
		// After LevelWon it stays still even at x -10, past its range.
		Assert.Equal(0, Body(npc).velocity.x);
		npc.SendMessage("ElvoniaReset");
		npc.transform.position = new Vector3(0, -11, 0);
		Engine.Step();
		// After a reset, dropping to y -11 deactivates it within one step.
		Assert.False(npc.gameObject.activeSelf);
	}

	[Fact]
	public void Npc2PatrolsAndDiesWithItsOwnRules()
	{
		ElvoniaTools et = Level.Start();
		GameObject body = null;
		Engine.Build(() =>
		{
			body = World.Make("Slime", null, "Enemy");
			body.AddComponent<Rigidbody2D>();
			body.AddComponent<BoxCollider2D>();
			World.Make("Body", body.transform).AddComponent<Animator>();
			NPC2 npc = body.AddComponent<NPC2>();
			npc.range = 2;
			npc.dieObject = Engine.Prefab("Splat").transform;
		});
		// NPC2 is checked right after Build with no step, and it already walks left.
		Assert.Equal(-1, Body(body.transform).velocity.x);
		body.transform.position = new Vector3(-2.5f, 0, 0);
		Engine.Step();
		Assert.Equal(1, Body(body.transform).velocity.x);
		Body(body.transform).velocity = new Vector2(0.95f, 0);
		Engine.Step();
		// After the turn at -2.5, past range 2, a speed below 1 set from outside is left alone by
		// the next step.
		Assert.Equal(0.95f, Body(body.transform).velocity.x);

		body.SendMessage("Collected");
		// A single Collected is enough here: 10 points, then after 0.2 s the died bool and an
		// upward velocity of 22.
		Assert.Equal(10, et.score);
		World.Run(0.2f);
		Assert.True(body.GetComponentInChildren<Animator>().GetBool("died"));
		Assert.Equal(22, Body(body.transform).velocity.y, 3);
		body.SendMessage("ElvoniaReset");
		Assert.True(body.GetComponent<BoxCollider2D>().enabled);
	}

	[Fact]
	public void APickupNeedsItsItemsAndPaysOutOnce()
	{
		ElvoniaTools et = Level.Start();
		Transform parent = World.Make("Garden").transform;
		Pickup door = Level.Add<Pickup>("Door", Vector3.zero, p =>
		{
			p.itemsNeeded = new[] { "Gold_Key" };
			p.currency = 2;
			p.objectID = "door";
			p.winLevel = true;
			p.collectObject = Engine.Prefab("Sparkle").transform;
		});
		door.transform.parent = parent;
		GameObject player = World.Make("Player");
		GameObject hand = World.Make("Hand", player.transform);

		door.SendMessage("Collected", player);
		// Without a Gold_Key under the collector, the pickup shows the item name with a space for
		// the underscore and a question mark, and pays nothing.
		Assert.Equal("Gold Key?", GameObject.Find("OnscreenScore(Clone)").GetComponent<TextMesh>().text);
		Assert.Equal(0, et.score);

		// The key is a grandchild of the player, under Hand, and is still found. Of the two
		// collects only the first pays: 10 points, currency up by its 2, one door stat, the level
		// won, a Sparkle clone and the door hidden.
		GameObject key = World.Make("Gold_Key", hand.transform);
		door.SendMessage("Collected", player);
		door.SendMessage("Collected", player);
		Assert.Equal(10, et.score);
		Assert.Equal(7, et.currency);
		Assert.Equal(1, et.GetStat("door"));
		Assert.Equal("levelWon", et.state);
		Assert.NotNull(GameObject.Find("Sparkle(Clone)"));
		Assert.False(door.gameObject.activeSelf);
		World.Run(0.05f);
		// The used key is destroyed within 0.05 s, so the bool check on it is false.
		Assert.False(key);

		Pickup rare = Level.Add<Pickup>("Rare", Vector3.zero, p => p.chanceOfAppearing = 0);
		// With chanceOfAppearing at 0, the pickup is hidden as soon as it is added.
		Assert.False(rare.gameObject.activeSelf);
	}

	[Fact]
	public void AnAttachmentRidesOnTheCollectorUntilItIsThrown()
	{
		ElvoniaTools et = Level.Start();
		GameObject player = World.Make("Player");
		Transform head = World.Make("Head", World.Make("Body", player.transform).transform).transform;
		head.position = new Vector3(0, 2, 0);
		Attach hat = null;
		Transform level = World.Make("Level").transform;
		Engine.Build(() =>
		{
			GameObject go = World.Make("Pickup", level);
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<PolygonCollider2D>();
			hat = go.AddComponent<Attach>();
			hat.objectID = "Top_Hat";
			hat.attachToObjectNamed = "Head";
			hat.offset = new Vector3(0, 0.5f, 0);
			hat.delayBeforeActive = 0.5f;
			hat.angle = 30;
			hat.scale = new Vector3(2, 2, 2);
		});
		// The object takes its objectID as its name.
		Assert.Equal("Top_Hat", hat.name);
		hat.SendMessage("Collected", player);
		// A collect before delayBeforeActive, 0.5 s, leaves it under Level.
		Assert.Same(level, hat.transform.parent);

		World.Run(0.6f);
		hat.SendMessage("Collected", player);
		Assert.Same(head, hat.transform.parent);
		// It is attached under Head at (0, 2, 0) plus the offset (0, 0.5, 0), made kinematic, and
		// named onscreen with a space for the underscore and The in front.
		Assert.Equal(new Vector3(0, 2.5f, 0), hat.transform.position);
		Assert.True(hat.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal("The Top Hat", GameObject.Find("OnscreenScore(Clone)").GetComponent<TextMesh>().text);

		player.BroadcastMessage("ThrowAttached");
		Assert.Same(level, hat.transform.parent);
		// When thrown it goes back under Level as a solid collider. A collect straight after is
		// refused, and after 1.1 s it can be picked up again.
		Assert.False(hat.GetComponent<PolygonCollider2D>().isTrigger);
		hat.SendMessage("Collected", player);
		Assert.Same(level, hat.transform.parent);
		World.Run(1.1f);
		hat.SendMessage("Collected", player);
		Assert.Same(head, hat.transform.parent);

		// A reset before the throw puts it back where it started, as it was.
		player.BroadcastMessage("ElvoniaReset");
		Assert.Same(level, hat.transform.parent);
		Assert.Equal(Vector3.zero, hat.transform.position);
		Assert.Equal(Vector3.one, hat.transform.localScale);
		Assert.Equal(0, hat.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void ARecycledObjectScoresOnceBelowThePlayerAndStartsAgainPastTheBottom()
	{
		ElvoniaTools et = Level.Start();
		World.Make("Player").transform.position = new Vector3(0, 0, 0);
		Rigidbody rock = Level.Add<Rigidbody>("Rock", new Vector3(0, 8, 0));
		rock.gameObject.AddComponent<Recycle>();
		Engine.Step();
		// The first step gives the rock a spin of 4 about z, in either direction.
		Assert.Equal(4, Mathf.Abs(rock.angularVelocity.z));
		rock.transform.position = new Vector3(0, -1, 0);
		World.Run(0.1f);
		// Falling below the player at y 0 scores 1. Past the bottom at y -9 it goes back to its
		// start at y 8, and it can then score again.
		Assert.Equal(1, et.score);
		rock.transform.position = new Vector3(0, -9, 0);
		Engine.Step();
		Assert.Equal(new Vector3(0, 8, 0), rock.transform.position);
		rock.transform.position = new Vector3(0, -1, 0);
		Engine.Step();
		Assert.Equal(2, et.score);
	}

	[Fact]
	public void ActivatedByPlayerScoresOnceARoundAndColoursTheSceneWhichFadesBackOnlyIfSet()
	{
		ElvoniaTools et = Level.Start("title");
		ColorChanger tint = null;
		ActivatedByPlayer pad = null;
		Engine.Build(() =>
		{
			GameObject control = GameObject.Find("GameControl");
			GameObject sky = World.Make("Sky", control.transform);
			sky.AddComponent<SpriteRenderer>();
			tint = sky.AddComponent<ColorChanger>();
			pad = World.Make("Pad").AddComponent<ActivatedByPlayer>();
			pad.startObject = World.Make("Off", pad.transform);
			pad.activatedObject = World.Make("On", pad.transform);
			pad.changeColor = Color.red;
		});
		Engine.Step();
		pad.SendMessage("Activated");
		// Activated is ignored while the state is title.
		Assert.Equal(0, et.score);

		et.state = "playing";
		pad.SendMessage("Activated");
		pad.SendMessage("Activated");
		// Of two activations while playing only the first scores and hides startObject; 1.2 s
		// later the sky's SpriteRenderer is red.
		Assert.Equal(1, et.score);
		Assert.False(pad.startObject.activeSelf);
		World.Run(1.2f);
		Assert.Equal(Color.red, tint.GetComponent<SpriteRenderer>().color);
		pad.SendMessage("ElvoniaReset");
		Assert.True(pad.startObject.activeSelf);

		World.Run(1.5f);
		// Reset shows startObject again, but with fadeBack off the red stays.
		Assert.Equal(Color.red, tint.GetComponent<SpriteRenderer>().color);
		tint.fadeBack = true;
		tint.SendMessage("ChangeColor", Color.green);
		World.Run(3.2f);
		// With fadeBack set, a change to green has faded back to white within 3.2 s.
		Assert.Equal(Color.white, tint.GetComponent<SpriteRenderer>().color);
		// It fades back once, and leaves a colour set later alone.
		tint.GetComponent<SpriteRenderer>().color = Color.green;
		World.Run(3f);
		Assert.Equal(Color.green, tint.GetComponent<SpriteRenderer>().color);
	}
}
