/*
 * Checks the scrolling, follow and camera components by placing them in a started level, advancing
 * time with World.Run or single frames with Engine.Step, and comparing positions, scales and
 * camera sizes against worked values. Several tests flip et.state between title, playing and
 * gameOver, because these components move differently in each state. Camera components are added
 * inside Engine.Build so their start-up code runs against the follow target set in the same block.
 */
using UnityEngine;
using Xunit;

// Scrolling, motion and cameras.
public class MotionTests
{
	[Fact]
	public void Scroll2DScrollsLeftWrapsOrHidesAndWaitsOnTheTitle()
	{
		// In the title state nothing scrolls yet, which is why the cloud is still at x 0 after
		// half a second.
		ElvoniaTools et = Level.Start("title");
		ParticleSystem trail = null;
		Scroll2D cloud = Level.Add<Scroll2D>("Cloud", new Vector3(0, 5, 0), s =>
		{
			s.wrapDistance = 10;
			trail = World.Make("Trail", s.transform).AddComponent<ParticleSystem>();
		});
		// The rock neither wraps nor starts until one second after ElvoniaStart, and it hides once
		// it has travelled its wrap distance of 1.
		Scroll2D rock = Level.Add<Scroll2D>("Rock", Vector3.zero, s => { s.wrap = false; s.wrapDistance = 1; s.startDelayInSeconds = 1; });
		foreach (Scroll2D s in new[] { cloud, rock }) s.SendMessage("SetScrollSpeed", 6f);
		World.Run(0.5f);
		Assert.Equal(0, cloud.transform.position.x);

		et.state = "playing";
		rock.SendMessage("ElvoniaStart");
		World.Run(1f);
		// At speed 6 for 1 second the cloud reaches x -6, while the delayed rock has not moved.
		Assert.Equal(-6, cloud.transform.position.x, 1);
		Assert.Equal(0, rock.transform.position.x);
		World.Run(0.75f);
		// Another 0.75 seconds takes the cloud to -10.5, past its wrap distance of 10, so it jumps
		// back by 10 to about -0.5; its trail stops emitting for the jump and resumes by 0.6
		// seconds later.
		Assert.InRange(cloud.transform.position.x, -1f, 0f);
		Assert.False(trail.enableEmission);
		Assert.False(rock.gameObject.activeSelf);
		World.Run(0.6f);
		Assert.True(trail.enableEmission);

		cloud.keepMovingAtGameEnd = true;
		et.state = "gameOver";
		cloud.SendMessage("SetScrollSpeed", 0f);
		float x = cloud.transform.position.x;
		World.Run(0.5f);
		// With keepMovingAtGameEnd set, the cloud still moves 3 units in 0.5 seconds at game over
		// even though its speed was set to 0.
		Assert.Equal(x - 3, cloud.transform.position.x, 1);

		// A copy enabled again elsewhere scrolls within the range of where it is now.
		rock.transform.position = new Vector3(5, 0, 0);
		rock.gameObject.SetActive(true);
		World.Run(0.1f);
		Assert.True(rock.gameObject.activeSelf);
		World.Run(0.15f);
		Assert.False(rock.gameObject.activeSelf);
	}

	[Fact]
	public void ScrollWithCameraFollowsTheCameraAndWrapsAroundIt()
	{
		Level.Start();
		Camera cam = Camera.main;
		cam.orthographicSize = 6;
		// The odd x start is matched by the expected values below, so keep them in step if it
		// changes.
		cam.transform.position = new Vector3(0.4468975f, 1, -10);
		ScrollWithCamera hill = Level.Add<ScrollWithCamera>("Hill", Vector3.zero, s => { s.scrollMultiplier = 0.5f; s.wrapDistance = 5; });
		Engine.Step();
		cam.transform.position += new Vector3(2, 2, 0);
		Engine.Step();
		// A camera move of (2, 2) at multiplier 0.5 puts the hill at (1, 0.5).
		Assert.Equal(new Vector3(1, 0.5f, 0), hill.transform.position);
		cam.orthographicSize = 8;
		Engine.Step();
		// Changing only the camera size from 6 to 8 moves the hill's y from 0.5 to 1.
		Assert.Equal(1, hill.transform.position.y, 3);
		cam.transform.position += new Vector3(12, 0, 0);
		Engine.Step();
		// A further 12 units of camera travel would give x 7 at multiplier 0.5; the expected 17
		// comes from the hill wrapping by its distance of 5 to stay around the camera.
		Assert.Equal(17, hill.transform.position.x, 3);
	}

