/*
 * Sets UIRoot.manualHeight every frame: targetHeight in landscape, otherwise targetHeight scaled
 * by height over width, for example 720 × 1920/1080 = 1280.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootAdjustment : MonoBehaviour {
	
	UIRoot mRoot;
	public int targetHeight = 720;
	
	void Awake () { mRoot = GetComponent<UIRoot>(); } 

	void Update ()
	{
		if(Screen.width > Screen.height) {
			mRoot.manualHeight = targetHeight;
		}else{
			mRoot.manualHeight = Mathf.RoundToInt( targetHeight * ((float)Screen.height/Screen.width) );
		}
	}
}
