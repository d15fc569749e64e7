/*
 * Applies per-scene settings on load. Without the shared game-state object it loads the scene
 * named gameName + "Splash" (for gameName "Foo", "FooSplash"). Otherwise it sets the camera colour
 * and clock and starts audio half a second later.
 */
using UnityEngine;

public class LevelData : MonoBehaviour 
{
	public string gameName;

	public int clock = 60;

	public Color backgroundColor;

	public AudioClip music;
	public AudioClip background;
	
	private ElvoniaTools elvoniaTools;
	
	void Awake () 
	{
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools) ) as ElvoniaTools;
		
		if ( elvoniaTools == null ) {
			Application.LoadLevel( gameName + "Splash" );
			return;
		}
		
		Camera.main.backgroundColor = backgroundColor;
		
		elvoniaTools.clockStart = clock;
		
		Invoke( "StartMusic", 0.5f );
	}

	
	void StartMusic() 
	{
		if ( music )
			elvoniaTools.PlayMusic( music );

		if ( background )
			elvoniaTools.PlayBGSound( background );
	}
}
