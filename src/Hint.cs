/*
 * Hides every child object whenever this object is enabled; ShowHint turns them all back on.
 * GetComponentsInChildren includes this object's own transform, which both loops skip so the root
 * stays active.
 */
using UnityEngine;

public class Hint : MonoBehaviour {


	Transform[] allChildren;

	// Use this for initialization

	void Awake () {
		allChildren = GetComponentsInChildren<Transform>();
	}

	void OnEnable(){
		foreach (Transform child in allChildren) {
			if(child != transform) child.gameObject.SetActive(false);
		}
	}

	void ShowHint(){
		foreach (Transform child in allChildren) {
			if(child != transform) child.gameObject.SetActive(true);
		}
	}
}
