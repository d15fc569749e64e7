/*
 * Sets the sprite's width to ElvoniaTools.xp as a percentage of the width it had in Awake, so xp
 * 50 on a 200-wide sprite gives 100. Updates in Awake, on enable and on UpdateLabel.
 */
using UnityEngine;

public class UIXP : MonoBehaviour {
	
	UISprite hudSprite;
	float maxWidth;
	
	ElvoniaTools elvoniaTools;
	
	// Use this for initialization
	void Awake () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
		 
		hudSprite = GetComponent<UISprite>();
		
		if(hudSprite){
			maxWidth = hudSprite.width;
		}
		
		UpdateLabel();
	}
	
	void UpdateLabel () {
		hudSprite.width = Mathf.RoundToInt( (elvoniaTools.xp/100.0f) * maxWidth);
	}
	
	void OnEnable () {
		UpdateLabel();
	}
}
