/*
 * Shows one award prefab as a child, picked by the current level, replacing any earlier one. The
 * object destroys itself when no game-state object exists.
 */
using UnityEngine;

public class LevelUpAward : MonoBehaviour 
{
	public AudioClip unlockItemExplode;

	public Transform[] awardPrefabs;
	
	private ElvoniaTools elvoniaTools;


	private Transform lastAwardPrefab;



	void Awake() 
	{
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools) ) as ElvoniaTools;
		
		if ( ! elvoniaTools ) 
		{
			Destroy( gameObject );
		}
	}


	void ShowItem() 
	{
		if ( lastAwardPrefab )
			Destroy( lastAwardPrefab.gameObject );

		// Levels below 2 show nothing, although the previous award is still removed.
		if ( elvoniaTools.level - 2 >= 0 ) 
		{
			if ( unlockItemExplode )
				elvoniaTools.PlaySound( unlockItemExplode );
	
			// Level 2 picks index 0. Levels past the array end reuse the last prefab.
			int awardID = elvoniaTools.level - 2;

			if ( awardID >= awardPrefabs.Length )
				awardID = awardPrefabs.Length - 1;
				
			lastAwardPrefab = Instantiate( awardPrefabs[ awardID ], transform.position, Quaternion.identity ) as Transform;

			if ( lastAwardPrefab ) 
			{
				lastAwardPrefab.parent = transform;
				lastAwardPrefab.localPosition = Vector3.zero;
				lastAwardPrefab.localScale = new Vector3( 1, 1, 1 );
			}
		}
	}	


	/// <summary>
	/// Clears the previous award each time the object is enabled.
	/// </summary>
	void OnEnable() 
	{
		if ( lastAwardPrefab )
			Destroy( lastAwardPrefab.gameObject );
	}
}
