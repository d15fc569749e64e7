using UnityEngine;
using System.Collections;

public class TurkeyBouncePlayer : MonoBehaviour {

	// state
	private string state = "ready";

	// elvoniaTools
	private ElvoniaTools elvoniaTools;

	// my components
	private Animator animator;

	// our prefabs
	public Transform explodeObject;

	// sounds
	public AudioClip explodeSound;
	public AudioClip scoreSound;
	public AudioClip fallSound;

	private GameObject playerGO;
	private Transform lastTrigger;
	private CircleCollider2D myCollider;
	private BoxCollider2D myCollider2;
	private Vector3 startPos;
	private Quaternion startRot;
	private float startScale;
	private Rigidbody2D myRigidbody;
	private bool flicker;
	private int maxMultiplier = 1;

	void Awake () {
		// find ElvoniaTools in the scene and remember it
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;

		myCollider = GetComponent<CircleCollider2D>();
		myCollider2 = GetComponent<BoxCollider2D>();

		animator = GetComponentInChildren<Animator>();
		if (animator) {
			playerGO = animator.gameObject;
		}

		startPos = transform.position;
		// Absolute value so FaceLeft can flip by sign without inheriting a negative starting
		// scale; needs an Animator child or this throws.
		startScale = Mathf.Abs(playerGO.transform.localScale.x);

		myRigidbody = gameObject.GetComponent<Rigidbody2D>();

		// call AdjustMultiplier 2x per second starting in 1 second
		InvokeRepeating("AdjustMultiplier", 1.0f, 0.5f);
	}

	void AdjustMultiplier() {
		// determine the multiplier caused by our height
		int height = Mathf.CeilToInt((transform.position.y - 1.0f) * 0.33f);
		// Height band example: y = 7 gives ceil(6 * 0.33) = 2, then capped at maxMultiplier, so
		// levels below 5 never exceed 1.
		height = Mathf.Clamp(height, 0, maxMultiplier);
		// Left of x = 0 the multiplier is always zeroed; otherwise it only ever rises here, and
		// lowering it is left to ResetMultiplier.
		if (transform.position.x < 0) {
			elvoniaTools.SetMultiplier(0);
		}
		else {
			if (elvoniaTools.multiplier < height) {
				elvoniaTools.SetMultiplier(height);
			}
		}
	}

	void LevelWon() {
		// award points based on our height
		int points = Mathf.RoundToInt((transform.position.y + 3.0f) * 2.5f);
		// Example: y = 5 gives round(8 * 2.5) = 20, times 10 = 200; any height yields between 50
		// and 200 points.
		points = Mathf.Clamp(points * 10, 50, 200);
		elvoniaTools.ShowScore(points, transform.position);
		elvoniaTools.AddScore(points, null);
	}

	void FaceRight () {
		if (playerGO) {
			playerGO.transform.localScale = new Vector2(startScale, startScale);
		}
	}
	void FaceLeft () {
		if (playerGO) {
			playerGO.transform.localScale = new Vector2(-startScale, startScale);
		}
	}

	void OnCollisionEnter2D (Collision2D collision) {
		// return if game over
		if (state == "dead") return;

		DoCollision(collision.gameObject);
	}
	void OnCollisionStay2D (Collision2D collision) {
		// return if game over
		if (state == "dead") return;

		DoCollision(collision.gameObject);
	}

	void OnTriggerEnter2D (Collider2D collision) {
		// return if game over
		if (state == "dead") return;

		DoCollision(collision.gameObject);
	}