	[Fact]
	public void MoversSpinBobPulseSquashLockThrustAndPointAsTold()
	{
		Level.Start();
		Mover mover = Level.Add<Mover>("Coin", Vector3.zero, m => m.pulseSpeed = 2);
		Squishy squishy = Level.Add<Squishy>("Jelly", Vector3.zero);
		LockAngle locked = Level.Add<LockAngle>("Sign", Vector3.zero);
		Rigidbody2D rocket = Level.Add<Rigidbody2D>("Rocket", Vector3.zero);
		rocket.transform.localEulerAngles = new Vector3(0, 0, 90);
		rocket.gameObject.AddComponent<Thrust>();
		GameObject player = World.Make("Player");
		Arrow arrow = Level.Add<Arrow>("Arrow", new Vector3(0, 4, 0), a => { a.follow = player.transform; a.showIfHigherThan = 8; });
		World.Run(0.25f);
		// After 0.25 seconds the spin has turned the mover roughly a quarter turn, while the bob
		// and pulse follow sine curves of Time.time at amplitude 2 and 0.15.
		Assert.InRange(mover.transform.localEulerAngles.z, 80, 100);
		Assert.Equal(2 * Mathf.Sin(Time.time), mover.transform.localPosition.y, 3);
		Assert.Equal(1 + 0.15f * Mathf.Sin(Time.time * 2), mover.transform.localScale.x, 3);
		Assert.NotEqual(squishy.transform.localScale.x, squishy.transform.localScale.y);
		Assert.Equal(35, locked.transform.eulerAngles.z, 3);
		Assert.Equal(0, rocket.velocity.x, 3);
		// The rocket faces 90 degrees, so its thrust shows up in y velocity only.
		Assert.InRange(rocket.velocity.y, 2.2f, 2.8f);
		player.transform.position = new Vector3(3, 2, 0);
		Engine.Step();
		// With the player at y 2, below showIfHigherThan 8, the arrow tracks the player's x but is
		// parked at y 10000 to keep it out of view.
		Assert.Equal(new Vector3(3, 10000, 0), arrow.transform.position);
		player.transform.position = new Vector3(3, 9, 0);
		Engine.Step();
		// Once the player is above 8 the arrow is shown, following x and keeping its own y of 4.
		Assert.Equal(new Vector3(3, 4, 0), arrow.transform.position);
	}

	[Fact]
	public void FollowFingerAndResetObject()
	{
		Level.Start();
		Camera.main.orthographicSize = 5;
		Camera.main.transform.position = new Vector3(0, 0, -10);
		FollowFinger finger = Level.Add<FollowFinger>("Finger", Vector3.zero);
		Input.mousePosition = new Vector3(960, 540, 0);
		World.Run(0.05f);
		// The expected point is half of the camera's half-width (8.888889 at size 5) and half of
		// its half-height (5), so x is about 4.44 and y is 2.5.
		Assert.Equal(new Vector3(8.888889f * 0.5f, 2.5f, 0).x, finger.transform.position.x, 3);
		Assert.Equal(2.5f, finger.transform.position.y, 3);

		ResetObject post = Level.Add<ResetObject>("Post", new Vector3(1, 2, 0), r => r.randomOffset = 2);
		post.transform.position = new Vector3(7, 7, 0);
		post.SendMessage("ElvoniaReset");
		Assert.Equal(new Vector3(1, 2, 0), post.transform.position);
		post.SendMessage("ElvoniaOffset");
		// ElvoniaOffset moves the post only in y, within the random offset of 2 around its start.
		Assert.InRange(post.transform.position.y, 0, 3);
		Assert.Equal(1, post.transform.position.x);
	}

	/// <summary>
	/// Sets the main camera to size 6 at (0, 1, -10) before adding Camera2D, since the reset test
	/// expects it to return to exactly these values.
	/// </summary>
	static Camera2D Camera2D(Transform follow)
	{
		Camera cam = Camera.main;
		cam.orthographicSize = 6;
		cam.transform.position = new Vector3(0, 1, -10);
		Camera2D follower = null;
		Engine.Build(() => { follower = cam.gameObject.AddComponent<Camera2D>(); follower.follow = follow; });
		return follower;
	}

