/*
 * Swaps startObject for activatedObject on an Activated message while the game is "playing", then
 * adds one point. The swap and score happen once per round, and ElvoniaReset clears that and
 * restores startObject.
 */
using UnityEngine;

//if a player touches the lower end, this will be triggered
public class ActivatedByPlayer : MonoBehaviour {

	private ElvoniaTools elvoniaTools;

	public GameObject startObject;
	public GameObject activatedObject;

	public Color changeColor = Color.white;
	private GameObject gameControl;
	private bool done = false;
	
	public AudioClip scoreSound;
	private Transform lastTrigger;


	void Start () {
		ElvoniaReset();
		gameControl = GameObject.Find ("GameControl");
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
	}

	void Activated() {
		if (elvoniaTools.state != "playing") {
			return;
		}
		if (done){
			return;
		}
		startObject.SetActive(false);
		activatedObject.SetActive(true);
		// Pure white means "no color change", so a change to white itself is never broadcast.
		if (changeColor != Color.white && gameControl){
			gameControl.BroadcastMessage("ChangeColor",changeColor,SendMessageOptions.DontRequireReceiver);
		}
		elvoniaTools.AddScore(1,scoreSound);
		done = true;
	}

	void ElvoniaReset() {
		done = false;
		startObject.SetActive(true);
		activatedObject.SetActive(false);
	}
}
