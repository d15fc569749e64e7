/*
 * On enable or RefreshDisplay, deactivates itself unless its object name equals ElvoniaTools.hint,
 * so only the matching hint stays visible.
 */
using UnityEngine;

public class UIHint : MonoBehaviour {
	
	ElvoniaTools elvoniaTools;
	
	// Use this for initialization
	void Awake () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
		
	}
	
	void OnEnable () {
		if(!elvoniaTools){ return; }
		if(elvoniaTools.hint != transform.name ){
			gameObject.SetActive(false);
		}
	}
	
	void RefreshDisplay () {
		OnEnable();
	}
}
