/*
 * Chooses the text for a UILabel each time a new game count is seen: normally a random saying, but
 * the current level's instruction when the level changed or on every third game. The text is also
 * stored on elvoniaTools.instruction. Sayings come from a bundled text resource named after the
 * game, then a saved copy, then at most one download per day from sayingsURL; any list longer than
 * five lines replaces the current one and is saved to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class Instructions : MonoBehaviour {

	public bool testing;
	public string sayingsURL = string.Empty;
	public string[] instructions;

	string[] sayings;
	UILabel myLabel;
	ElvoniaTools elvoniaTools;
	/// <summary>
	/// Starts at -1 so the first OnEnable runs for any non-negative gamesPlayed.
	/// </summary>
	int counter = -1; 
	int lastLevel;

	// Use this for initialization
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		myLabel = GetComponent<UILabel>();
		// Bundled sayings load first; saved downloaded ones then replace them if long enough.
		// The saved text is read before the bundle's load saves over it.
		string savedSayings = PlayerPrefs.GetString("newSayings",string.Empty);
		var myAsset = Resources.Load<TextAsset>(elvoniaTools.gameName + "Sayings") as TextAsset;
		if(myAsset){
			MakeNewList(myAsset.text);
		}
		MakeNewList(savedSayings);
	}
	
	void OnEnable () {
		if(!elvoniaTools) return;
		if(elvoniaTools.gamesPlayed == counter) return;
		counter = elvoniaTools.gamesPlayed;

		string display = string.Empty;
		if(sayings != null && sayings.Length > 0){  
			display = sayings[Random.Range(0,sayings.Length)];
		} 
		// instructions is indexed by level - 1, so level 1 shows instructions[0]; a level past the
		// array keeps the saying.
		if(lastLevel != elvoniaTools.level || counter % 3 == 0){
			lastLevel = elvoniaTools.level;
			if(instructions.Length > elvoniaTools.level -1){
				display = instructions[elvoniaTools.level -1];
			}
		}
		if(myLabel) myLabel.text = display;
		elvoniaTools.instruction = display;

		CheckSayings();
	}

	void CheckSayings(){
		// The formatted date is the once-per-day key; testing forces a download on every new game.
		string today = System.DateTime.Now.ToString("MM/dd/yyyy");
		if(PlayerPrefs.GetString("lastDayChecked") != today || testing){
			PlayerPrefs.SetString("lastDayChecked",today);
			WWW www = new WWW(sayingsURL);
			StartCoroutine(WaitForRequest(www));
		}
	}

	IEnumerator WaitForRequest(WWW www)
	{
		yield return www;
		
		// check for errors
		if (www.error == null){
			Debug.Log("WWW Ok!: " + www.data);
			MakeNewList(www.data);
		} else {
			Debug.Log("WWW Error: "+ www.error);
		} 
	}

	void MakeNewList(string newString){
		// Splits on newline; six or more lines are needed, otherwise both the list and the saved
		// copy stay as they were.
		var checkList = newString.Split("\n"[0]);
		if(checkList.Length > 5){
			sayings = checkList;
			PlayerPrefs.SetString("newSayings",newString);
		}
	}
}
