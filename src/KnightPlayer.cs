/*
 * Handles how the player reacts to contacts, damage and resets, using a string state of ready,
 * blink or dead that gates collision handling. Collision enter, collision stay and trigger enter
 * all go through DoCollision, which sorts the other object by tag into pickups, damage, enemies
 * and falls. Damage removes lives unless the player is blinking. The player then either bounces
 * for a quarter second of blink or dies and calls elvoniaTools.GameOver. ElvoniaReset returns the
 * player to its Awake position, facing right and ready.
 */
using UnityEngine;
using System.Collections;

public class KnightPlayer : MonoBehaviour {
	private Animator animator;
	private GameObject playerGO;
	private Transform lastTrigger;
	private CircleCollider2D myCollider;
	
	public Transform explodeObject;
	public AudioClip explodeSound;
	public AudioClip scoreSound;
	public AudioClip fallSound;
	
	/// <summary>
	/// One of ready, blink or dead. Dead stops every collision handler, and blink stops life loss.
	/// </summary>
	private string state = "ready";
	
	private ElvoniaTools elvoniaTools;
	private Vector3 startPos;
	private Quaternion startRot;
	
	/// <summary>
	/// The absolute x scale of the sprite object, so FaceLeft can flip it by negating x without
	/// compounding earlier flips.
	/// </summary>
	private float startScale;
	private Rigidbody2D myRigidbody;
	private bool flicker = false;
	
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		myCollider = GetComponent<CircleCollider2D>();
		animator = GetComponentInChildren<Animator>();
		if (animator) playerGO = animator.gameObject;
		
		startPos = transform.position;
		
		startScale = Mathf.Abs(playerGO.transform.localScale.x);
		
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
	}
	
	private void LevelWon() {
		// Height-based win score. At y = 5, (5+3)*2.5 = 20, and times 10 gives 200. At y = -3 the
		// result is 0, which is raised to the minimum of 50.
		int score = Mathf.RoundToInt((transform.position.y+3.0f) * 2.5f);
		score = Mathf.Clamp(score * 10, 50, 200);
		elvoniaTools.ShowScore( score, transform.position );
		elvoniaTools.AddScore( score );
	}
	
	private void FaceRight () {
		if (playerGO) playerGO.transform.localScale = new Vector2(startScale, startScale);
	}
	
	private void FaceLeft () {
		if (playerGO) playerGO.transform.localScale = new Vector2(-startScale, startScale);
	}
	
	
	private void OnCollisionEnter2D(Collision2D collision) {
		if (state=="dead") return;
		DoCollision(collision.gameObject);
	}

	/// <summary>
	/// Stay contacts are handled too, so damage keeps applying while contact lasts; the blink state
	/// keeps lives from dropping on each of those frames.
	/// </summary>
	private void OnCollisionStay2D(Collision2D collision) {
		if (state=="dead") return;
		DoCollision(collision.gameObject);
	}

	
	private void OnTriggerEnter2D(Collider2D collision) {
		if (state=="dead") return;
		DoCollision(collision.gameObject);
	}

	
	private void DoCollision ( GameObject collidedGO ) {
		if( collidedGO.transform.tag == "Pickup" ) {
			collidedGO.BroadcastMessage("Collected", gameObject, SendMessageOptions.DontRequireReceiver);
			if (animator) animator.SetTrigger("chomp");
		} else if( collidedGO.transform.tag == "Damage" ) {
			PlayerAttacked(1);
		} else if( collidedGO.transform.tag == "Enemy" ) {
			// An enemy is collected when the player is at least 0.1 above it; otherwise the enemy
			// is sent Attack.
			if (transform.position.y >= collidedGO.transform.position.y+0.1f) {
				// collide from top (one hit easy!)
				if (animator) animator.SetTrigger("swing");
				collidedGO.BroadcastMessage("Collected", gameObject, SendMessageOptions.DontRequireReceiver);	// just collect it on top!
			} else {
				collidedGO.BroadcastMessage("Attack", gameObject, SendMessageOptions.DontRequireReceiver);		// sets velocity etc to enemy!
			}
		} else if( collidedGO.transform.tag == "Fall" ) {
			PlayerFall();
		}
	}
	
	private void Chomp () {
		elvoniaTools.AddScore(1, scoreSound);
		if (animator) animator.SetTrigger("chomp");
	}
	
	/// <summary>
	/// Ends the blink after 0.25 real second, but only if the player is still blinking, so a death
	/// during that time is not undone.
	/// </summary>
	private IEnumerator LostLifeCR() {
		float done = Time.realtimeSinceStartup + 0.25f;
		while(Time.realtimeSinceStartup < done) { yield return null; }
		if (state == "blink") state = "ready";
	}
	
	private void ShowSpriteRenderer ( GameObject myGO, bool turnOn ) {
		var myKids = myGO.GetComponentsInChildren<SpriteRenderer> ();
		foreach (var item in myKids) item.enabled = turnOn;
	}

	
	private void PlayerFall() {
		state = "dead";
		myCollider.isTrigger = true;
		elvoniaTools.GameOver();
	}
	
	
	/// <summary>
	/// With startLives at 0, the player never dies here: it bounces and loses 10 points instead.
	/// Any hit also resets the multiplier and throws attached objects.
	/// </summary>
	private void PlayerAttacked( int HP) {
		if (state != "blink") {
			elvoniaTools.AddLives(-HP);
		}
		elvoniaTools.multiplier = 0;
		BroadcastMessage("ThrowAttached", SendMessageOptions.DontRequireReceiver);
		
		if ( elvoniaTools.lives>0 || elvoniaTools.startLives==0 ) {
			// blink player
			state = "blink";
			// Reverses horizontal velocity and sets an upward speed of 15 to knock the player
			// back.
			myRigidbody.velocity = new Vector2(-myRigidbody.velocity.x, 15f);
			if (explodeSound) elvoniaTools.PlaySound(explodeSound);
			elvoniaTools.ShakeCamera(0.5f);
			if( elvoniaTools.startLives == 0 ) {
				// loose points if lives go in the negative... 
				// might be confusing to new player, so we dont take off points if they have lives,
				// otherwise less points on way up!
				elvoniaTools.AddScore(-10);
			} else {
			}
			BroadcastMessage ("Bounce", SendMessageOptions.DontRequireReceiver);
			// Restarting the coroutine makes a new hit extend the blink to a full 0.25 second.
			StopCoroutine("LostLifeCR");
			StartCoroutine("LostLifeCR");
		} else {
			// no more lives, player DIES!
			state = "dead";
			myCollider.isTrigger = true;
			myRigidbody.velocity = new Vector2(myRigidbody.velocity.x, 10f);
			if (animator) animator.SetTrigger("died");
			if (fallSound) elvoniaTools.PlaySound(fallSound);
			elvoniaTools.ShakeCamera(1.0f);
			elvoniaTools.PlayMusic(null);	// stop music
			elvoniaTools.GameOver();
		}
	}
	
	private void ElvoniaReset() {
		lastTrigger = null;
		transform.position = startPos;
		if (myCollider) {
			myCollider.isTrigger = false;
		}
		FaceRight();
		state = "ready";
	}
	
	/// <summary>
	/// The explosion is spawned at the sprite's position under the player's parent, so it stays
	/// where it is when the player is later moved by a reset.
	/// </summary>
	private void GameOver() {
		if (explodeObject) {
			Transform explode = Instantiate(explodeObject, playerGO.transform.position, playerGO.transform.rotation) as Transform;
			explode.parent = transform.parent;
			elvoniaTools.PlaySound(explodeSound);
		}
	}
	
}
