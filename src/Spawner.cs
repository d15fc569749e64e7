/*
 * Keeps a pool with one inactive, off-screen instance of each spawnObjects prefab. While
 * ElvoniaTools.state is "playing", it tries to spawn each time this spawner has moved
 * showNextCounter units along x since the last try. Each try rolls against chanceOfAppearing,
 * takes an inactive pool item, places it here and broadcasts reset, offset and scroll-speed
 * messages to it. ElvoniaReset deactivates the whole pool and schedules a new try.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
	
	public Transform coinObject;
	public Transform[] spawnObjects;
	
	public float distanceBetweenObjects = 4;
	public float chanceOfAppearing = 100;
	public float randomDistanceOffset;
	public int randomHeightOffset;
	
	int poolSize;
	GameObject[] poolItems;
	
	float scrollSpeed;
	float showNextCounter = 1000;
	
	int hintCounter;
	int counter;
	ElvoniaTools elvoniaTools;
	float lastSpawnX;
	
	// Use this for initialization
	void Start () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
		if(elvoniaTools == null){
			// Destroy takes effect at the end of the frame, so the rest of Start still runs.
			GameObject.Destroy( gameObject );
		}
		
		poolSize = spawnObjects.Length;
		poolItems = new GameObject[poolSize];
		
		for(int i = 0; i < poolItems.Length; i++){
			Transform t  = Instantiate( spawnObjects[i], new Vector3(-100000,0,0), Quaternion.identity ) as Transform;
			t.parent = transform.parent;
			
			poolItems[i] = t.gameObject;
			poolItems[i].SetActive(false);
		}

		

		ShowNextObject();
		
	}
	
	void ChangeFrequency( float newValue ) {
		// Rounds up to a whole percentage, so 42.3 becomes 43.
		chanceOfAppearing = Mathf.CeilToInt(newValue);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(elvoniaTools.state != "playing"){ return; }
		
		// For example, with distanceBetweenObjects 4 and randomDistanceOffset 2, the next try
		// comes after the spawner has moved between 4 and 6 units right.
		if( showNextCounter <= transform.position.x - lastSpawnX ) {
			ShowNextObject();
		}
	}
	
	void ShowNextObject () {
		lastSpawnX = transform.position.x;
		
		float chance = Random.Range( 0f, 100f );
		
		// A failed roll still sets a new gap, so the next try waits another stretch instead of
		// coming on the next frame.
		if(chance > chanceOfAppearing ){
			showNextCounter = distanceBetweenObjects + Random.Range( 0, randomDistanceOffset );
			return;
		}
		
		// The search starts at a random index and wraps around, so with poolSize 3 and a start of
		// 2 it checks 2, 0, 1. If every item is active, the gap is left as it was.
		int randomStart = Random.Range(0,poolSize);
		
		GameObject go = null;
		for(int i = 0; i < poolItems.Length; i++){
			if(!poolItems[randomStart].activeSelf){
				go = poolItems[randomStart];
				break;
			}
			randomStart ++;
			if(randomStart >= poolSize){ randomStart = 0; }
		}
		
		if(go){
			// This integer overload excludes the maximum, so randomHeightOffset 3 gives heights of
			// 0, 1 or 2.
			go.transform.position = transform.position + new Vector3(0, Random.Range(0, randomHeightOffset),0);
			go.SetActive(true);
			go.BroadcastMessage("ElvoniaReset", SendMessageOptions.DontRequireReceiver);
			go.BroadcastMessage("ElvoniaOffset", SendMessageOptions.DontRequireReceiver);
			go.BroadcastMessage("SetScrollSpeed", scrollSpeed, SendMessageOptions.DontRequireReceiver);
		
			showNextCounter = distanceBetweenObjects + Random.Range( 0, randomDistanceOffset );

			hintCounter ++;
			// Only the first three successful spawns get a hint; the counter is not cleared by
			// ElvoniaReset.
			if(hintCounter <= 3){
				go.BroadcastMessage("ShowHint", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		
	}
	
	void SetScrollSpeed ( float howMuch ) {
		scrollSpeed = howMuch;
	}
	
	void ElvoniaReset () {
		if(poolItems == null){return;}
		for(int i = 0; i < poolItems.Length; i++){
			poolItems[i].SetActive(false);
		}
		counter = 0;
		Invoke("ShowNextObject",0.1f);
	}
}