	void DoCollision(GameObject collidedGO) {
		if (collidedGO.transform.tag == "Pickup") {
			collidedGO.BroadcastMessage("Collected", gameObject, SendMessageOptions.DontRequireReceiver);
			// Play the chomp animation
			if (animator) animator.SetTrigger("chomp");
		}
		else if (collidedGO.transform.tag == "Damage") {
			PlayerAttacked(1);
		}
		else if (collidedGO.transform.tag == "Enemy") {
			// Counts as a stomp only when the player's pivot is at least 0.1 above the enemy's;
			// otherwise the enemy is told to attack.
			if (transform.position.y >= collidedGO.transform.position.y + 0.1f) {
				// Play the swing animation
				if (animator) animator.SetTrigger("swing");
				collidedGO.BroadcastMessage("Collected", gameObject, SendMessageOptions.DontRequireReceiver);
			}
			else {
				collidedGO.BroadcastMessage("Attack", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (collidedGO.transform.tag == "Fall") {
			PlayerFall();
		}

		// Any contact, including untagged ground, drops the multiplier shortly after; Stay calls
		// keep rescheduling it while touching.
		Invoke ("ResetMultiplier", 0.02f);
	}
	void ResetMultiplier() {
		// Clears any other pending ResetMultiplier calls queued by repeated collisions.
		CancelInvoke("ResetMultiplier");
		elvoniaTools.SetMultiplier(0);
	}
	void Chomp() {
		// award some points
		elvoniaTools.AddScore(1.0f, scoreSound);
		// Play the chomp animation
		if (animator) animator.SetTrigger("chomp");
	}
	IEnumerator LostLifeCR () {
		float done = Time.realtimeSinceStartup + 0.25f;
		while (Time.realtimeSinceStartup < done) {
			yield return null;
		}
		state = "ready";
	}
	void ShowSpriteRenderer (GameObject myGO, bool turnOn) {
		SpriteRenderer[] srs = myGO.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer sr in srs) {
			sr.enabled = turnOn;
		}
	}

	void PlayerFall () {
		PlayerAttacked(1);
	}
	void PlayerAttacked (int HP) {
		// lose a life
		if (state != "dead") elvoniaTools.AddLives(-HP);
		// reset the multiplier
		elvoniaTools.multiplier = 0;
		// throw our bird out of its mouth
		BroadcastMessage("ThrowAttached", SendMessageOptions.DontRequireReceiver);
		// declare us dead
		state = "dead";
		// disable physics
		myRigidbody.isKinematic = true;
		// play the died animation
		if (animator) animator.SetTrigger("died");
		// play the fall sound
		if (fallSound) elvoniaTools.PlaySound(fallSound);
		// shake the camera
		elvoniaTools.ShakeCamera(1.0f);
		// stop music
		elvoniaTools.PlayMusic(null);
		// show game over
		elvoniaTools.GameOver();
	}

	void ElvoniaReset () {
		// reset variables
		lastTrigger = null;
		// move to starting position
		transform.position = startPos;
		// reenable the collider
		if (myCollider) myCollider.isTrigger = false;
		if (myCollider2) myCollider2.isTrigger = false;
		// reenable physics
		if (myRigidbody) myRigidbody.isKinematic = false;
		// face right
		FaceRight();
		// Reset the character
		if (state == "dead" && animator) animator.SetTrigger("reset");
		// declare us ready
		state = "ready";

		// unlock abilities by level
		int maxJumps = 1;
		bool pressHold = false;
		bool leftJump = false;
		maxMultiplier = 1;
		if (elvoniaTools.level >= 2) {
			leftJump = true;
		}
		if (elvoniaTools.level >= 3) {
			maxJumps = 2;
		}
		if (elvoniaTools.level >= 5) {
			maxMultiplier = 2;
		}
		if (elvoniaTools.level >= 7) {
			pressHold = true;
		}
		if (elvoniaTools.level >= 9) {
			maxMultiplier = 3;
		}
		if (elvoniaTools.level >= 11) {
			maxJumps = 3;
		}
		if (elvoniaTools.level >= 13) {
			maxMultiplier = 4;
		}
		if (elvoniaTools.level >= 15) {
			maxMultiplier = 5;
		}
		// Sent to this object and its children; receivers without these methods are ignored.
		BroadcastMessage("SetMaxJumps", maxJumps, SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("SetPressHold", pressHold, SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("SetLeftJump", leftJump, SendMessageOptions.DontRequireReceiver);
	}

	void GameOver() {
		// explode
		if (explodeObject) {
			// Parented to the player's parent, so the explosion survives independently of the
			// player's own transform.
			Transform platform = Instantiate(explodeObject, playerGO.transform.position,
				playerGO.transform.rotation) as Transform;
			platform.parent = transform.parent;
			elvoniaTools.PlaySound(explodeSound);
		}
	}

}
