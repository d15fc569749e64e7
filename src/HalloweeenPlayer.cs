/*
 * Controls the player avatar. It sorts 2D contacts by tag into pickups, enemy stomps, damage and
 * falls, and keeps a state of "ready", "blink" or "dead". A hit during "blink" costs no life. A
 * hit with lives left starts the LostLifeCR flicker, and the last life, or a fall, ends the game
 * through elvoniaTools.GameOver. Messages from the controller reset the player, pay the win height
 * bonus and spawn the explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HalloweeenPlayer : MonoBehaviour {
	
	private string state = "ready";
	
	private Animator animator;
	public Transform explodeObject;
	public AudioClip explodeSound;
	public AudioClip scoreSound;
	public AudioClip fallSound;
	
	private GameObject playerGO;
	private Transform lastTrigger;
	private CircleCollider2D myCollider;
	private ElvoniaTools elvoniaTools;
	
	private Vector3 startPos;
	private Quaternion startRot;
	private float startScale;
	
	private Rigidbody2D myRigidbody;
	
	void Awake() {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		myCollider = GetComponent<CircleCollider2D>();
		animator = GetComponentInChildren<Animator>();
		if(animator) playerGO = animator.gameObject;
		startPos = transform.position;
		// Needs a child Animator. The absolute x scale is stored so that facing can be flipped by
		// its sign.
		startScale = Mathf.Abs(playerGO.transform.localScale.x);
		
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
	}
	
	void LevelWon() {
		// Higher finishes pay more. At y=5, (5+3)×2.5 = 20, ×10 = 200. At y=-1 the result is 5×10
		// = 50, which is also the minimum.
		int points = Mathf.RoundToInt((transform.position.y + 3) * 2.5f);
		points = Mathf.Clamp(points  * 10, 50, 200);
		
		elvoniaTools.ShowScore(points, transform.position);
		elvoniaTools.AddScore(points);
	}
	
	void FaceRight() {
		if(playerGO) playerGO.transform.localScale = new Vector2(startScale, startScale);
	}
	void FaceLeft() {
		if(playerGO) playerGO.transform.localScale = new Vector2(-startScale, startScale);
	}

	void OnCollisionEnter2D(Collision2D collision) {
		if(state == "dead") return;
		DoCollision(collision.gameObject);
	}
	void OnCollisionStay2D(Collision2D collision) {
		if(state == "dead") return;
		DoCollision(collision.gameObject);
	}
	void OnTriggerEnter2D(Collider2D collision) {
		if(state == "dead") return;
		DoCollision(collision.gameObject);
	}
	
	/// <summary>
	/// Also called from OnCollisionStay2D, so damage repeats while contact lasts; during "blink" it
	/// costs no lives.
	/// </summary>
	void DoCollision(GameObject collidedGO) {
		
		if(collidedGO.transform.tag == "Pickup") {
			collidedGO.BroadcastMessage("Collected", gameObject, SendMessageOptions.DontRequireReceiver);
			if(animator) animator.SetTrigger("chomp");
			
		} else if(collidedGO.transform.tag == "Damage") {
			PlayerAttacked();
			
		} else if(collidedGO.transform.tag == "Enemy") {
			// A stomp counts only when the player is at least 0.1 above the enemy's position.
			if(transform.position.y >= collidedGO.transform.position.y + 0.1f) {
				collidedGO.BroadcastMessage("Collected", gameObject, SendMessageOptions.DontRequireReceiver);
				gameObject.BroadcastMessage("Bounce", SendMessageOptions.DontRequireReceiver);
				
			} else {
				PlayerAttacked();
			}
		
		} else if(collidedGO.transform.tag == "Fall") {
			PlayerFall();
		}
	}
	
	void Chomp() {
		elvoniaTools.AddScore(1, scoreSound);
		if(animator) animator.SetTrigger("chomp");
	}
	
	IEnumerator LostLifeCR() {
		
		// Twenty toggles at intervals of clamp(0.01·i, 0.02, 0.1), about 1.5 s in total. An even
		// count, plus the final SetActive, leaves the player visible.
		for(int i = 0; i < 20; i++) {
			float done2 = Time.realtimeSinceStartup + Mathf.Clamp(0.01f * i, 0.02f, 0.1f);
			while (Time.realtimeSinceStartup < done2) { yield return null; }
			playerGO.SetActive(!playerGO.activeSelf);
		}
		playerGO.SetActive(true);
		
		// Only "blink" returns to "ready", so a death during the flicker stays "dead".
		if(state == "blink") state = "ready";
	}
	
	void PlayerFall() {
		state = "dead";
		myCollider.isTrigger = true;
		elvoniaTools.GameOver();
	}
	
	/// <summary>
	/// With startLives 0 the player never dies from attacks; each hit costs 10 score instead.
	/// </summary>
	void PlayerAttacked() {
		if(state != "blink") {
			elvoniaTools.AddLives(-1);
		}
		elvoniaTools.multiplier = 0;
		
		BroadcastMessage("ThrowAttached", SendMessageOptions.DontRequireReceiver);
		if(elvoniaTools.lives > 0 || elvoniaTools.startLives == 0) {
			state = "blink";
			// The horizontal speed reverses and the player is thrown upward at 15.
			myRigidbody.velocity = new Vector2(-myRigidbody.velocity.x, 15);
			if(explodeSound) elvoniaTools.PlaySound(explodeSound);
			elvoniaTools.ShakeCamera(0.5f);
			
			if(elvoniaTools.startLives == 0) {
				elvoniaTools.AddScore(-10);
			}
			StopCoroutine("LostLifeCR");
			StartCoroutine("LostLifeCR");
			 
		} else {
			state = "dead";
			// As a trigger the body stops colliding, so the player falls out of the scene.
			myCollider.isTrigger = true;
			
			myRigidbody.velocity = new Vector2(myRigidbody.velocity.x, 10);
			if(animator) animator.SetTrigger("died");
			if(fallSound) elvoniaTools.PlaySound(fallSound);
			elvoniaTools.ShakeCamera(1);
			elvoniaTools.PlayMusic(null);
			elvoniaTools.GameOver();
		}
		
	}
	void ElvoniaReset() {
		lastTrigger = null;
		transform.position = startPos;
		if(myCollider) myCollider.isTrigger = false;
		FaceRight();
		
		state = "ready";
	}
	/// <summary>
	/// The explosion is parented to the player's parent, so it is placed within the level rather
	/// than under the player.
	/// </summary>
	void GameOver() {
		if(explodeObject) {
			var newExplode = Instantiate(explodeObject, playerGO.transform.position, playerGO.transform.rotation) as Transform;
			newExplode.parent = transform.parent;
			elvoniaTools.PlaySound(explodeSound);
		}
	}
}
