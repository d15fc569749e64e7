/*
 * Destroys its game object removeAfterSeconds seconds after Start.
 */
using UnityEngine;

public class DestroyTimer : MonoBehaviour {
	
	public int removeAfterSeconds = 5;
	
	void Start() {
		Invoke("Remove",removeAfterSeconds);
	}
	
	void Remove() {
		Destroy(gameObject);
	}
	
}
