/*
 * Records the local pose on Awake, then launches the body from it with a random upward-biased
 * force and a fixed spin.
 */
using UnityEngine;

public class Explode : MonoBehaviour {

	Vector3 initPos;
	Quaternion initRot;
	Rigidbody2D myRigidbody;

	void Awake() {
		initPos = transform.localPosition;
		initRot = transform.localRotation;
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
		ExplodeNow();
	}
	
	void OnEnable() {
	}
	
	void ExplodeNow() {
		transform.localPosition = initPos;
		transform.localRotation = initRot;
		myRigidbody.velocity = new Vector2(0, 0);
		// Integer Range excludes the max, so x runs from -10 to 29.
		myRigidbody.AddForce(new Vector2(Random.Range(-10,30),Random.Range(20,60)));
		myRigidbody.AddTorque(-300);
	}
	
	
}
