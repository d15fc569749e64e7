/*
 * Fills a label, sprite or text mesh on this object with a value picked by the `data` key, mostly
 * from the shared game-state object found in Awake. OnEnable builds one string and writes it to
 * every one of those components that is present, and Update repeats this every frame when
 * autoUpdate is set. A few keys change colour or active state instead and return before that
 * write. RefreshDisplay runs the same refresh on request.
 */
using UnityEngine;

public class LabelData : MonoBehaviour 
{
	public bool autoUpdate;

	public string data;
	/// <summary>
	/// Used only by the "LastAward" case, which appends it after the award text.
	/// </summary>
	public string suffix = string.Empty;

	public AudioClip sound;

	public Transform particle;
	/// <summary>
	/// "Best" reads best score index id - 1, so id 1 shows index 0.
	/// </summary>
	public int id;

	private ElvoniaTools elvoniaTools;
	private UILabel myLabel;
	private UISprite mySprite;
	private TextMesh myTextMesh;

	/// <summary>
	/// Captured only when a UISprite is present; "MusicOn" brightens or dims from this base.
	/// </summary>
	private Color origColor;
	
	void Awake() 
	{
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools) ) as ElvoniaTools;

		myLabel = GetComponent< UILabel >();
		mySprite = GetComponent< UISprite >();

		myTextMesh = GetComponent< TextMesh >();

		if ( mySprite )
			origColor = mySprite.color;
	}

	void Update() 
	{
		if ( ! autoUpdate )
			return;

		OnEnable();
	}

	
	void OnEnable() 
	{
		// Without the shared game-state object nothing is refreshed, and the components keep
		// whatever they already show.
		if ( ! elvoniaTools )
			return;
		
		string newText = string.Empty;

		
		switch ( data ) 
		{
			case "Best":
				newText = string.Empty + elvoniaTools.GetBestScore( id - 1 );
				break;

			case "Copyright":
				newText = "v" + elvoniaTools.version + " (c) 2014 Elvonia.com";
				break;

			case "ScoreLastBest":
				// The score is rounded up for display, so 12.2 shows as 13.
				newText = "Last: " + Mathf.CeilToInt( elvoniaTools.score ) + "\nBest: " + elvoniaTools.GetBestScore();
				break;

			case "PromoDesc":
				PromoControl promoControl = FindObjectOfType( typeof( PromoControl) ) as PromoControl;

				if ( promoControl )
					newText = string.Empty + promoControl.offer;
				break;

			case "PromoYes":
				PromoControl promoControl2 = FindObjectOfType( typeof( PromoControl) ) as PromoControl;
				
				if ( promoControl2 )
					newText = string.Empty + promoControl2.yesString;
				
				break;


			case "Social":
				newText = elvoniaTools.social + elvoniaTools.socialButton;

				// The two strings are joined first, so only the combined value "none" or an empty
				// result falls back to "score".
				if ( newText == "none" || newText == string.Empty )
					newText = "score";

				break;
				
			case "Level":
				if ( elvoniaTools.level >= elvoniaTools.maxLevels )
					newText = "Maxed Out!";
				else
					newText = "Level " + elvoniaTools.level;
				break;

			case "Cheats":
				newText = string.Empty + ( elvoniaTools.cheatsOn ? "on" : "off" );
				break;

			case "Score":
				newText = string.Empty + Mathf.CeilToInt( elvoniaTools.score );
				break;


			case "Multiplier":
				// A multiplier of 3 shows "x3"; 1 or less blanks the text.
				if ( elvoniaTools.multiplier > 1 )
					newText = "x" + elvoniaTools.multiplier;
				else
					newText = string.Empty;
				break;
				

			// Only hides the object when there is no new top score; it returns so the text is left
			// as it is.
			case "NewBest":
				if ( ! elvoniaTools.newTopScore )
					gameObject.SetActive( false );
				return;

			
			case "MusicOn":
				// At a volume of exactly 1 the sprite's alpha is reduced by 1 from the original.
				// Any other volume restores the original colour. Returning skips the sprite-name
				// write below.
				if ( elvoniaTools.musicVolume == 1 ) 
				{
					if ( mySprite )
						mySprite.color = origColor - new Color( 0, 0, 0, 1 );
				}
				else 
				{		
					if ( mySprite )
						mySprite.color = origColor;
				}
				return;


			case "Coins":
				newText = string.Empty + elvoniaTools.currency;
				break;
				
			case "Street":
				if ( elvoniaTools.scoreID == 0 )
					newText = "Creepy St";
				else if ( elvoniaTools.scoreID == 1 )
					newText = "Scary St";
				else if ( elvoniaTools.scoreID == 2 )
					newText = "Eeeek St";
				else
					newText = string.Empty;

				break;


			case "ConfirmBuy":
				// With nothing pending, the label is made fully transparent and its text is
				// cleared to empty.
				if ( elvoniaTools.confirmBuy == string.Empty ) {
					if ( myLabel )
						myLabel.color = new Color( 0f, 0f, 0f, 0f );
				}
				else {
					if ( myLabel )
						myLabel.color = new Color( 1f, 1f, 1f, 1f );
					
					newText = "Buy for " + elvoniaTools.GetItemPrice( elvoniaTools.confirmBuy ) + "?";
				}
				
				break;



			case "xpCounter":
				newText = string.Empty + Mathf.CeilToInt( elvoniaTools.xpCounter );
				break;
	

			case "Instruction":
				newText = elvoniaTools.instruction;
				break;


			case "LastAward":
				newText = elvoniaTools.lastAward + suffix;
				break;


			// Writes the current content back so nothing changes. When both a label and a sprite
			// exist, the sprite name wins.
			default:
				
				if ( myLabel )
					newText = myLabel.text;

				if ( mySprite )
					newText = mySprite.spriteName;

				break;
		}

		// The same string goes to each component present, so on a sprite it is used as the sprite
		// name.
		if ( mySprite ) 
			mySprite.spriteName = newText;	
		
		if ( myLabel )
			myLabel.text = newText;

		if ( myTextMesh )
			myTextMesh.text = newText;
	}

	void RefreshDisplay() 
	{
		OnEnable();
	}

}
