/*
 * Hop controller with two control schemes and level-based upgrades. With dualControls, holding
 * left or right (pad, or stick past 0.75) both turns and jumps through JumpCheck; otherwise that
 * input only steers and the right pad's down button jumps, while grounded frames run at startSpeed
 * in the steered direction. With pressHold, keeping the jump input down pulls vertical speed
 * toward zero between 0.2 and 0.8 s after the press. Landing (Grounded) zeroes the score
 * multiplier held by elvoniaTools; Bounce adds one to it and relaunches using last frame's fall
 * speed. ElvoniaReset reapplies unlocks by elvoniaTools.level when canUpgrade is set.
 */
using UnityEngine;
using Prime31;

public class HopAnalog2D:MonoBehaviour {

	public bool dualControls = true;
	public bool canUpgrade = true;
	/// <summary>
	/// Zero disables the cap; otherwise Update clamps vertical speed to this size, keeping its
	/// sign.
	/// </summary>
	public float maxVerticalSpeed;
	public int maxJumps = 2;
	public bool wallJump = true;
	public bool pressHold;
	public AudioClip jumpSound;
	public AudioClip bounceSound;
	public AudioClip[] bounceSounds;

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
	bool 	inAir;

	Vector3 startPoint,endPoint;
	/// <summary>
	/// pressTimer holds Time.time of the press that started a jump, 0 when none is in progress;
	/// pressKey names the input that started it so holding another input cannot extend that jump.
	/// </summary>
	string pressKey = "none";
	float pressTimer,releaseTimer,startSpeed,lastYvel;
	float maxJumpTime = 0.2f;
	float jumpSpeed;

	LayerMask myLayerMask;

	bool leftJump = true;
	float direction = -1f;

	void Awake(){
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;

		if(elvoniaTools == null){
			Destroy(gameObject);
		}

		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
		animator = GetComponentInChildren<Animator>();
		startSpeed = mySpeed;
		if(pressHold){
			maxJumpTime = 0.2f;
		} else {
			maxJumpTime = 0.2f;
		}

		// Ground rays skip both the Player and Ignore Raycast layers.
		myLayerMask = ~(1<<LayerMask.NameToLayer("Player") | 1<<LayerMask.NameToLayer("Ignore Raycast"));
	}


	void PressReset(){
		pressTimer = 0;
		releaseTimer = 0;
		pressKey = "none";
	}

