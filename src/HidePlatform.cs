using UnityEngine;

public class HidePlatform : MonoBehaviour {
	public bool hideApple,hideGoogle,hideAmazon,hideWeb;
	ElvoniaTools elvoniaTools;
	void OnEnable(){
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		if(!elvoniaTools) return;
		// Only hideWeb is acted on; the object is destroyed whenever it is set and ElvoniaTools
		// exists.
		if(hideWeb){
			Destroy(gameObject);
		}
	}
}