	[Fact]
	public void Camera2DStaysInsideItsDeadZoneThenEasesAfterThePlayerAndZoomsOutAsItRises()
	{
		Level.Start();
		Transform player = World.Make("Player").transform;
		Camera2D follower = Camera2D(player);
		player.position = new Vector3(0.9f, 1, 0);
		World.Run(1f);
		// Offsets of 0.9 and -2.9 stay inside the dead zone, so the camera does not move; a jump
		// to x 5 leaves it and the camera eases partway after the player within a second.
		Assert.Equal(0, follower.transform.position.x, 3);
		player.position = new Vector3(-2.9f, 1, 0);
		World.Run(1f);
		Assert.Equal(0, follower.transform.position.x, 3);
		player.position = new Vector3(5, 1, 0);
		World.Run(1f);
		Assert.InRange(follower.transform.position.x, 0.5f, 4.9f);

		player.position = new Vector3(0, 6, 0);
		World.Run(0.5f);
		Assert.InRange(Camera.main.orthographicSize, 6.5f, 8.9f);
		player.position = new Vector3(0, 50, 0);
		World.Run(20f);
		// Far above the camera, the size stops at 10 and the camera's y at 5, however long it
		// runs.
		Assert.Equal(10, Camera.main.orthographicSize, 1);
		Assert.Equal(5, follower.transform.position.y, 1);

		follower.SendMessage("ElvoniaReset");
		Assert.Equal(new Vector3(0, 1, -10), follower.transform.position);
		Assert.Equal(6, Camera.main.orthographicSize);
	}

	[Fact]
	public void Camera2DFocusesSizesAndMovesQuicklyWhenTold()
	{
		ElvoniaTools et = Level.Start("title");
		Transform player = World.Make("Player").transform;
		Camera2D follower = Camera2D(player);
		follower.SendMessage("CameraFocus", new Vector3(-8, 3, -10));
		follower.SendMessage("CameraSize", 3.5f);
		World.Run(5f);
		Assert.Equal(-8, follower.transform.position.x, 1);
		Assert.Equal(3, follower.transform.position.y, 1);
		Assert.Equal(3.5f, Camera.main.orthographicSize, 1);

		follower.SendMessage("CameraFocus", Vector3.zero);
		player.position = new Vector3(12, 1, 0);
		follower.SendMessage("CameraQuickMove", 1f);
		World.Run(0.5f);
		// CameraQuickMove with a zero focus lets the camera catch up to the player at x 12 within
		// half a second.
		Assert.InRange(follower.transform.position.x, 10, 12);
	}

	[Fact]
	public void TheSideScrollingAndZoomingCamerasTrackTheirTarget()
	{
		ElvoniaTools et = Level.Start();
		Transform player = World.Make("Player").transform;
		Camera cam = Camera.main;
		cam.orthographicSize = 6;
		CameraSideScroll side = null;
		CameraZoom zoom = null;
		Engine.Build(() =>
		{
			side = cam.gameObject.AddComponent<CameraSideScroll>();
			side.follow = player;
			zoom = cam.gameObject.AddComponent<CameraZoom>();
			zoom.tracking = player;
		});
		player.position = new Vector3(10, 7, 0);
		World.Run(3f);
		Assert.InRange(cam.transform.position.x, 10.49f, 11.01f);
		Assert.InRange(cam.orthographicSize, 9f, 10f);

		et.state = "gameOver";
		World.Run(10f);
		// At game over the zoom closes in to size 2; ElvoniaReset puts the size back to 6.
		Assert.Equal(2, cam.orthographicSize, 1);
		cam.gameObject.SendMessage("ElvoniaReset");
		Assert.Equal(6, cam.orthographicSize);
	}

	[Fact]
	public void CameraScrollXYEasesAfterItsTargetAndHomesOnItAtGameOver()
	{
		ElvoniaTools et = Level.Start();
		Transform player = World.Make("Player").transform;
		Camera cam = Camera.main;
		cam.orthographicSize = 6;
		cam.transform.position = new Vector3(0, 1, -10);
		CameraScrollXY scroll = null;
		Engine.Build(() => { scroll = cam.gameObject.AddComponent<CameraScrollXY>(); scroll.follow = player; scroll.scrollY = true; });
		player.position = new Vector3(20, 20, 0);
		World.Run(2f);
		Assert.InRange(cam.transform.position.x, 1, 20);
		Assert.InRange(cam.transform.position.y, 2, 20);

		et.state = "gameOver";
		World.Run(10f);
		Assert.Equal(20, cam.transform.position.x, 2);
		// At game over the camera settles on the target's x and one unit above its y.
		Assert.Equal(21, cam.transform.position.y, 2);
	}

	[Fact]
	public void ShakeCameraShakesAndReturnsToItsPlace()
	{
		ElvoniaTools et = Level.Start();
		Camera.main.transform.position = new Vector3(1, 2, -10);
		et.ShakeCamera(0.5f);
		World.Run(0.1f);
		Assert.NotEqual(new Vector3(1, 2, -10), Camera.main.transform.position);
		World.Run(1f);
		Assert.Equal(new Vector3(1, 2, -10), Camera.main.transform.position);
	}
}
