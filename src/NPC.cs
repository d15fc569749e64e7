using UnityEngine;
using System.Collections;

/// <summary>
/// Patrolling enemy that walks at a fixed speed, turns at range limits and ledges, and dies after
/// hitsToDie hits. Its state is "ready", "wait", "dead" or "gameover".
/// </summary>
public class NPC : MonoBehaviour
{
	public string objectID = string.Empty;
	public int attackHP = 1;
	public int hitsToDie = 1;
	public int score = 10;
	public float speed = -1f;
	public bool showDebug;
	public float range;
	public bool fallOnDie = true;
	public bool neverFall;
	private float reuseBelowY = -10f;
	public bool randomStartDirection;
	public Transform hitObject;
	public AudioClip hitSound;
	public Transform dieObject;
	public AudioClip dieSound;
	public AudioClip[] dieSounds;
	private Animator animator;
	private GameObject playerGO;
	private BoxCollider2D myCollider;
	private CircleCollider2D myColliderCircle;
	private ElvoniaTools elvoniaTools;
	private string state = "ready";
	private Vector3 startPos;
	private Quaternion startRot;
	private float startSpeed;
	private float startScale;
	private float startX;
	private Rigidbody2D myRigidbody;
	private int hits;
	public float reuseAfterSeconds;
	private LayerMask myLayerMask;
	private bool hitWait;
	private float flipCheck;

	void Awake()
	{
		// Looked up once; later score and stat calls assume a ElvoniaTools exists in the scene.
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		myCollider = GetComponent<BoxCollider2D>();
		myColliderCircle = GetComponent<CircleCollider2D>();
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();

		//assume platforms and saw blades are not triggers
		if (myCollider) myCollider.isTrigger = false;
		if (myColliderCircle) myColliderCircle.isTrigger = false;
		// Forced dynamic so velocity and gravity drive it, and fixedAngle keeps it from tipping
		// over on slopes.
		myRigidbody.isKinematic = false;
		myRigidbody.fixedAngle = true;

		//find our player GameObject, which contains the animator
		animator = GetComponentInChildren<Animator>();
		// playerGO is only set when a child Animator exists, yet later lines use it
		// unconditionally, so every NPC needs an animated child.
		if (animator) playerGO = animator.gameObject;

		//get the speed we will use
		startSpeed = speed;

		//get the scale and rotation
		startScale = playerGO.transform.localScale.x;
		startRot = playerGO.transform.rotation;

		// Runs while state is still "ready" so the first velocity and facing are applied right
		// away.
		SpeedChange(speed);

		//remember our starting x
		startX = transform.position.x;

		//which layers are we checking against (everything except player);
		myLayerMask = ~(1 << LayerMask.NameToLayer("Player"));

		//can't die if no hitObject is defined. so die if hit instead. Give us at least a hitSound in any case
		if (!hitObject)
		{
			// With no hitObject the die effect is reused for ordinary hits, so a hit always has
			// something to spawn.
			hitObject = dieObject;
		}

		if (!hitSound)
		{
			hitSound = dieSound;
		}
	}

	/// <summary>
	/// Speed is zeroed before state leaves "ready" because SpeedChange ignores calls in any other
	/// state.
	/// </summary>
	void LevelWon()
	{
		//stop movement and checking
		CancelInvoke("CheckForCollision");
		CancelInvoke("Ready");
		SpeedChange(0f);

		state = "gameover";
	}

