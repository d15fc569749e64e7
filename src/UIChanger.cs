/*
 * Saves the UILabel's text in Awake and restores it every time the object is enabled. In between,
 * UpdateLabel messages can replace the text.
 */
using UnityEngine;

public class UIChanger : MonoBehaviour {
	
	public AudioClip sound;
	public Transform particle;
	
	UILabel myLabel;
	string origLabel = string.Empty;
	
	// Use this for initialization
	void Awake () {
		myLabel = GetComponent<UILabel>();
		
		//store label
		if(myLabel){
			origLabel = myLabel.text;
		}
	}
	
	void UpdateLabel ( string newText ) {
		if(myLabel){
			myLabel.text = newText;
		}
	}
	
	void OnEnable () {
		if(myLabel){
			myLabel.text = origLabel;
		}
	}
	
	public void ShowExtras () {
		
	}
}
