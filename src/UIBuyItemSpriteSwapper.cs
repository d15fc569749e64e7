/*
 * Names the object after sprite and shows it in displaySprite, scaled so its longer side matches
 * the widget's longer side while keeping its aspect ratio.
 */
using UnityEngine;

public class UIBuyItemSpriteSwapper : UIBuyItem {
	
	public Sprite sprite;
	public UI2DSprite displaySprite;
	
	// Use this for initialization
	void Awake () {
		transform.name = sprite.name;
		
		displaySprite.sprite2D = sprite;
		
		int size = Mathf.Max(displaySprite.width, displaySprite.height);
		
		Rect r = sprite.rect;
		float actualSize = Mathf.Max(r.width, r.height);

		// For example, a 100x80 widget and a 50x25 sprite give a sizeMod of 2, so the widget
		// becomes 100x50.
		float sizeMod = size/actualSize;
		
		displaySprite.width = Mathf.RoundToInt(sizeMod * r.width);
		displaySprite.height = Mathf.RoundToInt(sizeMod * r.height);
		
	}
	
	void Init () {
		print("Child Init: " + transform.name );

	}
	
}
