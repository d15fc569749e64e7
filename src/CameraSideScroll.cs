/*
 * Keeps the camera between 0.5 and 1 unit to the right of its target, closing 5 percent of the gap
 * each physics step while leaving y and z alone.
 */
using UnityEngine;

public class CameraSideScroll : MonoBehaviour {
	
	public Transform follow;
	
	public Vector4 limits = new Vector4(0,0,0,0);
	
	private Vector3 targetPos;
	
	private ElvoniaTools elvoniaTools;
	
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		targetPos = transform.position;
	} 
	
	void FixedUpdate () {
		
		Vector3 dif = transform.position - follow.position;
		if (dif.x < 0.5f) {
			targetPos = new Vector3(follow.position.x+0.5f,transform.position.y,transform.position.z);
		}
		if (dif.x > 1) {
			targetPos = new Vector3(follow.position.x+1,transform.position.y,transform.position.z);
		}
		transform.position += (targetPos - transform.position) * 0.05f;
	} 
}
