/*
 * Each NextAnimation call fires the child Animator's "next" trigger and plays the clip in sounds
 * at the current index. ElvoniaReset rewinds that index to zero.
 */
using UnityEngine;

public class AnimChanger : MonoBehaviour {

	private ElvoniaTools elvoniaTools;
	public AudioClip[] sounds;
	private Animator animator;
	private int animID = 0;
	private string state = "ready";

	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		animator = GetComponentInChildren<Animator>();
	}
	
	void NextAnimation () {
		if (animator){
			animator.SetTrigger ("next");
		}
		// Calls past the end of sounds still advance the animation but play no clip.
		if (animID < sounds.Length){
			elvoniaTools.PlaySound(sounds[animID]);
		}
		animID++;
	}


	void ElvoniaReset() {
		if (!animator){
			return;
		}
		if (state != "ready"){
			animator.SetTrigger("reset");
		}
		animID = 0;
	}
	
}
