/*
 * Hides this object at Awake unless the current level lies in [startShowing, stopShowing) and a
 * random roll passes. Without the game-state object it stays active.
 */
using UnityEngine;

public class LevelLock : MonoBehaviour 
{
	public int startShowing;
	public int stopShowing = 1000;

	public float chanceOfAppearing = 100f;

	private ElvoniaTools elvoniaTools;

	void Awake () 
	{
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools) ) as ElvoniaTools;

		if ( elvoniaTools ) 
		{
			
			if ( elvoniaTools.level >= startShowing && elvoniaTools.level < stopShowing ) 
			{
				float randomValue = Random.Range( 0f, 100f );
				
				// For chanceOfAppearing 30, rolls above 30 hide it, about 70 percent of the time.
				if ( randomValue > chanceOfAppearing )
					gameObject.SetActive( false );
			}
			else	// not in level range specified, hide it
			{
				gameObject.SetActive( false );
			}
		}
	}
}
