/*
 * After each enable or RefreshDisplay message, waits 0.25 s and then shows showGO only if an
 * object named showIfItemNamed exists and the camera's x is below 10. It hides showGO again 10 s
 * later. Cancelling before each Invoke keeps only one check pending.
 */
using UnityEngine;

public class ShowIfExists : MonoBehaviour {
	
	public string showIfItemNamed;
	public GameObject showGO;
	
	void OnEnable () {
		CancelInvoke("CheckShowing");
		Invoke("CheckShowing",0.25f);
	}
	
	void CheckShowing () {
		GameObject foundGO = GameObject.Find( showIfItemNamed );
		
		if(foundGO){
			if(Camera.main.transform.position.x < 10){
				showGO.SetActive(true);
				
				CancelInvoke("Hide");
				Invoke("Hide",10f);
			}else{
				showGO.SetActive(false);
			}
		}else{
			showGO.SetActive(false);
		}
	
	}
	
	void Hide () {
		showGO.SetActive(false);
	}
	
	void RefreshDisplay () {
		CancelInvoke("CheckShowing");
		Invoke("CheckShowing",0.25f);
	}
	
}
