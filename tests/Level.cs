/*
 * Builds the booted scene the gameplay tests run in and places their objects. Start must come
 * first: it resets the world, registers and boots Demo with GameControl and a tagged main camera,
 * and sets the game state. Add, Body and Block then build objects, Touch fakes a collision by
 * message, and effects returns the source the tests read one-shot clips from.
 */
using System;
using UnityEngine;

// A running scene for the gameplay objects: ElvoniaTools, GameControl and whatever the test
// builds; objects are built with Engine.Build so their fields are set before they wake.
static class Level
{
	public static ElvoniaTools Start(string state = "playing")
	{
		World.Reset();
		Engine.AddScene("Demo", () =>
		{
			World.Make("GameControl");
			World.Make("Main Camera", null, "MainCamera").AddComponent<Camera>();
		});
		// The boot callback gives ElvoniaTools an OnscreenScore prefab whose UIOnScreenScore
		// already points at its own TextMesh.
		ElvoniaTools et = World.Boot("Demo", e =>
			e.onscreenScorePrefab = Engine.Prefab("OnscreenScore", p => p.AddComponent<UIOnScreenScore>().myTextMesh = p.AddComponent<TextMesh>()).transform);
		World.Run(0.05f);
		// The state is set after boot and a 0.05 second run; tests pass title or gameOver to check
		// input gating.
		et.state = state;
		return et;
	}

	public static T Add<T>(string name, Vector3 position, Action<T> set = null, string tag = null, string layer = null) where T : Component
	{
		T added = null;
		Engine.Build(() =>
		{
			GameObject go = World.Make(name, null, tag);
			go.transform.position = position;
			if (layer != null) go.layer = LayerMask.NameToLayer(layer);
			// Reuses a component the object already has and adds one only if GetComponent finds
			// none.
			added = go.GetComponent<T>() ?? go.AddComponent<T>();
			if (set != null) set(added);
		});
		return added;
	}

	// A player or creature: a body, a round collider and an animated child.
	public static GameObject Body(string name, Vector3 position, string tag = null, string layer = null, params Type[] scripts)
	{
		GameObject body = null;
		Engine.Build(() =>
		{
			body = World.Make(name, null, tag);
			body.transform.position = position;
			if (layer != null) body.layer = LayerMask.NameToLayer(layer);
			body.AddComponent<Rigidbody2D>();
			body.AddComponent<CircleCollider2D>();
			World.Make("Body", body.transform).AddComponent<Animator>();
			foreach (Type t in scripts) body.AddComponent(t);
		});
		return body;
	}

	public static BoxCollider2D Block(string name, Vector3 position, Vector2 size, string tag = null, string layer = null)
	{
		return Add<BoxCollider2D>(name, position, b => b.size = size, tag, layer);
	}

	public static void Touch(GameObject who, GameObject what)
	{
		who.SendMessage("OnCollisionEnter2D", new Collision2D(what), SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// This is the second AudioSource under the tools, whose oneShots the tests read for jump and
	/// glide clips; with fewer than two sources the index throws.
	/// </summary>
	public static AudioSource effects { get { return Games.tools.GetComponentsInChildren<AudioSource>()[1]; } }
}
