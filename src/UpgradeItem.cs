/*
 * Shows the model for the current upgrade level of upgradeItem as a child object. On enable, it
 * reads the level from ElvoniaTools and clamps it to the levelPrefabs range. Only when the level
 * changes does it destroy currentGO and create that level's prefab at this object's origin.
 */
using UnityEngine;

public class UpgradeItem : MonoBehaviour {

	public string upgradeItem;
	public GameObject currentGO;
	public Transform[] levelPrefabs;
	
	int level;
	ElvoniaTools elvoniaTools;
	
	/// <summary>
	/// Starts at -1, which a clamped level never equals when there is at least one prefab, so the
	/// first update always builds a model.
	/// </summary>
	int lastLevel = -1;
	
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
	}
	
	void OnEnable () {
		UpdateUpgrade();
	}
	
	void UpdateUpgrade () {
		if(!elvoniaTools){return;}
		
		level = elvoniaTools.GetItemLevel(  upgradeItem );
		
		level = Mathf.Clamp( level, 0, levelPrefabs.Length - 1 );
		
		if(level != lastLevel){
			
			lastLevel = level;
			
			if(currentGO){
				Destroy(currentGO);
			}
			
			Transform t  = Instantiate( levelPrefabs[ level ], Vector3.zero, Quaternion.identity ) as Transform;
			
			t.parent = transform;
			t.localPosition = Vector3.zero;
			
			currentGO = t.gameObject;
		}
	}
}
