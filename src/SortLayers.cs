/*
 * At Start, puts the first Renderer found on this object or its children onto the set sorting
 * layer and order, and logs a message when there is none.
 */
using UnityEngine;

public class SortLayers : MonoBehaviour {

	public string sortingLayer = "Foreground";
	public int orderInLayer = -1;
	
	// Use this for initialization
	void Start () {
		Renderer myRenderer  = GetComponentInChildren<Renderer>();
		if(myRenderer != null){
			myRenderer.sortingLayerName = sortingLayer;
			myRenderer.sortingOrder = orderInLayer;
		}else{
			print("No renderer");
		}
		
	}
}
