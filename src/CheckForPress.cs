/*
 * Each time it is enabled, waits two seconds, then on every frame that eInput reports the left pad
 * right or left, broadcasts a Tap click to the GameControl object.
 */
using UnityEngine;

public class CheckForPress : MonoBehaviour {
	
	GameObject target;
	string state = "wait";
	
	// Use this for initialization
	void Awake () {
		target = GameObject.Find("GameControl");
	}
	
	// Update is called once per frame
	void Update () {
		if( state != "ready" ) { return; }
		
		if( eInput.leftPadRight || eInput.leftPadLeft ) {
			
			target.BroadcastMessage("ButtonClicked","Tap", SendMessageOptions.DontRequireReceiver);
			
		}
		
	}
	
	void OnEnable() {
		state = "wait";
		Invoke("Ready",2.0f);
	}
	
	void Ready() {
		state = "ready";
	}
}
