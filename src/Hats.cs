/*
 * Shows the chosen hat sprite and keeps the choice in player prefs under activehat, so it returns
 * at start; swapping with effect also spawns an optional prefab and plays a sound.
 */
using UnityEngine;

public class Hats : MonoBehaviour 
{

	public string hatName;
	public Sprite[] hats;
	public SpriteRenderer hatSprite;
	public Transform swapPrefabToShow;
	public AudioClip swapSound;
	
	ElvoniaTools elvoniaTools;

	// Use this for initialization
	void Start () 
	{
		elvoniaTools = (ElvoniaTools) FindObjectOfType(typeof(ElvoniaTools));
		// A saved name wins, and the inspector value is used only when nothing is stored yet.
		hatName = PlayerPrefs.GetString("activehat",hatName);
		SwapHat(hatName);
	}
	
	void SwapHatWithEffect(string newHat)
	{
		if(hatName == newHat)return;
		
		SwapHat(newHat);
		if(swapPrefabToShow)Instantiate(swapPrefabToShow,transform.position,Quaternion.identity);
		if(swapSound != null)elvoniaTools.PlaySound(swapSound);
	}
	
	void SwapHat(string newHat)
	{
		hatSprite.sprite = GetSprite(newHat);
		hatName = newHat;
		PlayerPrefs.SetString("activehat",hatName);
	}
	
	void RandomHat()
	{
		hatSprite.sprite = hats[Random.Range(0,hats.Length)];
	}
	
	Sprite GetSprite(string whichName)
	{
		Sprite hatSearch = null;
		
		foreach(Sprite spr in hats)
		{
			if(spr.name == whichName )
			{
				hatSearch = spr;	
				break;
			}
		}
		
		// Stays null when no sprite name matches, which leaves the hat renderer blank.
		return hatSearch;
	}
}
