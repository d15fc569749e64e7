using UnityEngine;
using System.Collections;

/// <summary>
/// Moves the object sideways at the speed set by SetScrollSpeed, wrapping it or hiding it when it
/// leaves its range.
/// </summary>
public class Scroll2D : MonoBehaviour
{

	public bool wrap = true;							//should the object wrap around once it exits the visible screen
	public float wrapDistance = 40f;					//how far left before it reappears on the right
	public float scrollMultiplier = 1f;					//how fast does it scroll
	private Vector3 scrollVector = new Vector2(0, 0);	//what direction does it scroll
	public bool onlyDuringGame = true;					//don't scroll during intro
	public bool hideWhenDone = true;					//hide the object if it goes off screen and doesn't wrap
	public bool keepMovingAtGameEnd;
	public float startDelayInSeconds = 0f;
	private Vector2 xRange;


	private ElvoniaTools elvoniaTools;
	private ParticleSystem myParticle;
	private bool delayed;

	void Awake()
	{
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		// Without the tools object Update would fail, so the object removes itself.
		if (elvoniaTools == null)
		{
			Destroy(gameObject);
		}

		//find our particle system if we have one
		myParticle = GetComponentInChildren<ParticleSystem>();
	}

	void Start()
	{
		// Range of plus or minus wrapDistance around the starting x. The default 40 from x = 0
		// gives -40 to 40.
		xRange = new Vector2(transform.position.x - wrapDistance, transform.position.x + wrapDistance);
	}

	void OnEnable()
	{
		xRange = new Vector2(transform.position.x - wrapDistance, transform.position.x + wrapDistance);
	}

	void Update()
	{

		//if we're on the title screen or otherwise not doing anything
		if (elvoniaTools.state == "title" && onlyDuringGame) return;

		if (delayed) return;

		//move ourselves each update
		transform.position += scrollVector * scrollMultiplier * Time.deltaTime;

		//if we're scrolling backwards, make sure we're not off the range yet
		if (scrollVector.x < 0f)
		{
			if (transform.position.x < xRange[0])
			{
				if (wrap)
				{
					// Shifts by one wrapDistance, which puts the object back inside its range with
					// its overshoot kept.
					transform.position = new Vector3(transform.position.x + wrapDistance, transform.position.y, transform.position.z);

					//might have a particle system we should turn off for a moment so the clouds don't have a trail
					if (myParticle != null)
					{
						// Emission pauses so the teleport leaves no particle streak across the
						// screen.
						StartCoroutine("AdjustParticles");
					}

				}
				else
				{
					if (hideWhenDone) gameObject.SetActive(false);
				}

			}

		}
		else if (scrollVector.x > 0f)
		{
			//might have a particle system we should turn off for a moment so the clouds don't have a trail
			if (transform.position.x > xRange[1])
			{
				if (wrap)
				{
					transform.position = new Vector3(transform.position.x - wrapDistance, transform.position.y, transform.position.z);
					if (myParticle != null)
					{
						StartCoroutine("AdjustParticles");
					}
				}
				else
				{
					if (hideWhenDone) gameObject.SetActive(false);
				}
			}
		}
	}

	void SetScrollSpeed(float howMuch)
	{
		// With keepMovingAtGameEnd the last speed stays in effect after game over. Positive values
		// scroll left.
		if (keepMovingAtGameEnd && elvoniaTools.state == "gameOver") return;
		//called from game logic, flipping the direction if needed
		scrollVector = new Vector2(-howMuch, 0f);

	}

	void ElvoniaStart()
	{
		// The delay only applies from ElvoniaStart, and a repeat call restarts the timer.
		if (startDelayInSeconds > 0f)
		{
			CancelInvoke("RemoveDelay");
			delayed = true;
			Invoke("RemoveDelay", startDelayInSeconds);
		}
	}

	void RemoveDelay()
	{
		delayed = false;
	}

	IEnumerator AdjustParticles()
	{
		myParticle.enableEmission = false;

		// Real time is used, so the pause lasts 0.5 s even when timeScale changes.
		float done = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < done)
		{
			yield return null;
		}

		myParticle.enableEmission = true;
	}
}
