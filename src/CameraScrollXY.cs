/*
 * Follows a target with per-axis easing that builds while the target is outside a dead zone and
 * decays inside it. When the shared state is "gameOver" it instead glides 2.5 percent per physics
 * step toward a point one unit above the target. AdjustWidth halves the horizontal dead zone in
 * portrait, checking once a second.
 */
using UnityEngine;

public class CameraScrollXY : MonoBehaviour {
	
	public Transform follow;

	private float limitXmult = 1;
	private float minY = 1;
	
	public Vector4 limits = new Vector4(0,0,0,0);

	private float easingX = 0;
	private float easingY = 0;

	public bool scrollY = false;

	private Vector3 targetPos;
	private float homePosY;
	
	private ElvoniaTools elvoniaTools;
	
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		targetPos = transform.position;
		homePosY = transform.position.y;
		
		InvokeRepeating("AdjustWidth",1f,1f);
	} 
	
	void ResetGame () {
	}
	
	
	void FixedUpdate () {
		
		Vector3 diff = transform.position - follow.position;
		Vector3 target = follow.position;

		if (elvoniaTools.state == "gameOver") {
			Vector3 targetOffset = new Vector3(0,1,0);
			Vector3 gameOverPos = transform.position + (targetOffset + target - transform.position) * 0.025f;
			transform.position = new Vector3(gameOverPos.x,gameOverPos.y,transform.position.z);
		} else {
			if (diff.x < -1f*limitXmult || diff.x > 3f*limitXmult) {
				easingX += 0.001f;
			} else {
				easingX -= 0.001f;
			}
			easingX = Mathf.Clamp (easingX,0,0.5f);
			if (scrollY) {
				if (elvoniaTools.state == "playing" || elvoniaTools.state == "levelWon"){
					// Vertical easing adapts only while playing or after a level win, and keeps
					// its last value in other states.
					if (diff.y < -5.5f || diff.y > 3) {
						easingY += 0.003f;
					} else {
						easingY -= 0.0005f;
					}
					easingY = Mathf.Clamp (easingY,0,1f);
				}
			}
			
			float newX = transform.position.x + (target.x - transform.position.x)*easingX;
			float newY = transform.position.y + (target.y - transform.position.y)*easingY;
			// The camera never goes below y 1, and vertical easing restarts from zero after
			// hitting that floor.
			if (newY < minY){
				newY = minY;
				easingY = 0;
			}
		
			transform.position = new Vector3(newX,newY,transform.position.z);
			if (!scrollY) {
				// The home height rises one unit for each unit the main camera's live orthographic
				// size exceeds 6.
				float homeY = homePosY + (Camera.main.orthographicSize-6)*1;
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
