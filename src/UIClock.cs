/*
 * On enable, hides itself when ElvoniaTools.clockStart is 0 and otherwise shows ElvoniaTools.clock
 * in its label. An UpdateLabel message can also set the text directly.
 */
using UnityEngine;

public class UIClock : MonoBehaviour {
	
	ElvoniaTools elvoniaTools;
	UILabel myLabel;
	
	// Use this for initialization
	void Awake () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
		 
		myLabel = GetComponent<UILabel>();
	}
	
	void UpdateLabel ( string newText ) {
		if(myLabel){
			myLabel.text = newText;
		}
	}
	
	void OnEnable () {
		if(!elvoniaTools){ return; }
		
		if(elvoniaTools.clockStart == 0){
			gameObject.SetActive(false);
		}else{
			if(myLabel){
				myLabel.text = ""+elvoniaTools.clock;
			}			
		}

	}
}
