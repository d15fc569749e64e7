using UnityEngine;


///<summary>
///Game chooser to help keep track of the scene build
///</summary>

public class GameChooser : MonoBehaviour 
{

	public string gameName;
	public string platform;
	public bool device2;
	
	
	public string version = "1.0";

	void Awake()
	{
		//prevent the game chooser from being destroyed
		DontDestroyOnLoad(this);
	}
	
	void Start () 
	{
		// The scene name is gameName alone; DontDestroyOnLoad in Awake keeps this object through
		// the load.
		Application.LoadLevel(gameName);
	}
}
