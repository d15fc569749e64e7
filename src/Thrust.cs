using UnityEngine;

public class Thrust : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// The random term is zero-width, so force always points along the object's z rotation.
		float angleInRads = (transform.localEulerAngles.z + Random.Range(-0f,0f)) * Mathf.Deg2Rad;
		// Applied every physics step, giving constant acceleration of magnitude 10.
		rigidbody2D.AddForce(new Vector2(Mathf.Cos(angleInRads), Mathf.Sin(angleInRads)) * 10 );
	}
}
