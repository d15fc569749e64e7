/*
 * While playing with the right pad or left mouse button held, it sets the body's velocity to
 * boostForce each frame and broadcasts BoostParticles. The audio volume fades between 0 and 1.
 */
using UnityEngine;

public class Boost2D : MonoBehaviour {
	public Vector2 boostForce = new Vector2(0,6);
	private float volume = 0;
	private Rigidbody2D myRigidbody;
	private ElvoniaTools elvoniaTools;

	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		if (elvoniaTools == null){
			Destroy(gameObject);
		}
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
	}
	

	void Update () {
		if (elvoniaTools.state != "playing"){
			volume = 0;
		} else if (eInput.rightPadDown || Input.GetMouseButton(0)){
			myRigidbody.velocity = boostForce;
			// Holding the button reaches full volume after 0.1 s; releasing it falls to silence in
			// 0.05 s.
			volume = Mathf.Clamp(volume + 10*Time.deltaTime,0,1);
			gameObject.BroadcastMessage("BoostParticles",SendMessageOptions.DontRequireReceiver);
		} else {
			volume = Mathf.Clamp(volume - 20*Time.deltaTime,0,1);
		}
		if (audio){
			audio.volume = volume;
		}
	}
}
