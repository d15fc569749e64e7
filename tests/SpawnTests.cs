/*
 * Covers objects placed at run time: a Spawner that drops copies of its prefabs as it moves, a
 * SpawnObject whose copy explodes and times out, and a BuildItem that grows over wall-clock time
 * saved in PlayerPrefs and yields a reward once grown. The Grow helper writes that saved state as
 * a time and a percent separated by a bar before the item starts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Spawning and growing.
public class SpawnTests
{
	[Fact]
	public void ASpawnerPlacesOnePooledCopyEachDistanceItTravels()
	{
		ElvoniaTools et = Level.Start("title");
		Spawner spawner = Level.Add<Spawner>("Spawner", new Vector3(10, 0, 0), s =>
		{
			s.spawnObjects = new[] { Engine.Prefab("Crate", p => p.AddComponent<Probe>()).transform, Engine.Prefab("Barrel", p => p.AddComponent<Probe>()).transform };
			s.distanceBetweenObjects = 4;
		});
		spawner.SendMessage("SetScrollSpeed", 3f);
		// The first copy appears at the spawner's own position on the first step and receives
		// ElvoniaReset, ElvoniaOffset, SetScrollSpeed and ShowHint in that order.
		Engine.Step();
		Probe[] pool = Object.FindObjectsOfType(typeof(Probe)).Cast<Probe>().ToArray();
		Assert.Single(pool);
		Probe first = pool[0];
		Assert.Equal(new Vector3(10, 0, 0), first.transform.position);
		Assert.Equal(new[] { "ElvoniaReset", "ElvoniaOffset", "SetScrollSpeed", "ShowHint" }, first.got.ToArray());
		Assert.Equal(3, first.scrollSpeed);

		et.state = "playing";
		// With a distance of 4 from x 10, moving to 13.9 is not enough and 14 spawns a second
		// copy; at 18 the count stays at two.
		spawner.transform.position = new Vector3(13.9f, 0, 0);
		Engine.Step();
		Assert.Single(Object.FindObjectsOfType(typeof(Probe)));
		spawner.transform.position = new Vector3(14f, 0, 0);
		Engine.Step();
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Probe)).Length);
		spawner.transform.position = new Vector3(18f, 0, 0);
		Engine.Step();
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Probe)).Length);

		// A reset leaves no active copies; 0.15 seconds later one is back at the current x of 18
		// and gets the hint, while the next copy at 22 ends on SetScrollSpeed with no ShowHint.
		spawner.SendMessage("ElvoniaReset");
		Assert.Empty(Object.FindObjectsOfType(typeof(Probe)));
		World.Run(0.15f);
		Probe again = (Probe)Object.FindObjectOfType(typeof(Probe));
		Assert.Equal(new Vector3(18, 0, 0), again.transform.position);
		Assert.Equal("ShowHint", again.got.Last());
		spawner.transform.position = new Vector3(22f, 0, 0);
		Engine.Step();
		Probe fourth = Object.FindObjectsOfType(typeof(Probe)).Cast<Probe>().First(p => p != again);
		Assert.Equal("SetScrollSpeed", fourth.got.Last());

		spawner.SendMessage("ElvoniaReset");
		// After ChangeFrequency 0.2, nothing reappears within 0.15 seconds of the reset.
		spawner.SendMessage("ChangeFrequency", 0.2f);
		World.Run(0.15f);
		Assert.Empty(Object.FindObjectsOfType(typeof(Probe)));
	}

	[Fact]
	public void SpawnObjectDestroyTimerAndExplode()
	{
		Level.Start();
		Transform parent = World.Make("Row").transform;
		SpawnObject marker = null;
		Engine.Build(() =>
		{
			marker = World.Make("Marker", parent).AddComponent<SpawnObject>();
			marker.transform.position = new Vector3(2, 3, 0);
			marker.objectToSpawn = Engine.Prefab("Shard", p =>
			{
				p.AddComponent<Rigidbody2D>();
				p.AddComponent<Explode>();
				p.AddComponent<DestroyTimer>().removeAfterSeconds = 1;
			}).transform;
		});
		GameObject shard = GameObject.Find("Shard(Clone)");
		// The copy is placed under the marker's parent, with a random velocity within the asserted
		// ranges and a fixed spin.
		Assert.Same(parent, shard.transform.parent);
		Vector2 v = shard.GetComponent<Rigidbody2D>().velocity;
		Assert.InRange(v.x, -10 * 0.02f, 29 * 0.02f);
		Assert.InRange(v.y, 20 * 0.02f, 59 * 0.02f);
		Assert.Equal(-300 * 0.02f, shard.GetComponent<Rigidbody2D>().angularVelocity, 3);
		// With a DestroyTimer of 1 second the copy is alive at 0.9 seconds and gone by 1.1.
		World.Run(0.9f);
		Assert.True(shard);
		World.Run(0.2f);
		Assert.False(shard);
	}

	static BuildItem Grow(string savedAgo, float percent, out Transform bar, out GameObject busy)
	{
		Level.Start();
		// savedAgo is parsed as seconds; the pref holds the time that many seconds back, a bar and
		// the saved percent.
		if (savedAgo != null) PlayerPrefs.SetString("growth_Carrots", DateTime.Now.AddSeconds(-float.Parse(savedAgo)).ToString() + "|" + percent);
		Transform barSet = null;
		GameObject busySet = null;
		BuildItem item = Level.Add<BuildItem>("Carrots", Vector3.zero, b =>
		{
			b.secondsToGrow = 30;
			barSet = World.Make("Bar", b.transform).transform;
			b.progressBar = barSet;
			busySet = World.Make("Growing", b.transform);
			b.hideWhenDone = busySet;
			b.rewardObject = Engine.Prefab("Carrot", p => p.AddComponent<Pickup>()).transform;
		});
		bar = barSet;
		busy = busySet;
		return item;
	}

	[Fact]
	public void ABuildItemGrowsWithTheTimeSinceItWasLastSaved()
	{
		Transform bar;
		GameObject busy;
		// 15 seconds of a 30-second growth is 50 percent, and adding the saved 20 gives about 70,
		// which both the bar and the resaved percent show after the first update.
		Grow("15", 20, out bar, out busy);
		Assert.Equal(0, bar.localScale.x);
		World.Run(0.15f);
		Assert.InRange(bar.localScale.x, 0.66f, 0.74f);
		Assert.True(busy.activeSelf);
		string[] saved = PlayerPrefs.GetString("growth_Carrots").Split('|');
		Assert.InRange(float.Parse(saved[1]), 66, 74);
	}

	[Fact]
	public void AGrownBuildItemGivesItsRewardAndStartsAgainWhenItIsTaken()
	{
		Transform bar;
		GameObject busy;
		// 40 seconds exceeds the 30 needed, so the reward child appears, the busy object hides and
		// the bar resets; two more seconds add no second reward.
		BuildItem item = Grow("40", 0, out bar, out busy);
		World.Run(0.15f);
		Transform reward = item.transform.Cast<Transform>().First(t => t.name == "CarrotsReward");
		Assert.False(busy.activeSelf);
		Assert.Equal(0, bar.localScale.x);
		World.Run(2f);
		Assert.Single(item.transform.Cast<Transform>(), t => t.name == "CarrotsReward");

		// Collecting restarts growth: the busy object shows again and the pref holds the current
		// time with percent 0.
		reward.SendMessage("Collected", World.Make("Player"));
		Assert.True(busy.activeSelf);
		Assert.StartsWith(DateTime.Now.ToString().Substring(0, 10), PlayerPrefs.GetString("growth_Carrots"));
		Assert.EndsWith("|0", PlayerPrefs.GetString("growth_Carrots"));
		// ChangeFrequency 12.2 sets secondsToGrow to 13.
		item.SendMessage("ChangeFrequency", 12.2f);
		Assert.Equal(13, item.secondsToGrow);
	}
}
