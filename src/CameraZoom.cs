/*
 * Eases the camera size each frame toward a target that grows as the tracked object rises, or
 * toward the end size on gameOver.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour {
	
	public Transform tracking;
	Camera mainCamera;
	ElvoniaTools elvoniaTools;
	public float endGameSize = 2f;
	float startSize = 6f;
	float maxSize = 10f;
	
	float zoomChangeY = 5f;
	float zoomMultiplierY = 3f;
	float size = 6f;
	
	void Awake() {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		mainCamera = GetComponent<Camera>();
		startSize = mainCamera.orthographicSize;
		size = startSize;
	}
	
	void Update() {
		float newSize;
		if (elvoniaTools.state == "gameOver") {
			newSize = endGameSize;
		} else {
			// With startSize 6, y = 6 gives 6 + 1*3 = 9; y under 5 clamps to 6.
			newSize = Mathf.Clamp(startSize + (tracking.position.y - zoomChangeY) * zoomMultiplierY, startSize, maxSize);
		}
		// Closes 1% of the gap per frame.
		size += (newSize - size) * 0.01f;
		mainCamera.orthographicSize = size;
	}
	
	void ElvoniaReset() {
		if( mainCamera ) {
			size = startSize;
			mainCamera.orthographicSize = startSize;
		}
	}
}
