using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds small scenes through the engine stand-in and runs their frames, as the engine would.
static class World
{
	// A fresh engine, empty prefs and a fixed random sequence for each test.
	public static void Reset()
	{
		Engine.Reset();
		PlayerPrefs.path = null;
		PlayerPrefs.DeleteAll();
		SystemInfo.deviceModel = "PC";
		Screen.width = 1280;
		Screen.height = 720;
		UnityEngine.Random.InitState(7);
		Kongregate.submitted.Clear();
		Social.achievements.Clear();
		Application.lastURL = null;
		Application.lastExternalEval = null;
	}

	public static GameObject Make(string name, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		if (tag != null) go.tag = tag;
		return go;
	}

	// The boot scene: ElvoniaTools with its audio source; it loads gameName+firstLevel, which
	// the test registers as it needs.
	public static ElvoniaTools Boot(string gameName, Action<ElvoniaTools> setup = null, Action<GameObject> extra = null)
	{
		Engine.AddScene(gameName + "Splash", () =>
		{
			GameObject go = Make("ElvoniaTools");
			go.AddComponent<AudioSource>();
			ElvoniaTools et = go.AddComponent<ElvoniaTools>();
			et.gameName = gameName;
			et.scoreIDs = new[] { "level1", "level2", "level3" };
			if (setup != null) setup(et);
			if (extra != null) extra(go);
		});
		Engine.LoadScene(gameName + "Splash");
		return UnityEngine.Object.FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
	}

	public static void Run(float seconds) { Engine.Run(seconds); }
}
