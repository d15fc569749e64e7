/*
 * Score text that floats up one unit per second. ChangeScore sets the text and starts a fade: it
 * waits 0.5 s of real time, lowers the alpha over 100 steps of about 0.01 s each, and then
 * destroys the object.
 */
using UnityEngine;
using System.Collections;

public class UIOnScreenScore : MonoBehaviour {
	
	public TextMesh myTextMesh;
	Color origColor;
	
	void ChangeScore ( string newText ) {
		myTextMesh.text = newText;
		
		origColor = myTextMesh.color;
		
		StartCoroutine("FadeAwayCR");
	}
	
	// Update is called once per frame
	void Update () {
		
		transform.position += new Vector3(0, Time.deltaTime * 1f, 0);
	
	}
	
	IEnumerator FadeAwayCR () {
		float done = Time.realtimeSinceStartup + 0.5f;
		while(Time.realtimeSinceStartup < done){
			yield return null;
		}
		
		for(int i = 0; i < 100; i++){
			done = Time.realtimeSinceStartup + 0.01f;
			while(Time.realtimeSinceStartup < done){
				yield return null;
			}
			
			// Alpha is taken off the colour saved when the fade began, so the last step (i = 99)
			// leaves it 0.99 below the original.
			myTextMesh.color = origColor - new Color(0,0,0,i/100f);
		}
		
		
		Destroy(gameObject);
	}
}
