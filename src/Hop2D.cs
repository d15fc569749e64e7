/*
 * Moves a 2D rigidbody in hops driven by the left stick: pushing past 0.3 either way sets
 * horizontal speed, jumps and broadcasts a facing message. At most two jumps chain before
 * CheckGround's downward rays find ground and reset the count. A 0.1 s Invoke cooldown and a
 * required return to the stick's centre space out the hops. A "jumping" animator float eases
 * toward 1 while any jump is counted. Bounce relaunches upward and clears the jump count.
 */
using UnityEngine;

public class Hop2D:MonoBehaviour {

	public AudioClip jumpSound;
	public AudioClip bounceSound;

	GameObject playerGO;
	float volume;
	Rigidbody2D myRigidbody;
	ElvoniaTools elvoniaTools;
	/// <summary>
	/// Jumps used since last touching ground; Jump refuses at 2 and CheckGround resets it to 0.
	/// </summary>
	int jumpCharge;
	Animator animator;

	public float mySpeed = 4f;
	public float myJumpMultiplier = 3f;

	bool	canJump = true;
	bool	inputReleased = true;
	float	jumping;

	void Awake(){
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;

		if(elvoniaTools == null){
			Destroy(gameObject);
		}

		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
		animator = GetComponentInChildren<Animator>();
	}

	void Update(){
		if(elvoniaTools.state != "playing") return;

		if(eInput.leftJoyX > 0.3 && canJump && inputReleased){
			// Speed is set only while a jump remains, so a third push changes no velocity but
			// still consumes the release and flips facing.
			if(jumpCharge < 2){
				myRigidbody.velocity = new Vector2(mySpeed,myRigidbody.velocity.y);
			}
			inputReleased = false;
			Jump();
			BroadcastMessage("FaceRight",SendMessageOptions.DontRequireReceiver);

		}
		if(eInput.leftJoyX < -0.3 && canJump && inputReleased){
			if(jumpCharge < 2){
				myRigidbody.velocity = new Vector2(-mySpeed,myRigidbody.velocity.y);
			}
			inputReleased = false;
			Jump();
			BroadcastMessage("FaceLeft",SendMessageOptions.DontRequireReceiver);
		}

		// Dead zone between -0.3 and 0.3 counts as released, so holding the stick never repeats a
		// hop.
		if(eInput.leftJoyX < 0.3 && eInput.leftJoyX > -0.3){
			inputReleased = true;
		}


		// Probing only when not rising faster than 0.1 keeps the rays from zeroing jumpCharge just
		// after takeoff, when launch speed is 12 with defaults.
		if(myRigidbody.velocity.y < 0.1f){
			CheckGround();
		}

		if(jumpCharge == 0){
			jumping = 0;
		} else {
			// Eases toward 1; at 60 fps each frame closes about 8% (5/60) of the remaining gap.
			jumping += ( 1 - jumping ) * Time.deltaTime * 5;
		}

		if(animator) animator.SetFloat("jumping",jumping);

	}

	void CheckGround(){
		// Three rays 0.6 units down at x offsets -0.2, 0 and 0.2; the first hit ends the search.
		Vector3 startPoint = transform.position + new Vector3(-0.2f,0f,0f);
		Vector3 endPoint = startPoint + new Vector3(0f,-.6f,0f);
		Debug.DrawLine(startPoint, endPoint, Color.red);
		// The mask clears the Player layer bit so the body's own collider is not reported as
		// ground.
		RaycastHit2D checkHit = Physics2D.Linecast (startPoint, endPoint, ~(1 << LayerMask.NameToLayer("Player")));
		if (checkHit) {
			jumpCharge = 0;
		} else {
			startPoint = transform.position + new Vector3(0f,0f,0f);
			endPoint = startPoint + new Vector3(0f,-.6f,0f);
			Debug.DrawLine(startPoint, endPoint, Color.yellow);
			checkHit = Physics2D.Linecast (startPoint, endPoint, ~(1 << LayerMask.NameToLayer("Player")));
			if (checkHit) {
				jumpCharge = 0;
			} else {
				startPoint = transform.position + new Vector3(0.2f,0f,0f);
				endPoint = startPoint + new Vector3(0f,-.6f,0f);
				Debug.DrawLine(startPoint, endPoint, Color.green);
				checkHit = Physics2D.Linecast (startPoint, endPoint, ~(1 << LayerMask.NameToLayer("Player")));
				if (checkHit) {
					jumpCharge = 0;
				}
			}
		}
	}

	void Bounce(){
		jumpCharge = 0;
		inputReleased = false;
		myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,mySpeed*myJumpMultiplier);
		canJump = false;
		// Bounce blocks jumping for the same 0.1 s as a normal jump.
		Invoke("JumpReset",0.1f);
		if(bounceSound) elvoniaTools.PlaySound(bounceSound);
	}
	void Jump(){
		if(jumpCharge >= 2) return;
		myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,mySpeed*myJumpMultiplier);
		jumpCharge++;
		canJump = false;
		if(jumpSound) elvoniaTools.PlaySound(jumpSound);
		Invoke("JumpReset",0.1f);
	}

	void JumpReset(){
		// Cancels any other pending JumpReset, so a Jump and a Bounce scheduled close together end
		// in one reset.
		CancelInvoke("JumpReset");
		canJump = true;
	}

}
