/*
 * Registers a shop item with ElvoniaTools and keeps its price label, description and button up to
 * date. Items with a prices array have levels: they register as the original object name plus the
 * level number, with that level's price and description. Items without levels register under the
 * object name, with the price parsed from the label. Start points the button's action at CheckItem
 * or BuyItem, and Init, which RefreshDisplay reruns, refreshes the price and the confirmation
 * colour.
 */
using UnityEngine;

public class UIBuyItem : MonoBehaviour {

	public UILabel priceLabel;
	public UILabel descLabel;
	public string[] descriptions;
	public int[] prices;
	
	[HideInInspector]
	public int price;
	public bool needsConfirmation;
	
	eUIButton button;
	ElvoniaTools elvoniaTools;
	string itemName = string.Empty;
	
	BoxCollider myCollider;
	UISprite mySprite;
	public Color origColor;
	public Color confirmColor;
	bool initialized;
	int levelID;
	string origName;
	
	// Use this for initialization
	void Start () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		
		if(!elvoniaTools) { return; }
		
		myCollider = GetComponent<BoxCollider>();
		mySprite = GetComponent<UISprite>();
		
		origName = transform.name;
		
		if(prices.Length > 0){
			UpdateLevel();
		}else{
			itemName = transform.name;
		
			if(priceLabel){
				// int.Parse throws if the label text is not a whole number. The value returned by
				// AddItem then becomes the price.
				price = int.Parse( priceLabel.text );
				price = elvoniaTools.AddItem(itemName, price);
			}else{
				price = elvoniaTools.AddItem(itemName, 0);
			}
		}
		
		button = gameObject.GetComponent<eUIButton>();
		if(button){
	
			if(needsConfirmation){
				button.actionMethod = "CheckItem";
			}else{
				button.actionMethod = "BuyItem";
			}
		}
		
		initialized = true;
		Init();
	}

	void UpdateLevel(){
		levelID = elvoniaTools.GetItemLevel( origName );
		// Clamping keeps the index inside prices, so a stored level of 5 with three prices uses
		// index 2.
		levelID = Mathf.Clamp( levelID, 0, prices.Length - 1 );
		
		itemName = origName + levelID;
		price = prices[ levelID ];

		price = elvoniaTools.AddItem(itemName, price);
		
		descLabel.text = descriptions[ levelID ];
		
		//you maxed out
		if(price == 0){
			if(levelID < prices.Length - 1){
				levelID ++;
				
				price = prices[ levelID ];
				itemName = origName + levelID;

				price = elvoniaTools.AddItem(itemName, price);

				descLabel.text = descriptions[ levelID ];
			}else{
				price = 0;
				descLabel.text = "Maxed Out";
				
				button = gameObject.GetComponent<eUIButton>();
				if(button){
					button.resize = false;
				}
				
			}
			
		}
		
		// The object's name now has the level number appended, while origName keeps the base name.
		transform.name = itemName;
	}
	
	void Init () {
		if(!elvoniaTools){ return; }
		// Init does nothing until Start has finished, so an earlier RefreshDisplay has no effect.
		if(!initialized){ return; }
		
		if(prices.Length > 0){
			UpdateLevel();
		}else{
			price = elvoniaTools.GetItemPrice(  itemName );
		}
		
		
		
		if(priceLabel){
			priceLabel.text = ""+price;
			
			if(price == 0){
				// A zero price is hidden by making the label fully transparent.
				priceLabel.color = new Color(0,0,0,0);
			}
		}
	
		if(needsConfirmation){
			// While ElvoniaTools.confirmBuy names this item, the button is tinted with
			// confirmColor.
			if(elvoniaTools.confirmBuy == itemName){
				button.buttonColor = confirmColor;
			}else{
				button.buttonColor = origColor;
				mySprite.color = origColor;
			}
		}
			
	}
	
	void RefreshDisplay () {
		Init();
	}
}