	void Update()
	{
		if (state == "dead" || state == "gameover") return;

		if ((range != 0f))
		{
			// Distance walked in the current direction. With range 3, startX 0 and negative speed,
			// reaching x = -3.1 gives 3 - 3.1 < 0 and the NPC turns.
			if ((range - (transform.position.x - startX) * Mathf.Sign(speed)) < 0f)
			{
				SpeedChange(-1f * speed);
			}
		}

		//velocity close to 0? reset speed
		if (Mathf.Abs(myRigidbody.velocity.x) <= Mathf.Abs(startSpeed) * 0.9f)
		{
			SpeedChange(-1f * speed);
		}

		// Above 110% of startSpeed, the speed is clamped back to startSpeed keeping its current
		// sign.
		if (Mathf.Abs(myRigidbody.velocity.x) >= Mathf.Abs(startSpeed) * 1.1f)
		{
			SpeedChange(startSpeed * Mathf.Sign(speed));
		}

		// If physics pushed it the other way, speed and facing follow the actual velocity.
		if (Mathf.Sign(myRigidbody.velocity.x) != Mathf.Sign(speed))
		{
			SpeedChange(startSpeed * Mathf.Sign(myRigidbody.velocity.x));
		}

		if (transform.position.y < reuseBelowY) Hide();
	}

	/// <summary>
	/// Runs every 0.1 s only while neverFall is set. It turns the NPC around when no ground lies
	/// ahead.
	/// </summary>
	void CheckForCollision()
	{
		//if going down, skip it, not going anywhere
		if (myRigidbody.velocity.y < -0.01f) return;

		//check for ground just in front and one block below
		Vector3 start = transform.position + new Vector3(Mathf.Sign(speed) * 0.6f, 0.2f, 0f);
		Vector3 end = start + new Vector3(0f, -1f, 0f);
		Debug.DrawLine(start, end, Color.yellow);
		// The linecast goes 1 unit down from 0.6 in front and 0.2 up, so true here means no
		// ground, which is a ledge.
		bool hit = !Physics2D.Linecast(start, end, myLayerMask);

		if (hit) SpeedChange(-speed);
	}

	void Ready()
	{
		CancelInvoke("Ready");
		state = "ready";
		// Resumes in a random direction after the pause.
		SpeedChange(Random.Range(0, 2) == 1 ? startSpeed : -startSpeed);

	}

	void Wait()
	{
		state = "wait";
		Invoke("Ready", 3);
	}

	/// <summary>
	/// Single place that sets velocity and facing, and it is ignored unless state is "ready". Two
	/// direction changes within 0.5 s stop the NPC and start a 3 s wait, so it cannot jitter back
	/// and forth.
	/// </summary>
	void SpeedChange(float newSpeed)
	{
		if (state != "ready") return;

		if (speed != newSpeed)
		{

			if (Time.time - flipCheck < 0.5f)
			{
				Wait();
				newSpeed = 0f;
			}

			flipCheck = Time.time;
		}

		speed = newSpeed;
		myRigidbody.velocity = new Vector2(speed, myRigidbody.velocity.y);

		if (speed == 0f)
		{
			if (animator) animator.SetBool("stopped", true);
		}
		else if (speed > 0f)
		{
			playerGO.transform.localScale = new Vector2(startScale, startScale);
			if (animator) animator.SetBool("stopped", false);
		}
		else
		{
			playerGO.transform.localScale = new Vector2(-startScale, startScale);
			if (animator) animator.SetBool("stopped", false);
		}
	}