	void JumpCheck(string myKey){
		// A jump starts only with no press in progress. Releasing input zeroes pressTimer, and so
		// does Grounded, so an input still held on landing starts the next jump at once.
		if(pressTimer == 0){
			if(jumpCharge < maxJumps){
				jumpCharge ++;
				inAir = true;
				pressKey = myKey;
				pressTimer = Time.time;
				releaseTimer = 0;
				if(jumpSound) elvoniaTools.PlaySound(jumpSound);
				// Speed is restored before launch; with defaults 4 * 3 gives 12 upward.
				mySpeed = startSpeed;
				jumpSpeed = mySpeed*myJumpMultiplier;

				myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,jumpSpeed);
				// Zeroed so the hold branch reseeds jumpSpeed from the actual vertical velocity on
				// its first frame.
				jumpSpeed = 0;
			}
		} else if(pressKey == myKey && pressHold) {
				float elapTime = Time.time - pressTimer;
				if(elapTime > maxJumpTime && elapTime < maxJumpTime * 4f){
					if(jumpSpeed == 0){
						jumpSpeed = myRigidbody.velocity.y;
					}
					// Each held frame removes about 10*deltaTime of the vertical speed: at 60 fps,
					// 12 becomes about 10 after one frame. A negative speed shrinks the same way,
					// so a fall is slowed too.
					jumpSpeed += ( 0f - myRigidbody.velocity.y ) * Time.deltaTime * 10 ;
					myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,jumpSpeed);
				} else {

				}
		}
	}

	void Update(){
		// speedX is reported before the state check, so it updates even outside play.
		if(animator) animator.SetFloat("speedX",Mathf.Abs(myRigidbody.velocity.x)); 
		// Outside play only horizontal motion is stopped; ground checks and the speed cap below
		// still run.
		if(elvoniaTools.state != "playing"){
			myRigidbody.velocity = new Vector2(0,myRigidbody.velocity.y);
		} else if(dualControls) {
			if(eInput.leftPadRight || eInput.leftJoyX > 0.75f){
				if(!facingRight) BroadcastMessage("FaceRight",SendMessageOptions.DontRequireReceiver);
				facingRight = true;
				direction = 1f;
				JumpCheck("Right");
			} else if(eInput.leftPadLeft || eInput.leftJoyX < -0.75f){
				// Until leftJump is unlocked, left input neither turns nor jumps and counts as a
				// release.
				if(leftJump){
					if(facingRight) BroadcastMessage("FaceLeft",SendMessageOptions.DontRequireReceiver);
					facingRight = false;
					direction = -1f;
					JumpCheck("Left");
				} else {
					pressTimer = 0;
					releaseTimer = Time.time;
					pressKey = "none";
				}
			} else {
				pressTimer = 0;
				releaseTimer = Time.time;
				pressKey = "none";
			}
			CheckSide();
		} else {
			if(eInput.leftPadRight || eInput.leftJoyX > 0.75f){
				if(!facingRight) BroadcastMessage("FaceRight",SendMessageOptions.DontRequireReceiver);
				facingRight = true;
				direction = 1f;
			} else if(eInput.leftPadLeft || eInput.leftJoyX < -0.75f){
				if(leftJump){
					if(facingRight) BroadcastMessage("FaceLeft",SendMessageOptions.DontRequireReceiver);
					facingRight = false;
					direction = -1f;
				} else {
					// Without input, direction decays toward 0: from -1 at 60 fps under 1% remains
					// after one second, so the grounded run slows to a stop.
					direction += ( 0f - direction ) * Time.deltaTime * 5 ;
				}
			} else {
				direction += ( 0f - direction ) * Time.deltaTime * 5 ;
			}

			// In this scheme the jump button's press key is "Center", so holds only extend jumps
			// it started.
			if(eInput.rightPadDown){
				JumpCheck("Center");
			} else {
				pressTimer = 0;
				releaseTimer = Time.time;
				pressKey = "none";
			}
			CheckSide();
		}
		if(myRigidbody.velocity.y < 0.1f){
			CheckGround();
		}

		// Unlike the simpler controllers, the animator float follows inAir rather than the jump
		// count.
		if(!inAir) {
			jumping = 0;
		} else {
			jumping += ( 1 - jumping ) * Time.deltaTime * 5;
		}

		if(animator) animator.SetFloat("jumping",jumping);

		if(maxVerticalSpeed != 0){
			if(Mathf.Abs(myRigidbody.velocity.y) > maxVerticalSpeed){
				myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,Mathf.Sign(myRigidbody.velocity.y)*maxVerticalSpeed);
			}
		}
		// Kept after the cap for Bounce, which launches from this speed.
		lastYvel = myRigidbody.velocity.y;

	}
	void ElvoniaReset() {
		inputReleased = true;
		canJump = true;
		jumping = 0;
		inAir = false;
		jumping = 0;
		facingRight = true;
		jumpCharge = 0;
		if(animator) animator.SetFloat("jumping",jumping);
		// Level table overrides Inspector values: level 1 gives one jump; 2 unlocks left; 4 gives
		// two jumps; 10 enables hold; 15 gives three jumps.
		if(canUpgrade){
			maxJumps = 1;
			leftJump = false;
			pressHold = false;
			if(elvoniaTools.level >= 2) leftJump = true;			
			if(elvoniaTools.level >= 4) maxJumps = 2;			
			if(elvoniaTools.level >= 10) pressHold = true;			
			if(elvoniaTools.level >= 15) {
				maxJumps = 3;
			}
		}
	}

	/// <summary>
	/// These setters let other objects override the unlocks ElvoniaReset applied.
	/// </summary>
	void SetMaxJumps(int howMany){
		maxJumps = howMany;
	}
	void SetPressHold(bool isOn){
		pressHold = isOn;
	}
	void SetLeftJump(bool isOn){
		leftJump = isOn;
	}

	void CheckSide(){
		if(inAir){
			bool hitCross = false;
			startPoint = transform.position + new Vector3(0f,-0.4f,0f);
			endPoint = startPoint + new Vector3(0.6f*direction,0f,0f);
			hitCross  = HitSomething(startPoint,endPoint);
			if(!hitCross){
				startPoint = transform.position + new Vector3(0f,0.4f,0f);
				endPoint = startPoint + new Vector3(0.6f*direction,0f,0f);
				hitCross  = HitSomething(startPoint,endPoint);
			}
			if(!hitCross){
					myRigidbody.velocity = new Vector2(mySpeed*direction,myRigidbody.velocity.y);
					// Facing away from the last wall with clear space restores all jumps, as a
					// wall jump.
					if(wallSlide == -direction){
						jumpCharge = 0;
						wallSlide = 0f;
						canJump = true;
						inputReleased = true;
					}
			} else {
				if(wallJump){
					wallSlide = direction;
					if((facingRight && eInput.leftPadRight) || (!facingRight && eInput.leftPadLeft)){
						if(myRigidbody.velocity.y < 0){
							myRigidbody.velocity = new Vector2(0,-1);
						}
					}
				}
			}
		} else {
				wallSlide = 0f;
			// Single-control mode runs on the ground at startSpeed in the decaying direction; dual
			// mode leaves grounded speed alone.
			if(!dualControls){
				myRigidbody.velocity = new Vector2(startSpeed*direction,myRigidbody.velocity.y);
			}
		}
	}

	bool HitSomething(Vector3 startPoint,Vector3 endPoint){
		bool retValue = false;
		Debug.DrawLine(startPoint, endPoint, Color.red);
		// Side rays mask out only the Player layer, while ground rays use myLayerMask.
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
		RaycastHit2D checkHit = Physics2D.Linecast (startPoint, endPoint, myLayerMask);
		inAir = true;
		if (checkHit) {
			Grounded();
		} else {
			startPoint = transform.position + new Vector3(0f,0f,0f);
			endPoint = startPoint + new Vector3(0f,-.6f,0f);
			Debug.DrawLine(startPoint, endPoint, Color.yellow);
			checkHit = Physics2D.Linecast (startPoint, endPoint, myLayerMask);
			if (checkHit) {
				Grounded();
			} else {
				startPoint = transform.position + new Vector3(0.2f,0f,0f);
				endPoint = startPoint + new Vector3(0f,-.6f,0f);
				Debug.DrawLine(startPoint, endPoint, Color.green);
				checkHit = Physics2D.Linecast (startPoint, endPoint, myLayerMask);
				if (checkHit) {
					Grounded();
				}
			}
		}
	}

	/// <summary>
	/// Shared landing step: ends any press in progress, restores jumps and zeroes the multiplier.
	/// </summary>
	void Grounded(){
		pressTimer = 0;
		inAir = false;
		jumpCharge = 0;
		elvoniaTools.SetMultiplier(0);
	}

	void Bounce(){
		jumpCharge = 0;
		// The add is deferred 0.01 s; MultiplierAdd cancels other pending calls, so bounces within
		// that time add only 1.
		Invoke("MultiplierAdd",0.01f);
		inAir = true;
		jumping = 1;
		pressTimer = Time.time;
		releaseTimer = 0;
		// Marks a "Right" press as in progress, so a held Center or Left input cannot start a new
		// jump until it is released.
		pressKey = "Right";
		jumpSpeed = 0;
		mySpeed = startSpeed;
		// Rebound equals the last vertical speed's size limited to 10..50: a -30 fall gives 30, -5
		// gives 10, -80 gives 50.
		float upLimit = Mathf.Clamp(Mathf.Abs(lastYvel),10,50);
		myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,upLimit);
		if(bounceSounds.Length > 0){
			// With any clips in bounceSounds one is chosen at random and bounceSound is not
			// played.
			elvoniaTools.PlaySound(bounceSounds[Random.Range(0,bounceSounds.Length)]);
		} else {
			if(bounceSound) elvoniaTools.PlaySound(bounceSound);
		}
	}

	void MultiplierAdd(){
		CancelInvoke("MultiplierAdd");
		elvoniaTools.SetMultiplier(elvoniaTools.multiplier + 1);
	}

	void Jump(){
		// Limited by maxJumps; this path sets no cooldown.
		if(jumpCharge >= maxJumps) return;
		inAir = true;
		myRigidbody.velocity = new Vector2(myRigidbody.velocity.x,mySpeed*myJumpMultiplier);
		jumpCharge++;
		if(jumpSound) elvoniaTools.PlaySound(jumpSound);
	}

	void JumpReset(){
		CancelInvoke("JumpReset");
		canJump = true;
	}

}
