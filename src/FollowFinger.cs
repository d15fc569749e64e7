using UnityEngine;

public class FollowFinger : MonoBehaviour {
	
	Plane collidePlane;
	
	// Use this for initialization
	void Start () {
		// Plane through the origin facing z; the pointer is projected onto z = 0.
		collidePlane = new Plane(new Vector3(0,0,1), new Vector3(0,0,0));
	}
	
	// Update is called once per frame
	void Update () {
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		float rayDistance;
		
		// Raycast fails when the ray is parallel to or points away from the plane, and the
		// position is left as it was.
		if(collidePlane.Raycast(ray, out rayDistance)){
			transform.position = ray.GetPoint(rayDistance);
		}
	}
}