	/// <summary>
	/// Only broadcasts when attackHP is positive; zero makes the NPC harmless.
	/// </summary>
	void Attack(GameObject attackGO)
	{
		if (attackHP > 0)
		{
			attackGO.BroadcastMessage("PlayerAttacked", attackHP, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Collected(GameObject collectedGO)
	{
		//play the collected animation once and keep collecting
		if (hitWait) return;
		if (state == "dead") return;

		// Hits closer together than 0.1 s count once, so one overlap does not drain several hits.
		hitWait = true;
		Invoke("HitWaitEnd", 0.1f);

		hits++;

		collectedGO.BroadcastMessage("Bounce", SendMessageOptions.DontRequireReceiver);

		if (hits >= hitsToDie)
		{

			if (objectID != string.Empty) elvoniaTools.AddStat(objectID, 1);

			//show our score marker
			elvoniaTools.ShowScore(score, transform.position);

			//add  our score
			if (dieSounds.Length > 0)
			{
				elvoniaTools.AddScore(score, dieSounds[Random.Range(0, dieSounds.Length)]);
			}
			else
			{
				elvoniaTools.AddScore(score, dieSound);
			}


			//do whatever we collect does
			if (dieObject != null)
			{
				Transform obj = Instantiate(dieObject, playerGO.transform.position + new Vector3(0f, 1f, 0f), playerGO.transform.rotation) as Transform;

			}



			//reset the killed npc so we can use it again
			StartCoroutine("DieCR");
		}
		else
		{
			//show our score marker
			elvoniaTools.ShowScore(score, transform.position);

			//add  our score
			elvoniaTools.AddScore(score, hitSound);

			//do whatever we collect does
			Transform obj = Instantiate(hitObject, playerGO.transform.position + new Vector3(0f, 1f, 0f), playerGO.transform.rotation) as Transform;

			//turn around
			SpeedChange(-speed);
		}
	}

	void HitWaitEnd()
	{
		CancelInvoke("HitWaitEnd");
		hitWait = false;
	}

	/// <summary>
	/// Runs once; repeated hits after death do nothing because state is already "dead".
	/// </summary>
	IEnumerator DieCR()
	{
		//npc died
		if (state != "dead")
		{
			CancelInvoke("CheckForCollision");
			CancelInvoke("Ready");
			state = "dead";

			if (fallOnDie)
			{
				// Colliders go off so the body drops through the level after being popped up. The
				// vertical speed is 15 and the sideways speed a random integer from -5 to 4.
				if (myCollider) myCollider.enabled = false;
				if (myColliderCircle) myColliderCircle.enabled = false;
				myRigidbody.velocity = new Vector2(Random.Range(-5, 5), 15f);

				//wait a short time
				float done = Time.realtimeSinceStartup + 0.01f;
				while (Time.realtimeSinceStartup < done)
				{
					yield return null;
				}


			}
			else
			{
				//stay in place
				myRigidbody.isKinematic = true;
			}

			if (animator) animator.SetBool("died", true);
			playerGO.transform.localScale = new Vector2(startScale, startScale);

			// Zero reuseAfterSeconds keeps the dead NPC active; Hide is then only reached through
			// the fall check in Update.
			if (reuseAfterSeconds != 0f) Invoke("Hide", reuseAfterSeconds);
		}

	}

	void Hide()
	{
		CancelInvoke("Hide");
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		CancelInvoke("CheckForCollision");
	}

	void OnEnable()
	{
		if (neverFall)
		{
			CancelInvoke("CheckForCollision");
			InvokeRepeating("CheckForCollision", 0.1f, 0.1f);
		}
	}

	/// <summary>
	/// Returns a recycled NPC to a live patrol at its current spot, which becomes the new range
	/// origin.
	/// </summary>
	void ElvoniaReset()
	{
		CancelInvoke("Ready");

		if (myCollider) myCollider.enabled = true;
		if (myColliderCircle) myColliderCircle.enabled = true;
		myRigidbody.isKinematic = false;
		startX = transform.position.x;
		hits = 0;
		if (state == "dead" && animator) animator.SetTrigger("reset");
		// Set before SpeedChange, which would otherwise ignore the new speed while dead or
		// waiting.
		state = "ready";
		hitWait = false;
		if (animator) animator.SetBool("died", false);
		playerGO.transform.rotation = startRot;

		if (randomStartDirection)
		{
			SpeedChange((Random.Range(0, 2) == 0 ? -1f : 1f) * startSpeed);
		}
		else
		{
			SpeedChange(startSpeed);
		}


		if (neverFall)
		{
			CancelInvoke("CheckForCollision");
			InvokeRepeating("CheckForCollision", 0.1f, 0.1f);
		}

	}
}
