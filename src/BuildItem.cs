/*
 * Grows an item in wall-clock time that carries across sessions. Once a second AdjustGrowth reads
 * the saved "growth_<name>" record of time and percent, adds the elapsed time as a share of
 * secondsToGrow, saves a fresh record and scales progressBar. At 100 percent Reward stops polling,
 * spawns rewardObject as a child and broadcasts RefreshDisplay. ResetReward zeroes the record and
 * restarts polling.
 */
using UnityEngine;
using System;

public class BuildItem : MonoBehaviour {

	public float secondsToGrow = 30;
	public GameObject hideWhenDone; //in both ready and done states

	public Transform progressBar;
	
	public Transform rewardObject;
	public AudioClip rewardSound;
	public Vector3 rewardOffset = Vector3.zero;
	private string state = "ready";

	private string itemID;
	private DateTime lastTime;
	private float percent = 0;
	private Vector3 progressBarScale;
	
	private ElvoniaTools elvoniaTools;

	
	// Use this for initialization
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		itemID = transform.name;
		progressBarScale = progressBar.localScale;
		progressBar.localScale = new Vector3(0,progressBarScale.y,progressBarScale.z);
		InvokeRepeating("AdjustGrowth",0.1f,1.0f);
		if (hideWhenDone){
			hideWhenDone.SetActive(false);
		}
	}
	
	
	void ChangeFrequency (float newValue) {
		// Rounds up, e.g. 12.2 becomes 13 seconds.
		secondsToGrow = Mathf.CeilToInt(newValue);
	}

	void AdjustGrowth () {
		// A zero growth time freezes growth and keeps the division below from running.
		if (secondsToGrow == 0){
			return;
		}
		//cancel any previous saved stuff
		Reset();

		string myPref = PlayerPrefs.GetString("growth_" + itemID,string.Empty);
		if (myPref != string.Empty){
			// The record is "time|percent", and any other field count keeps the defaults. Both the
			// write and the parse of the time use the current culture's format.
			string[] pref = myPref.Split("|"[0]);
			if (pref.Length == 2){
				lastTime = Convert.ToDateTime(pref[0]);
				percent = float.Parse(pref[1]);
			}
		}
		System.TimeSpan dif = DateTime.Now.Subtract (lastTime);
		// Example: 6 seconds elapsed with secondsToGrow 30 adds 6*100/30 = 20 percent.
		float timeAdded = (Convert.ToSingle(dif.TotalSeconds) * 100f)/secondsToGrow;
		percent += timeAdded;
		percent = Mathf.Clamp(percent,0,100);
		
		// Exact equality works because Clamp returns exactly 100 for any overshoot.
		if (percent == 100){
			Reward();
		}
		
		// Saving stamps the current time, so the next pass counts only the time since this one.
		SavePref();
		if (percent != 100){
			progressBar.localScale = new Vector3(progressBarScale.x * percent/100,progressBarScale.y,progressBarScale.z);
		}
	}
	
	void Reset () {
		lastTime = DateTime.Now;
		percent = 0;
	}
	
	void ResetReward () {
		state = "ready";
		Reset();
		SavePref();
		InvokeRepeating("AdjustGrowth",1.0f,1.0f);
		if (hideWhenDone){
			hideWhenDone.SetActive(true);
		}
		GameObject gameControl = GameObject.Find("GameControl");
		if (gameControl){
			gameControl.BroadcastMessage("RefreshDisplay",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void SavePref () {
		PlayerPrefs.SetString("growth_" + itemID,DateTime.Now.ToString() + "|" + percent);
		if (percent == 0 || percent == 100){
			if (hideWhenDone){
				hideWhenDone.SetActive(false);
			}
		} else {
			if (hideWhenDone){
				hideWhenDone.SetActive(true);
			}
		}
	}
	
	void Reward () {
		CancelInvoke("AdjustGrowth");
		Transform newGo = Instantiate(rewardObject,transform.position + rewardOffset,Quaternion.identity) as Transform;
		if (newGo){
			newGo.parent = transform;
			newGo.name = transform.name + "Reward";
		}
		if (rewardSound){
			elvoniaTools.PlaySound(rewardSound);
		}
		state = "done";
		progressBar.localScale = new Vector3(0,progressBarScale.y,progressBarScale.z);
		if (hideWhenDone){
			hideWhenDone.SetActive(false);
		}
		GameObject gameControl = GameObject.Find("GameControl");
		if (gameControl){
			gameControl.BroadcastMessage("RefreshDisplay",SendMessageOptions.DontRequireReceiver);
		}
	}
}
