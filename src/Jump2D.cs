/*
 * While playing, the right pad's down button or a left mouse click sets the rigidbody velocity to
 * jumpForce, plays jumpSound and broadcasts BoostParticles.
 */
using UnityEngine;

public class Jump2D:MonoBehaviour {

	public Vector2 jumpForce;
	public AudioClip jumpSound;

	Rigidbody2D myRigidbody;
	ElvoniaTools elvoniaTools;

	void Awake(){
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
	}

	void Update(){
		if(elvoniaTools.state != "playing") return;
		if(eInput.rightPadDown || Input.GetMouseButtonDown(0)){
			myRigidbody.velocity = jumpForce;
			elvoniaTools.PlaySound(jumpSound);
			gameObject.BroadcastMessage("BoostParticles",SendMessageOptions.DontRequireReceiver);
		}
	}
}
