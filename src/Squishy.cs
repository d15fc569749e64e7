/*
 * Makes the scale wobble. A damped spring pulls currentScale toward targetScale, and a sine of
 * real time, shifted by a random phase per object, squashes x against y by up to 0.04.
 */
using UnityEngine;

public class Squishy : MonoBehaviour {
	
	float springVelocity;
    float targetScale = 1;
	float currentScale = 1;
	float randomOffset;
	float myDelta;
	
	// Use this for initialization
	void Start () {
		randomOffset = Random.Range(0f, 100f);
	}
	
	// Update is called once per frame
	void Update () {
		
		 float springStrength = 0.25f;
         float damping = 0.8f;
 
        springVelocity = (springVelocity + (targetScale - currentScale) * springStrength) * damping;
            currentScale += springVelocity;
		
		// The factor of 5 gives one full squash cycle about every 1.26 seconds.
		myDelta = Mathf.Sin((Time.realtimeSinceStartup + randomOffset) * 5) * 0.04f;
		
		transform.localScale = new Vector3(currentScale + myDelta, currentScale - myDelta, currentScale);
	}
}
