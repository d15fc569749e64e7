/*
 * Shows remaining lives as HUD sprites, updating them 0.1 s after each enable.
 */
using UnityEngine;

public class UILives : MonoBehaviour {
	
	public UISprite[] hudSprites;
	public Color colorActive;
	public Color colorInactive;
	
	ElvoniaTools elvoniaTools;
	
	// Use this for initialization
	void Awake () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
	}
	
	void UpdateLabel () {
		
		
		for(int i = 0; i < hudSprites.Length; i++){
			// Only the first startLives - 1 sprites are shown, and the first lives - 1 of those
			// use colorActive. For example, with startLives 4 and lives 2, sprites 0 to 2 are
			// shown, sprite 0 is active and sprites 1 and 2 are inactive.
			if(i >= elvoniaTools.startLives - 1){
				hudSprites[i].gameObject.SetActive(false);
			}else{
				hudSprites[i].gameObject.SetActive(true);

				if(i >= elvoniaTools.lives - 1){
					hudSprites[i].color = colorInactive;
				}else{
					hudSprites[i].color = colorActive;
				}
			}
		}
		
	}
	
	void OnEnable () {
		if(elvoniaTools){
			Invoke("UpdateLabel",0.1f);
		}
	}
}
