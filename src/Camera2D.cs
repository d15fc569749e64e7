/*
 * Follows a target with eased movement and zooms out as it rises. Update eases the orthographic
 * size toward a height-based target while playing. FixedUpdate moves toward a CameraFocus point if
 * one is set, or else after follow, with per-axis easing that builds outside a dead zone and
 * decays inside it. ElvoniaReset clears the focus and snaps home.
 */
using UnityEngine;

public class Camera2D : MonoBehaviour {
	
	public Transform follow;
	private Camera mainCamera;
	
	private float minY = 1;
	/// <summary>
	/// This is 0.5 in portrait and 1 in landscape, set once a second by AdjustWidth, so the
	/// horizontal dead zone halves on narrow screens.
	/// </summary>
	private float limitXmult = 1;

	private float easingX = 0;
	private float easingY = 0;

	public bool scrollY = false;

	private Vector3 targetPos;
	private Vector3 homePos;

	private float maxSize = 10;
	private float zoomChangeY = 5;
	private float zoomMultiplierY = 3;
	private float targetSize;
	
	private float startSize = 6;
	private float size = 6;
	
	private float faster = 1;
	
	private ElvoniaTools elvoniaTools;
	
	private Vector3 focusPosition;
	
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		targetPos = transform.position;
		homePos = transform.position;
		
		InvokeRepeating("AdjustWidth",1f,1f);
		
		mainCamera = GetComponent<Camera>();
		startSize = mainCamera.orthographicSize;
		size = startSize;
		targetSize = startSize;
	} 
	
	void ElvoniaReset() {
		focusPosition = Vector3.zero;
		CameraGoHome();
	}
	
	void CameraFocus(Vector3 newFocus){
		focusPosition = newFocus;
	}
	
	void CameraGoHome(){
		CameraPositionSnap(homePos);
		CameraSizeSnap(startSize);
	}
	
	void CameraQuickMove(float forHowLong){
		// Horizontal easing is ten times faster until NormalSpeed runs, and a new call restarts
		// the timer.
		faster = 10;
		CancelInvoke("NormalSpeed");
		Invoke("NormalSpeed",forHowLong);
	}
	
	void NormalSpeed(){
		faster = 1;
	}
	
	void CameraPositionSnap(Vector3 newPos){
		easingX = 0;
		easingY = 0;
		transform.position = newPos;
	}
	
	void CameraSizeSnap(float newSize){
		size = newSize;
		mainCamera.orthographicSize = size;
	}

	//for zoom outs when going up
	void CameraSize(float newSize){
		targetSize = newSize;
	}
	
	
	//this sets the camera zoom out when the player rises
	//this is a "snapper" which does a smooth animation
	void Update () {
		if (elvoniaTools.state == "playing") {
			// Example: with startSize 6, follow at y 6 gives 6 + (6-5)*3 = 9. Below y 5 the size
			// stays at 6, and from about y 6.33 up it is capped at 10.
			targetSize = Mathf.Clamp(startSize + (follow.position.y - zoomChangeY) * zoomMultiplierY,startSize,maxSize);
		}
		
		size += (targetSize - size) * Time.deltaTime * 1f;
		
		mainCamera.orthographicSize = size;
	}
	
	void FixedUpdate () {
		
		Vector3 diff = transform.position - follow.position;

		// A zero vector means "no focus", so the world origin cannot serve as a focus point.
		if (focusPosition != Vector3.zero) {
			Vector3 focusPos = transform.position + (focusPosition - transform.position) * 0.025f;
			transform.position = new Vector3(focusPos.x,focusPos.y,transform.position.z);
		} else {
			// The dead zone spans the camera sitting from 1 unit left to 3 units right of the
			// target, scaled by limitXmult. Outside it, easing grows by 0.001 per physics step, up
			// to 0.5.
			if (diff.x < -1f*limitXmult || diff.x > 3f*limitXmult) {
				easingX += 0.001f;
			} else {
				easingX -= 0.001f;
			}
			easingX = Mathf.Clamp (easingX,0,0.5f);
			if (scrollY) {
				if (elvoniaTools.state == "playing" || elvoniaTools.state == "levelWon"){
					if (diff.y < -5.5f || diff.y > 3) {
						easingY += 0.003f;
					} else {
						easingY -= 0.0005f;
					}
					easingY = Mathf.Clamp (easingY,0,1f);
				}
			}
			
			float newX = transform.position.x + (follow.position.x - transform.position.x)*easingX * faster;
			float newY = transform.position.y + (follow.position.y - transform.position.y)*easingY;
			if (newY < minY){
				newY = minY;
				easingY = 0;
			}
		
			transform.position = new Vector3(newX,newY,transform.position.z);
			if (!scrollY) {
				// Without vertical scrolling, the camera drifts 10 percent per step toward a home
				// height raised by zoom, e.g. size 9 from 6 adds 3.
				float homeY = homePos.y + (size-startSize)*1;
				newY = transform.position.y + (homeY - transform.position.y)*0.1f;
				transform.position = new Vector3(newX,newY,transform.position.z);
			}
		}
	} 
	
	void AdjustWidth () {
		if (Screen.width < Screen.height){
			limitXmult = 0.5f;
		} else {
			limitXmult = 1.0f;
		}
	}
	
}
