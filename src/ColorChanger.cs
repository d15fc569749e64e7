/*
 * Fades the sprite to a requested color and, with fadeBack set, back to its original color.
 */
using UnityEngine;

public class ColorChanger : MonoBehaviour {
	
	public float changeSpeed = 1.0f;
	public bool fadeBack = false;
	
	SpriteRenderer mySprite;
	Color startColor = Color.white;
	Color endColor = Color.white;
	Color origColor = Color.white;
	float counter = 0.0f;
	
	void Start () {
		mySprite = gameObject.GetComponent<SpriteRenderer>();
		origColor = mySprite.color;
	}
	
	void ChangeColor(Color newColor) {
		CancelInvoke("UpdateColor");
		// Starting from the current color lets a new call interrupt a fade midway without a jump.
		startColor = mySprite.color;
		endColor = newColor;
		counter = 0.0f;
		// Each step adds 0.01, so a fade takes 100 calls, about changeSpeed seconds.
		InvokeRepeating("UpdateColor",0.01f*changeSpeed,0.01f*changeSpeed);
		CancelInvoke("ChangeBack");
		// ChangeBack cancels the ChangeBack that its own ChangeColor schedules, so it fades back once.
		if(fadeBack) Invoke("ChangeBack",changeSpeed*2.0f);
	}
	
	void UpdateColor () {
		counter += 0.01f;
		mySprite.color = Color.Lerp(startColor,endColor,counter);
		if( counter >= 1.0f ) {
			CancelInvoke("UpdateColor");
		}
	}
	
	void ChangeBack() {
		ChangeColor(origColor);
		CancelInvoke("ChangeBack");
	}
}
