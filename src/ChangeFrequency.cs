/*
 * On start, reads the item's level, clamps it into the levelValues range and broadcasts that entry
 * as ChangeFrequency to this object and its children.
 */
using UnityEngine;

public class ChangeFrequency : MonoBehaviour {

	public string itemID;
	public float[] levelValues;
	
	ElvoniaTools elvoniaTools;
	
	int level = 0;
	
	void Start () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		RefreshDisplay();
	}
		
	void RefreshDisplay() {
		if( !elvoniaTools ) { return; }
		level = Mathf.Clamp(elvoniaTools.GetItemLevel(itemID),0,levelValues.Length-1);
		gameObject.BroadcastMessage("ChangeFrequency",levelValues[level]);
	}
	
}
