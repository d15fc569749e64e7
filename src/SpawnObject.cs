/*
 * In Awake, clones objectToSpawn at this position under the same parent as this object. In the
 * editor, draws a red sphere marking the spawn point.
 */
using UnityEngine;

public class SpawnObject : MonoBehaviour {
	
	public Transform objectToSpawn;
	
	// Use this for initialization
	void Awake () {
		Transform go = Instantiate( objectToSpawn, transform.position, Quaternion.identity ) as Transform;
		go.parent = transform.parent;
	}
	
	void OnDrawGizmos () {
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, 0.5f);
	}
}
