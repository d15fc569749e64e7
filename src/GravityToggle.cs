/*
 * Keeps the attached 2D rigidbody kinematic, so physics leaves it still, except while the shared
 * tools' state is playing or gameOver.
 */
using UnityEngine;

public class GravityToggle : MonoBehaviour 
{
	Rigidbody2D myRigidbody;
	ElvoniaTools elvoniaTools;

	void Awake()
	{
		elvoniaTools = (ElvoniaTools) FindObjectOfType(typeof(ElvoniaTools));
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
	}

	void Update()
	{
		
		if(elvoniaTools.state == "playing" || elvoniaTools.state == "gameOver") myRigidbody.isKinematic = false;
		else myRigidbody.isKinematic = true;
	}

}
