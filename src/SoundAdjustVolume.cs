/*
 * On enable or RefreshDisplay, sets the AudioSource volume to ElvoniaTools.musicVolume and
 * restarts playback.
 */
using UnityEngine;

public class SoundAdjustVolume : MonoBehaviour {
	
	AudioSource myAudio;
	ElvoniaTools elvoniaTools;
	
	// Use this for initialization
	void Start () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
		myAudio = GetComponent<AudioSource>();
	}
	
	void OnEnable () {
		// The first OnEnable runs before Start, so both references are still null then and nothing
		// plays.
		if(!elvoniaTools || !myAudio){ return; }
		
		myAudio.volume = elvoniaTools.musicVolume;
		myAudio.Play();
	}
	
	void RefreshDisplay () {
		OnEnable();
	}
}
