using UnityEngine;
using System.Collections;

/// <summary>
/// Simpler patrolling enemy without the flip debounce, stats or kill sound list. It requires a
/// BoxCollider2D and an animated child.
/// </summary>
public class NPC2 : MonoBehaviour
{
	public int hitsToDie = 1;
	public int score = 10;
	public float speed = -1f;
	public bool showDebug;
	public float range;
	public bool neverFall;
	public Transform hitObject;
	public AudioClip hitSound;
	public Transform dieObject;
	public AudioClip dieSound;
	private Animator animator;
	private GameObject playerGO;
	private BoxCollider2D myCollider;
	private ElvoniaTools elvoniaTools;
	private string state = "ready";
	private Vector3 startPos;
	private Quaternion startRot;
	private float startSpeed;
	private float startScale;
	private float startX;
	private Rigidbody2D myRigidbody;
	private int hits;
	private LayerMask myLayerMask;
	private bool hitWait;

	void Awake()
	{
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		myCollider = GetComponent<BoxCollider2D>();
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();

		//assume platforms and saw blades are not triggers
		myCollider.isTrigger = false;
		myRigidbody.isKinematic = false;
		myRigidbody.fixedAngle = true;

		//find our player GameObject, which contains the animator
		animator = GetComponentInChildren<Animator>();
		if (animator) playerGO = animator.gameObject;

		//get the speed we will use
		startSpeed = speed;

		//get the scale and rotation
		startScale = Mathf.Abs(playerGO.transform.localScale.x);
		startRot = playerGO.transform.rotation;

		// Its SpeedChange has no state guard, so it applies even after death or game over.
		SpeedChange(speed);

		//remember our starting x
		startX = transform.position.x;

		//which layers are we checking against (everything except player);
		myLayerMask = ~(1 << LayerMask.NameToLayer("Player"));

		//can't die if no hitObject is defined. so die if hit instead. Give us at least a hitSound in any case
		if (!hitObject)
		{
			hitObject = dieObject;
		}

		if (!hitSound)
		{
			hitSound = dieSound;
		}
	}

	void LevelWon()
	{
		//stop movement and checking
		CancelInvoke("CheckForCollision");
		SpeedChange(0f);

		// Set after stopping, but Update then skips all movement logic.
		state = "gameover";
	}

	void Update()
	{
		if (state == "dead" || state == "gameover") return;

		if ((range != 0f))
		{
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

	}

	/// <summary>
	/// Polled every 0.5 s, slower than NPC's 0.1 s, so the NPC can walk further past a ledge before
	/// turning.
	/// </summary>
	void CheckForCollision()
	{
		//if going down, skip it, not going anywhere
		if (myRigidbody.velocity.y < -0.01f) return;

		//check for ground just in front and one block below
		Vector3 start = transform.position + new Vector3(Mathf.Sign(speed) * 0.6f, 0.2f, 0f);
		Vector3 end = start + new Vector3(0f, -1f, 0f);
		Debug.DrawLine(start, end, Color.yellow);
		bool hit = !Physics2D.Linecast(start, end, myLayerMask);

		if (hit) SpeedChange(-speed);
	}

	void SpeedChange(float newSpeed)
	{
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
	/// Unlike NPC it takes no argument and has no dead check, so further hits keep scoring until
	/// the collider is disabled.
	/// </summary>
	void Collected()
	{
		//play the collected animation once and keep collecting
		if (hitWait) return;

		// Blocks repeated hits within 0.1 s.
		hitWait = true;
		Invoke("HitWaitEnd", 0.1f);

		hits++;

		if (hits >= hitsToDie)
		{
			//show our score marker
			elvoniaTools.ShowScore(score, transform.position);

			//add  our score
			elvoniaTools.AddScore(score, dieSound);

			//do whatever we collect does
			Transform obj = Instantiate(dieObject, playerGO.transform.position + new Vector3(0f, 1f, 0f), playerGO.transform.rotation) as Transform;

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
	/// Waits 0.1 s of real time, then plays the death pose and kicks the body upward with a fixed
	/// force.
	/// </summary>
	IEnumerator DieCR()
	{
		//npc died
		if (state != "dead")
		{
			CancelInvoke("CheckForCollision");
			state = "dead";
			// The collider goes off right away so the body falls through the level after the
			// upward kick.
			myCollider.enabled = false;

			//wait a short time
			float done = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < done)
			{
				yield return null;
			}

			if (animator) animator.SetBool("died", true);
			playerGO.transform.localScale = new Vector2(startScale, startScale);

			myRigidbody.AddForce(new Vector2(0f, 1100f));


		}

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
			InvokeRepeating("CheckForCollision", 0.1f, 0.5f);
		}
	}

	/// <summary>
	/// Does not cancel a pending death; it revives in place with the original speed and direction.
	/// </summary>
	void ElvoniaReset()
	{
		myCollider.enabled = true;
		startX = transform.position.x;
		hits = 0;
		state = "ready";
		hitWait = false;
		if (animator) animator.SetBool("died", false);
		playerGO.transform.rotation = startRot;
		SpeedChange(startSpeed);

		if (neverFall)
		{
			CancelInvoke("CheckForCollision");
			InvokeRepeating("CheckForCollision", 0.1f, 0.5f);
		}

	}
}
