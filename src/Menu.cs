/*
 * Runs the menu system. Each non-Overlay child is a menu found by name, and one at a time is
 * current. Menus are shown by playing their UITweener groups 0 and 1 forward and hidden by playing
 * group 0 in reverse, then deactivating. An optional "Fade" menu covers the swaps. All waits use
 * real time, so they run regardless of Time.timeScale. The history list of visited names drives
 * ReturnMenu, and the game-state menuLocked flag is set during fade sequences.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu : MonoBehaviour 
{
	/// <summary>
	/// Filled in Awake; MenuTransform searches it by name.
	/// </summary>
	[HideInInspector]
	public List< Transform > menus;

	private ElvoniaTools elvoniaTools;


	/// <summary>
	/// Name of the shown menu, set to "none" when a requested name has no match.
	/// </summary>
	private string currentMenu = string.Empty;
	private string returnMenu = string.Empty;

	private bool ready = true;
	/// <summary>
	/// Menu names in visit order; showing "Title" clears it.
	/// </summary>
	private ArrayList history = new ArrayList();

	void Awake () 
	{
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools) ) as ElvoniaTools;
		
		// "Black" starts visible as a cover. Overlays stay active and are not added to menus.
		foreach ( Transform child in transform )  
		{ 
			if ( child.tag != "Overlay" ) 
			{
				menus.Add( child );
				
				if ( child.name == "Black" ) 
				{
					child.gameObject.SetActive( true );
					currentMenu = "Black";
				}
				else 
				{
					child.gameObject.SetActive( false );
				}
			} 
			else    // Overlay
			{
				child.gameObject.SetActive( true );
			}
		}
	}

	void Start () 
	{
		StartCoroutine( ShowFirstMenu() );
	}

	/// <summary>
	/// After 0.1 s of real time, drops the black cover and shows "Splash".
	/// </summary>
	IEnumerator ShowFirstMenu() 
	{
		Transform fadeMenu = MenuTransform( "Black" );

		if ( fadeMenu ) {
			float done = Time.realtimeSinceStartup + 0.1f;
			while ( Time.realtimeSinceStartup < done ) {
				yield return null;
			}
			
			fadeMenu.gameObject.SetActive( false );
			
			ShowMenu( "Splash" );
		}
	}


	public void FadeInOut() 
	{
		StartCoroutine( FadeInOutCR() );
	}
	
	public void ShowPromo() 
	{
		elvoniaTools.PromoShow();
	}


	IEnumerator FadeInOutCR() 
	{
		Transform fadeMenu = MenuTransform( "Fade" );
		
		if ( fadeMenu ) 
		{
			// Held true for the whole fade and cleared only when it finishes.
			elvoniaTools.menuLocked = true;

			SetActiveRecursivelyLegacy( fadeMenu.gameObject, true );

			ActivateTween( fadeMenu, 0, true );

			float done = Time.realtimeSinceStartup + 0.6f;
			while ( Time.realtimeSinceStartup < done ) {
				yield return null;
			}
			
			ActivateTween( fadeMenu, 0, false );

			done = Time.realtimeSinceStartup + 0.3f;
			while ( Time.realtimeSinceStartup < done ) {
				yield return null;
			}
	
			// Returns tween group 1 on the fade menu to its start.
			ResetTween( fadeMenu, 1 );

			fadeMenu.gameObject.SetActive( false );
			
			elvoniaTools.menuLocked = false;
		}
	}	

	
	public void ShowMenuFade( string thisMenu ) 
	{
		// History is recorded at request time, before the coroutine starts.
		AddToHistory( thisMenu );

		StartCoroutine( ShowMenuFadeCR( thisMenu ) );
	}

	IEnumerator ShowMenuFadeCR( string thisMenu ) 
	{
		Transform tMenu =  MenuTransform( thisMenu );

		elvoniaTools.menuLocked = true;

		
		if ( tMenu == null ) {
			thisMenu = "none";
		}
		else {
			// Waits until the target finishes hiding, so a menu being hidden is not shown again
			// mid-tween. The current menu is never being hidden, so it is not waited for.
			while ( tMenu.gameObject.activeSelf && currentMenu != thisMenu ) {
				yield return null;
			}
		}
		
		
		
		Transform fadeMenu = MenuTransform( "Fade" );
		
		if ( fadeMenu ) 
		{
			SetActiveRecursivelyLegacy( fadeMenu.gameObject, true );
			
			ActivateTween( fadeMenu, 0, true );
			
			
			// Timeline: 1 s fade-in, menu swap under the cover, 1 s, 1 s fade-out, about 3 s in
			// all.
			float done = Time.realtimeSinceStartup + 1f;
			while ( Time.realtimeSinceStartup < done ) {
				yield return null;
			}		
			
			// Skips hiding when the target is already current, so it is not hidden and shown at
			// once.
			if ( currentMenu != thisMenu ) {
				Hide( currentMenu );
			}
			currentMenu = thisMenu;
			
			if ( tMenu ) 
			{
				SetActiveRecursivelyLegacy( tMenu.gameObject, true );
				
				ActivateTween( tMenu, 0, true );
				ActivateTween( tMenu, 1, true );
			}
			
			
			done = Time.realtimeSinceStartup + 1f;
			while ( Time.realtimeSinceStartup < done ) {
				yield return null;
			}					
			
			ActivateTween( fadeMenu, 0, false );
			
			done = Time.realtimeSinceStartup + 1f;
			while ( Time.realtimeSinceStartup < done ) {
				yield return null;
			}		
			
			fadeMenu.gameObject.SetActive( false );
		}
		else 
		{
			// Without a "Fade" menu the swap happens immediately.
			if ( currentMenu != thisMenu ) {
				Hide( currentMenu );
			}
			currentMenu = thisMenu;
			
			if ( tMenu ) 
			{
				SetActiveRecursivelyLegacy( tMenu.gameObject, true );
				
				ActivateTween( tMenu, 0, true );
				ActivateTween( tMenu, 1, true );
			}
		}
		
		elvoniaTools.menuLocked = false;
	}



	
	void AddToHistory( string thisMenu ) 
	{
		// Starting again from Title means going back from there stays at Title.
		if ( thisMenu == "Title" )
			history = new ArrayList();
		
		if ( history.Count >= 1 && string.Equals( history[ history.Count - 1] as string, thisMenu ) )	// don't add duplicates, like quit>quit
			return;


		history.Add( thisMenu );
	}
	

	public void ShowMenu ( string thisMenu ) 
	{
		AddToHistory( thisMenu );

		// Cancels a pending ShowMenuCR, so with rapid calls the last request wins.
		StopCoroutine( "ShowMenuCR" );
		StartCoroutine( "ShowMenuCR", thisMenu );
	}

	void PauseMenu() 
	{
		ShowMenu( "Pause" );
	}
	
	void QuitMenu() 
	{
		// Avoids opening Quit again while it is already involved.
		if ( currentMenu != "Quit" && returnMenu != "Quit" )
			ShowMenu( "Quit" );
	}
	
	
	void ReturnMenu () 
	{
		// return to last menu or backup to title

		string backMenu = "Title";
		
		
		// History [Title, Options, Audio] drops Audio and returns to Options. ShowMenu then sees
		// Options already last and does not add it again. With one or no entries it goes to
		// "Title".
		if ( history.Count > 1 ) 
		{
			history.RemoveAt( history.Count - 1);		// current menu
		
			backMenu = string.Empty + history[ history.Count - 1];
		}
		
		print( "Last menu: " + backMenu );
		
		
		ShowMenu( backMenu );
	}

	
	IEnumerator ShowMenuCR( string thisMenu ) 
	{
		Transform tMenu =  MenuTransform( thisMenu );

		if ( tMenu == null ) {
			thisMenu = "none";
		}
		else {
			// Waits while the target is still active, such as during its hide tween, before
			// showing it again.
			while ( tMenu.gameObject.activeSelf ) {
				yield return null;
			}
		}
		
		
		// HideCR runs as its own coroutine, so the old menu animates out while the new one comes
		// in.
		if ( currentMenu != thisMenu ) {
			Hide( currentMenu );
		}
		
		
		if ( tMenu ) 
		{
			SetActiveRecursivelyLegacy( tMenu.gameObject, true );
			
			ActivateTween( tMenu, 0, true );
			ActivateTween( tMenu, 1, true );
		}
		
		
		currentMenu = thisMenu;
	}


	public void Hide( string thisMenu ) 
	{
		StartCoroutine( HideCR( thisMenu ) );
	}

	/// <summary>
	/// Reverses tween group 0, then deactivates the menu after 1.2 s of real time.
	/// </summary>
	IEnumerator HideCR( string thisMenu ) 
	{
		Transform tMenu =  MenuTransform( thisMenu );

		if ( tMenu ) 
		{
			ActivateTween( tMenu, 0, false );

			float done = Time.realtimeSinceStartup + 1.2f;
			while ( Time.realtimeSinceStartup < done ) {
				yield return null;
			}

			tMenu.gameObject.SetActive( false );
		}
	}
	
	
	/// <summary>
	/// Returns the first menu with an exactly matching name, or null, which callers turn into
	/// "none".
	/// </summary>
	public Transform MenuTransform( string thisMenu ) 
	{
		Transform menuFound = null;
		
		foreach ( Transform t in menus ) 
		{
			if ( t.name == thisMenu ) 
			{
				menuFound = t;
				break;
			}
		}
		
		return menuFound;
	}
	
	
	void ResetTween( Transform t, int tweenID ) 
	{ 
		UITweener[] allTweens = t.GetComponentsInChildren< UITweener >();
		
		foreach ( UITweener ut in allTweens ) 
		{
			if ( ut.tweenGroup == tweenID )
				ut.Reset();
		}
	} 
	
	
	
	/// <summary>
	/// Affects every UITweener under t whose tweenGroup matches, including inactive ones.
	/// </summary>
	void ActivateTween( Transform t, int tweenID, bool forward ) 
	{ 
		UITweener[] allTweens = t.GetComponentsInChildren< UITweener >();
		
		foreach ( UITweener ut in allTweens ) 
		{
			if ( ut.tweenGroup == tweenID )
				ut.Play( forward );
		}
	} 	

	
	
	/// <summary>
	/// Also turns on descendants that were deactivated one by one, which a plain SetActive on the
	/// parent would leave off.
	/// </summary>
	public static void SetActiveRecursivelyLegacy ( GameObject go, bool active ) 
	{
		go.SetActive( active );
			
		foreach( Transform child in go.transform )
		{
			SetActiveRecursivelyLegacy( child.gameObject, active );
		}
	}	
	

}
