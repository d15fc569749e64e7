using UnityEngine;

/// <summary>
/// Player state machine: "ready" on the ground, "boosting" while input is held, "falling" after
/// release, with the parachute glide while input is held again.
/// </summary>
public class JumpFloat2D : MonoBehaviour 
{
	private Animator animator;

	public AudioClip floatSound;
	public AudioClip[] jumpSounds;

	
	public Vector2 boostSpeed = new Vector2( 0, 10f );
	public Vector2 floatSpeed = new Vector2( 0, -0.05f );
	
	private Rigidbody2D myRigidbody;
	
	private ElvoniaTools elvoniaTools;
	
	private string state = "ready";
	
	private bool playFloatSound = true;
	
	void Awake () 
	{
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools) ) as ElvoniaTools;

		myRigidbody = gameObject.GetComponent<Rigidbody2D>();

		animator = GetComponentInChildren< Animator >();
	}


	void Update() 
	{
		// Input and movement are frozen unless the shared game state is "playing".
		if ( elvoniaTools.state != "playing" )
			return;

		switch ( state ) 
		{

			// player landed, wait for button press to boost up again
			case "ready":
				if ( eInput.rightPadDown || Input.GetMouseButton( 0 ) ) 
				{
					state = "boosting";
					
					if ( animator )
						animator.SetBool( "parachute", false );

					// Random.Range with int bounds excludes the upper bound, so any clip index is
					// valid; an empty array throws here.
					elvoniaTools.PlaySound( jumpSounds[ Random.Range( 0, jumpSounds.Length ) ] );

					playFloatSound = true;
				}
				break;

			case "boosting":
				// Velocity is overwritten every frame, so the boost speed is constant rather than
				// accumulating.
				myRigidbody.velocity = boostSpeed;
				
				if ( eInput.rightPadDown || Input.GetMouseButton( 0 ) )
				{
				}
				else
				{
					// Releasing input ends the boost; pressing again only glides, so one boost per
					// landing.
					state = "falling";	
				}

			break;

			// in the air and falling
			case "falling":
				// if they press jump
				if ( eInput.rightPadDown || Input.GetMouseButton( 0 ) )
				{
					// start floating
					myRigidbody.velocity = floatSpeed;
					
					if ( animator )
						animator.SetBool( "parachute", true );
	
					// play floating sound once
					if ( playFloatSound ) 
					{
						if ( floatSound )
							elvoniaTools.PlaySound( floatSound );
						
						// Cleared so the float sound plays once per press, and re-armed on
						// release.
						playFloatSound = false;
					}
				}
				else
				{
					if ( animator )
						animator.SetBool( "parachute", false );
					
					playFloatSound = true;
				}
				break;
		}
	}

	
	void OnCollisionEnter2D( Collision2D collision ) 
	{
		if ( collision.transform.tag != "Ground" ) 
		{
			if ( collision.transform.tag == "Damage" )
			{
			}
			else		// any other object like wall or moving block
			{
				// Hitting a wall or block mid-boost drops straight to falling so the player cannot
				// keep boosting against it.
				state = "falling";
			}
		} 
		else    // we're on the Ground now
		{
			state = "ready";
		}
	}

	
	// called by event from animator

	void ReadyToJump()   
	{
		// fixes bug where sometimes two quick left pad inputs would have a player jump twice when they're falling
		if ( state == "boosting" )
			return;

		// Lets an animator event re-arm jumping even without a Ground collision.
		state = "ready";
	}


	void ElvoniaReset()
	{
		state = "ready";
	}
}
