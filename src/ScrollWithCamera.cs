/*
 * Moves this object by the main camera's movement each frame, scaled by scrollMultiplier, and
 * wraps it sideways so it stays within wrapDistance of the camera. Update takes the camera's
 * change in position since the last frame and adds any change in the clamped orthographic size as
 * vertical movement. Vertical movement is dropped when the multiplier is 1 or negative, and
 * otherwise halved. The object destroys itself in Awake when no ElvoniaTools exists.
 */
using UnityEngine;

public class ScrollWithCamera : MonoBehaviour {
	
	public bool onlyDuringGame;
	public bool keepMovingAtGameEnd;
	public float startDelayInSeconds;
	public float wrapDistance = 20;
	public float scrollMultiplier = 1;
	
	
	Vector2 xRange;
	ElvoniaTools elvoniaTools;
	bool delayed;
	
	Vector3 scrollVector = new Vector2(0, 0);
	Transform scrollCamera;
	Vector3 lastCameraPos;
	float lastCameraSize = 6;
	float startX;
	
	// Use this for initialization
	void Awake () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
		
		if(!elvoniaTools){
			Destroy( gameObject );
			return;
		}
		scrollCamera = Camera.main.transform;
		// The first frame's movement is measured from this fixed position rather than from where
		// the camera actually starts.
		lastCameraPos = new Vector3(0.4468975f, 1, -10);
	}
	
	void Start(){
		ResetStartX();
	}
	
	void OnEnable () {
		ResetStartX();
		
	}
	void ResetStartX () {
		startX = transform.position.x;
		xRange = new Vector2(transform.position.x - wrapDistance, transform.position.x + wrapDistance);
	}
	
	// Update is called once per frame
	void Update () {
		if(elvoniaTools.state == "title" && onlyDuringGame){ return; }
		if(delayed){ return; }
		
		scrollVector = scrollCamera.position - lastCameraPos;
		
		
		// For example, if the size grows from 6 to 8, the object is pushed up 2 units, which
		// becomes 1 after halving.
		float adjustCameraSize = Mathf.Clamp( Camera.main.orthographicSize, 6, 20);
		if(lastCameraSize != adjustCameraSize){
			scrollVector += new Vector3(0, adjustCameraSize - lastCameraSize, 0);
			
			lastCameraSize = adjustCameraSize;
		}
		
		//only scroll horz if needed
		if(scrollMultiplier == 1 || scrollMultiplier < 0){
			scrollVector = new Vector3(scrollVector.x, 0, 0);
		}
		scrollVector = new Vector3(scrollVector.x, scrollVector.y * 0.5f, 0);
		lastCameraPos = scrollCamera.position;
		
		transform.position += scrollVector * scrollMultiplier;
		
		// For example, with wrapDistance 20, an object 21 units ahead of the camera jumps back 40
		// units and ends up 19 units behind it.
		if(transform.position.x - lastCameraPos.x > wrapDistance)
			transform.position = new Vector3(transform.position.x - wrapDistance * 2, transform.position.y, transform.position.z);
		else if(transform.position.x - lastCameraPos.x < -wrapDistance)
			transform.position = new Vector3(transform.position.x + wrapDistance * 2, transform.position.y, transform.position.z);
		
		

		
	
	}
	

	
	
}
