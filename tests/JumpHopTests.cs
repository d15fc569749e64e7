/*
 * Exercises the player movement scripts on bodies built by Level.Body. Input is faked with
 * Input.SetKey, SetAxis and SetMouseButton, and time moves through World.Run or single Engine.Step
 * calls. Most assertions read Rigidbody2D.velocity after the frame a script acted in, so tests
 * zero or set the velocity themselves to tell a new push from leftover motion. Hopper's ground
 * block is disabled or moved to put the player in the air, and the state on ElvoniaTools gates
 * input.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jumping and hopping players.
public class JumpHopTests
{
	/// <summary>
	/// Holds the key for the given time, 0.05 seconds by default, then releases it so the next
	/// press starts fresh.
	/// </summary>
	static void Hold(KeyCode key, float seconds = 0.05f)
	{
		Input.SetKey(key, true);
		World.Run(seconds);
		Input.SetKey(key, false);
	}

	[Fact]
	public void Jump2DJumpsOnATapAndBoostsItsParticles()
	{
		Level.Start("title");
		AudioClip jump = new AudioClip("jump");
		GameObject player = Level.Body("Player", Vector3.zero, null, null, typeof(ParticleSystem), typeof(ParticleBooster));
		// Building it inside Engine.Build sets jumpForce and jumpSound before Jump2D wakes.
		Engine.Build(() => { Jump2D j = player.AddComponent<Jump2D>(); j.jumpForce = new Vector2(0, 6); j.jumpSound = jump; });
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		// In the title state a held Space does nothing.
		Hold(KeyCode.Space);
		Assert.Equal(Vector2.zero, body.velocity);

		Games.tools.state = "playing";
		Input.SetMouseButton(0, true);
		Engine.Step();
		// In playing, a mouse press sets the velocity to jumpForce and plays jumpSound on the
		// effects source.
		Assert.Equal(new Vector2(0, 6), body.velocity);
		Assert.Equal(jump, Level.effects.oneShots.Last());
		body.velocity = Vector2.zero;
		Engine.Step();
		// The jump boosts emission to 90-100; it drops to 30-45 after 0.2 seconds and to 0 after
		// 0.4. The zeroed velocity also shows that the held button does not jump again.
		Assert.InRange(player.GetComponent<ParticleSystem>().emissionRate, 90, 100);
		World.Run(0.2f);
		Assert.Equal(Vector2.zero, body.velocity);
		Assert.InRange(player.GetComponent<ParticleSystem>().emissionRate, 30, 45);
		World.Run(0.2f);
		Assert.Equal(0, player.GetComponent<ParticleSystem>().emissionRate);
	}

	[Fact]
	public void Boost2DClimbsWhileHeldAndFadesItsSound()
	{
		Level.Start();
		GameObject player = Level.Body("Player", Vector3.zero, null, null, typeof(AudioSource), typeof(Boost2D));
		AudioSource audio = player.GetComponent<AudioSource>();
		// While Space is held the body climbs at (0, 6), and the volume rises from 0.4-0.7 to 1
		// within 0.15 seconds; releasing Space fades it.
		Input.SetKey(KeyCode.Space, true);
		World.Run(0.05f);
		Assert.Equal(new Vector2(0, 6), player.GetComponent<Rigidbody2D>().velocity);
		Assert.InRange(audio.volume, 0.4f, 0.7f);
		World.Run(0.1f);
		Assert.Equal(1, audio.volume);
		Input.SetKey(KeyCode.Space, false);
		World.Run(0.025f);
		Assert.InRange(audio.volume, 0.3f, 0.7f);
		Input.SetKey(KeyCode.Space, true);
		// In gameOver the sound is cut to 0 at once, even with Space held.
		Games.tools.state = "gameOver";
		Engine.Step();
		Assert.Equal(0, audio.volume);

		World.Reset();
		// Built after World.Reset, with no AudioSource and no booted tools, the Boost2D's object
		// is gone after one step.
		GameObject lone = Level.Body("Lone", Vector3.zero, null, null, typeof(Boost2D));
		Engine.Step();
		Assert.False(lone);
	}

	[Fact]
	public void JumpFloat2DBoostsFallsFloatsAndLands()
	{
		Level.Start();
		AudioClip jump = new AudioClip("jump"), glide = new AudioClip("glide");
		GameObject player = Level.Body("Player", Vector3.zero);
		Engine.Build(() => { JumpFloat2D j = player.AddComponent<JumpFloat2D>(); j.jumpSounds = new[] { jump }; j.floatSound = glide; });
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		Animator animator = player.GetComponentInChildren<Animator>();

		Input.SetKey(KeyCode.Space, true);
		World.Run(0.1f);
		// A held Space jumps at (0, 10) and plays the single jumpSounds clip.
		Assert.Equal(new Vector2(0, 10), body.velocity);
		Assert.Equal(jump, Level.effects.oneShots.Last());
		// ReadyToJump and a release arm the next press, and a fall at -5 with no input is left
		// alone.
		player.SendMessage("ReadyToJump");
		Input.SetKey(KeyCode.Space, false);
		Engine.Step();
		body.velocity = new Vector2(0, -5);
		World.Run(0.1f);
		Assert.Equal(new Vector2(0, -5), body.velocity);

		Hold(KeyCode.Space, 0.2f);
		// Held while falling, Space floats at -0.05 and sets the parachute bool, which clears the
		// step after release. Each float plays the glide clip once, so two holds give two clips.
		Assert.Equal(new Vector2(0, -0.05f), body.velocity);
		Assert.True(animator.GetBool("parachute"));
		Engine.Step();
		Assert.False(animator.GetBool("parachute"));
		Hold(KeyCode.Space);
		Assert.Equal(new[] { glide, glide }, Level.effects.oneShots.Where(c => c == glide).ToArray());

		// Touching an object tagged Ground lands the player, so Space jumps again. Touching the
		// untagged Wall does not; ElvoniaReset also restores the jump.
		Level.Touch(player, World.Make("Floor", null, "Ground"));
		Hold(KeyCode.Space);
		Assert.Equal(new Vector2(0, 10), body.velocity);
		Level.Touch(player, World.Make("Wall"));
		body.velocity = Vector2.zero;
		World.Run(0.1f);
		Assert.Equal(Vector2.zero, body.velocity);
		player.SendMessage("ElvoniaReset");
		Hold(KeyCode.Space);
		Assert.Equal(new Vector2(0, 10), body.velocity);
		body.velocity = Vector2.zero;
		Input.SetKey(KeyCode.Space, true);
		// With Space already held, ReadyToJump alone triggers the next jump.
		player.SendMessage("ReadyToJump");
		Engine.Step();
		Assert.Equal(new Vector2(0, 10), body.velocity);
	}

	/// <summary>
	/// Only title keeps the body kinematic; both playing and gameOver let gravity act.
	/// </summary>
	[Theory]
	[InlineData("title", true)]
	[InlineData("playing", false)]
	[InlineData("gameOver", false)]
	public void GravityToggleKeepsTheBodyStillUnlessPlayingOrOver(string state, bool kinematic)
	{
		Level.Start(state);
		GameObject player = Level.Body("Player", Vector3.zero, null, null, typeof(GravityToggle));
		Engine.Step();
		Assert.Equal(kinematic, player.GetComponent<Rigidbody2D>().isKinematic);
	}

	// A hopper standing on ground at y -0.5, on the Player layer so its own rays pass it by.
	static GameObject Hopper<T>(out BoxCollider2D ground) where T : Component
	{
		Level.Start();
		// The block is 20 wide and 0.4 tall, so its top sits at y -0.3, just under the player's
		// centre.
		ground = Level.Block("Ground", new Vector3(0, -0.5f, 0), new Vector2(20, 0.4f));
		return Level.Body("Player", Vector3.zero, "Player", "Player", typeof(T));
	}

	[Fact]
	public void Hop2DHopsTwiceUntilItsRaysFindGround()
	{
		BoxCollider2D ground;
		GameObject player = Hopper<Hop2D>(out ground);
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		Input.SetAxis("Horizontal", 0.5f);
		World.Run(0.05f);
		// With an axis of 0.5 on the ground the player hops at (4, 12); the later -0.5 axis gives
		// -4, so the sideways speed follows the axis's sign.
		Assert.Equal(new Vector2(4, 12), body.velocity);
		Input.SetAxis("Horizontal", 0.2f);
		World.Run(0.15f);

		// The ground is moved far below. A zero velocity after the third press shows the air hops
		// are used up.
		ground.transform.position = new Vector3(0, -5, 0);
		for (int hop = 0; hop < 3; hop++)
		{
			body.velocity = Vector2.zero;
			Input.SetAxis("Horizontal", -0.5f);
			World.Run(0.05f);
			Input.SetAxis("Horizontal", 0);
			World.Run(0.15f);
		}
		Assert.Equal(Vector2.zero, body.velocity);

		// A narrow block, 0.1 wide at x 0.2, is still found by the rays, so hopping works again.
		ground.transform.position = new Vector3(0.2f, -0.5f, 0);
		ground.size = new Vector2(0.1f, 0.4f);
		Engine.Step();
		Input.SetAxis("Horizontal", -0.5f);
		World.Run(0.05f);
		Assert.Equal(new Vector2(-4, 12), body.velocity);

		body.velocity = Vector2.zero;
		// Bounce sets the upward speed to the hop's 12.
		player.SendMessage("Bounce");
		Assert.Equal(12, body.velocity.y);
	}

	[Fact]
	public void Hop2D1SlidesDownAWallAndJumpsOffIt()
	{
		BoxCollider2D ground;
		GameObject player = Hopper<Hop2D1>(out ground);
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		// A right press on the ground hops to 12. In the air, holding right sets x to 4 and keeps
		// the fall at -3.
		Hold(KeyCode.RightArrow);
		Assert.Equal(12, body.velocity.y);
		ground.enabled = false;
		body.velocity = new Vector2(0, -3);
		World.Run(0.2f);
		Assert.Equal(new Vector2(4, -3), body.velocity);

		// A wall sits to the right at x 0.8. Pressing into it while falling slows the slide to -1
		// and removes the sideways speed.
		Level.Block("Wall", new Vector3(0.8f, 0, 0), new Vector2(0.4f, 4));
		Input.SetKey(KeyCode.RightArrow, true);
		World.Run(0.1f);
		body.velocity = new Vector2(4, -3);
		World.Run(0.1f);
		Input.SetKey(KeyCode.RightArrow, false);
		Assert.Equal(new Vector2(0, -1), body.velocity);

		// Each of the three left presses starts from rest, and the last one still hops to (-4,
		// 12).
		for (int hop = 0; hop < 3; hop++)
		{
			body.velocity = Vector2.zero;
			Hold(KeyCode.LeftArrow);
			World.Run(0.15f);
		}
		Assert.Equal(new Vector2(-4, 12), body.velocity);

		// In gameOver the sideways speed is cut while the fall is kept.
		Games.tools.state = "gameOver";
		body.velocity = new Vector2(5, -2);
		Engine.Step();
		Assert.Equal(new Vector2(0, -2), body.velocity);
	}

	/// <summary>
	/// The rows: level 1 has one jump and no air jump; from 2 the air jump to the left works; from
	/// 4 there are two jumps; from 10 pressHold is on; at 15 there are three jumps.
	/// </summary>
	[Theory]
	[InlineData(1, 1, false, false)]
	[InlineData(2, 1, true, false)]
	[InlineData(4, 2, true, false)]
	[InlineData(10, 2, true, true)]
	[InlineData(15, 3, true, true)]
	public void HopAnalog2DGainsItsAbilitiesByLevel(int level, int jumps, bool leftJump, bool pressHold)
	{
		BoxCollider2D ground;
		GameObject player = Hopper<HopAnalog2D>(out ground);
		HopAnalog2D hop = player.GetComponent<HopAnalog2D>();
		Games.tools.level = level;
		// ElvoniaReset makes the hopper read the level just set.
		player.SendMessage("ElvoniaReset");
		Assert.Equal(jumps, hop.maxJumps);
		Assert.Equal(pressHold, hop.pressHold);

		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		ground.enabled = false;
		Hold(KeyCode.LeftArrow);
		Assert.Equal(leftJump ? 12 : 0, body.velocity.y);
	}

	[Fact]
	public void HopAnalog2DJumpsOncePerPressUpToItsJumpsAndEasesAHeldJump()
	{
		BoxCollider2D ground;
		GameObject player = Hopper<HopAnalog2D>(out ground);
		HopAnalog2D hop = player.GetComponent<HopAnalog2D>();
		hop.canUpgrade = false;
		hop.maxJumps = 2;
		hop.pressHold = true;
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		ground.enabled = false;

		Input.SetKey(KeyCode.RightArrow, true);
		World.Run(0.1f);
		// The first press in the air hops to 12. Holding it adds nothing more, so the 5 set by
		// hand stays.
		Assert.Equal(new Vector2(4, 12), body.velocity);
		body.velocity = new Vector2(4, 5);
		World.Run(0.1f);
		Assert.Equal(5, body.velocity.y);
		Input.SetKey(KeyCode.RightArrow, false);
		Engine.Step();

		Input.SetKey(KeyCode.RightArrow, true);
		// The second press, held for 0.3 seconds, is eased by pressHold to between 0.1 and 11.
		World.Run(0.3f);
		Assert.InRange(body.velocity.y, 0.1f, 11f);
		Input.SetKey(KeyCode.RightArrow, false);
		Engine.Step();
		body.velocity = Vector2.zero;
		// A third press, with both jumps used, gives nothing until the hopper lands again.
		Hold(KeyCode.RightArrow);
		Assert.Equal(0, body.velocity.y);

		ground.enabled = true;
		Engine.Step();
		Hold(KeyCode.RightArrow);
		Assert.Equal(12, body.velocity.y);
	}

	[Fact]
	public void HopAnalog2DReboundsFromABounceAndCountsTheMultiplierUntilItLands()
	{
		BoxCollider2D ground;
		GameObject player = Hopper<HopAnalog2D>(out ground);
		HopAnalog2D hop = player.GetComponent<HopAnalog2D>();
		hop.maxVerticalSpeed = 40;
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		ElvoniaTools et = Games.tools;
		ground.enabled = false;

		// A fall at -60 is clamped to maxVerticalSpeed, -40. Bounce mirrors it to 40, and the
		// multiplier counts 1.
		body.velocity = new Vector2(0, -60);
		Engine.Step();
		Assert.Equal(-40, body.velocity.y);
		player.SendMessage("Bounce");
		Assert.Equal(40, body.velocity.y);
		World.Run(0.05f);
		Assert.Equal(1, et.multiplier);

		// A slow fall at -4 still rebounds at 10 and counts a second bounce; landing resets the
		// multiplier to 0.
		body.velocity = new Vector2(0, -4);
		Engine.Step();
		player.SendMessage("Bounce");
		Assert.Equal(10, body.velocity.y);
		World.Run(0.05f);
		Assert.Equal(2, et.multiplier);

		ground.enabled = true;
		body.velocity = Vector2.zero;
		Engine.Step();
		Assert.Equal(0, et.multiplier);
	}
}
