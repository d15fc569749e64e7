/*
 * Tracks follow's x at its own starting height while follow is above the threshold, and otherwise
 * moves up to y 10000.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

	public Transform follow;

	public float showIfHigherThan = 0;
	float origY;

	void Awake () {
		origY = transform.position.y;
	}

	void Update () {

		if (follow.position.y > showIfHigherThan){
			transform.position = new Vector2(follow.position.x,origY);
		} else {
			transform.position = new Vector2(follow.position.x,10000);
		}
	
	}
}
