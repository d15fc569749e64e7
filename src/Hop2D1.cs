/*
 * Hop controller driven by digital left-pad presses, adding wall contact. Each new press jumps (at
 * most two) and sets facing, but horizontal speed comes from CheckSide, which each airborne frame
 * pushes mySpeed in the facing direction unless one of two side rays hits something. With wallJump
 * on, touching a wall records its side in wallSlide; holding toward it while falling pins velocity
 * to a slow slide, and turning away into open space restores the jumps. CheckGround decides inAir,
 * and ElvoniaReset puts the fields back to their start values.
 */
using UnityEngine;
using Prime31;


public class Hop2D1:MonoBehaviour {

	public AudioClip jumpSound;
	public AudioClip bounceSound;
	public bool wallJump = true;

	GameObject playerGO;
	float volume;
	Rigidbody2D myRigidbody;
	ElvoniaTools elvoniaTools;
	int jumpCharge;
	Animator animator;

	public float mySpeed = 4f;
	public float myJumpMultiplier = 3f;

	bool	canJump = true;
	bool	inputReleased = true;
	float	jumping, wallSlide;
	bool 	facingRight = true;
	/// <summary>
	/// Set by Jump and by CheckGround when no ray hits; since ground is probed only while not
	/// rising, it stays true through the climb.
	/// </summary>
	bool 	inAir;

	Vector3 startPoint,endPoint;

	void Awake(){
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;

		if(elvoniaTools == null){
			Destroy(gameObject);
		}

		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
		animator = GetComponentInChildren<Animator>();
	}

	void ElvoniaReset() {
		print ("Player reset");
		inputReleased = true;
		canJump = true;
		jumping = 0;
		inAir = false;
		jumping = 0;
		facingRight = true;
		jumpCharge = 0;
		if(animator) animator.SetFloat("jumping",jumping);
	}


	void Update(){
		// Only gameOver halts control here: horizontal motion stops, vertical keeps its value.
		if(elvoniaTools.state == "gameOver"){
			print ("GameOver");
			myRigidbody.velocity = new Vector2(0,myRigidbody.velocity.y);
			return;
		}
		if(eInput.leftPadRight && canJump && inputReleased){
			if(wallSlide != 0){

			}
			inputReleased = false;
			Jump();
			BroadcastMessage("FaceRight",SendMessageOptions.DontRequireReceiver);
			facingRight = true;
		}
		if(eInput.leftPadLeft && canJump && inputReleased){
			if(wallSlide != 0){

			}
			inputReleased = false;
			Jump();
			BroadcastMessage("FaceLeft",SendMessageOptions.DontRequireReceiver);
			facingRight = false;
		}

		// Both directions must be let go before another jump can fire.
		if(!eInput.leftPadLeft && !eInput.leftPadRight){
			inputReleased = true;
		}


		if(myRigidbody.velocity.y < 0.1f){
			CheckGround();
		}

		if(jumpCharge == 0){
			jumping = 0;
		} else {
			jumping += ( 1 - jumping ) * Time.deltaTime * 5;
		}

		if(animator) animator.SetFloat("jumping",jumping);

		// Runs every frame after input so a wall reset can re-arm jumping for the next frame.
		CheckSide();


	}

	void CheckSide(){
		if(inAir){
			// which is +1 facing right, -1 facing left, and scales both ray direction and push
			// speed.
			float which = -1f;
			if(facingRight) which = 1f;
			bool hitCross = false;
			// Side rays start 0.4 below and above centre and reach 0.6 units toward the facing
			// side; the upper one is tried only if the lower misses.
			startPoint = transform.position + new Vector3(0f,-0.4f,0f);
			endPoint = startPoint + new Vector3(0.6f*which,0f,0f);
			hitCross  = HitSomething(startPoint,endPoint);
			if(!hitCross){
				startPoint = transform.position + new Vector3(0f,0.4f,0f);
				endPoint = startPoint + new Vector3(0.6f*which,0f,0f);
				hitCross  = HitSomething(startPoint,endPoint);
			}
			if(!hitCross){
				myRigidbody.velocity = new Vector2(mySpeed*which,myRigidbody.velocity.y);

				// Example: wall on the right sets wallSlide to 1; pressing left makes which -1, so
				// with clear space the jump count and cooldown reset, and the still-held left
				// input jumps again next frame.
				if(wallSlide == -which){
					jumpCharge = 0;
					wallSlide = 0f;
					canJump = true;
					inputReleased = true;
				}
			} else {
				if(wallJump){
					wallSlide = which;
					if((facingRight && eInput.leftPadRight) || (!facingRight && eInput.leftPadLeft)){
						if(myRigidbody.velocity.y < 0){
							// Replaces velocity entirely, so horizontal speed drops to 0 and the
							// fall becomes 1 unit per second.
							myRigidbody.velocity = new Vector2(0,-1);
						}
					}
				}
			}
		} else {
			// On ground the recorded wall side is dropped, so a later turn gives no extra reset.
			wallSlide = 0f;
		}
	}

	bool HitSomething(Vector3 startPoint,Vector3 endPoint){
		bool retValue = false;
		Debug.DrawLine(startPoint, endPoint, Color.red);
		RaycastHit2D checkHit = Physics2D.Linecast (startPoint, endPoint, ~(1 << LayerMask.NameToLayer("Player")));
		if (checkHit) {
			retValue = true;
		}
		return retValue;
	}

	void CheckGround(){
		startPoint = transform.position + new Vector3(-0.2f,0f,0f);
		endPoint = startPoint + new Vector3(0f,-.6f,0f);
		Debug.DrawLine(startPoint, endPoint, Color.red);
		RaycastHit2D checkHit = Physics2D.Linecast (startPoint, endPoint, ~(1 << LayerMask.NameToLayer("Player")));
		// inAir is assumed true and cleared only when one of the three rays hits.
		inAir = true;
		if (checkHit) {
			inAir = false;
			jumpCharge = 0;
		} else {
			startPoint = transform.position + new Vector3(0f,0f,0f);
			endPoint = startPoint + new Vector3(0f,-.6f,0f);
			Debug.DrawLine(startPoint, endPoint, Color.yellow);
			checkHit = Physics2D.Linecast (startPoint, endPoint, ~(1 << LayerMask.NameToLayer("Player")));
			if (checkHit) {
				inAir = false;
				jumpCharge = 0;
			} else {
				startPoint = transform.position + new Vector3(0.2f,0f,0f);
				endPoint = startPoint + new Vector3(0f,-.6f,0f);
				Debug.DrawLine(startPoint, endPoint, Color.green);
				checkHit = Physics2D.Linecast (startPoint, endPoint, ~(1 << LayerMask.NameToLayer("Player")));
				if (checkHit) {
					inAir = false;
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
		Invoke("JumpReset",0.1f);
		if(bounceSound) elvoniaTools.PlaySound(bounceSound);
	}
	void Jump(){
		if(jumpCharge >= 2) return;
		inAir = true;
		myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,mySpeed*myJumpMultiplier);
		jumpCharge++;
		canJump = false;
		if(jumpSound) elvoniaTools.PlaySound(jumpSound);
		Invoke("JumpReset",0.1f);
	}

	void JumpReset(){
		CancelInvoke("JumpReset");
		canJump = true;
	}

}
