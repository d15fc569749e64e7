/*
 * On devices whose model name contains the checked text, shrinks this camera's viewport to the
 * central 90 percent, leaving a 5 percent margin on each side.
 */
using UnityEngine;

public class UIScreenSafe : MonoBehaviour {
	
	void Awake () {
		bool needsScreenSafe = false;
		
		if(SystemInfo.deviceModel.ToLower().IndexOf("amazon aftb") != -1){
			needsScreenSafe = true;
		}
		
		if(needsScreenSafe){
			Camera c = gameObject.GetComponent<Camera>();
			
			if(c != null){
				c.rect = new Rect(0.05f, 0.05f, 0.9f, 0.9f);
			}
		}
	}
}
