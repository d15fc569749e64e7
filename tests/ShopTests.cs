/*
 * Starts the Halloweeen game with one level, an XP multiplier of 100, and abort and buy sounds,
 * then exercises buying: prices registered with AddItem, the CheckItem and BuyItem broadcasts,
 * UIBuyItem buttons with confirmation or per-level prices, the sprite swapper, hat swapping and
 * upgrade levels read from PlayerPrefs. A purchase passes from CheckItem, which applies a free
 * item, aborts an unaffordable one or sets confirmBuy, to BuyItem, which charges currency, plays
 * the buy sound and drops the price to 0. Currency starts at 5 in these tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The shop, hats, upgrades and item levels.
public class ShopTests
{
	static readonly AudioClip abort = new AudioClip("abort"), buy = new AudioClip("buy");

	/// <summary>
	/// Returns the running tools; the scene callback runs after the Probe is attached under
	/// GameControl.
	/// </summary>
	static ElvoniaTools Shop(System.Action<GameObject> scene = null)
	{
		World.Reset();
		Games.Play<Halloweeen>("Halloweeen", h =>
		{
			h.levels = new[] { "Level1" };
			h.xpMultipliers = new[] { 100 };
			h.abortGame = abort;
			h.buySound = buy;
		}, c => { Probe.Under(c); if (scene != null) scene(c); });
		return Games.tools;
	}

	[Fact]
	public void AFreeItemIsAppliedAtOnceAnAffordableOneWaitsAndTooDearOneOnlyAborts()
	{
		ElvoniaTools et = Shop();
		Probe probe = Games.control.GetComponentInChildren<Probe>();
		et.AddItem("hats_free", 0);
		et.AddItem("hats_witch", 5);
		et.AddItem("hats_crown", 6);

		// A free item is applied at once through SwapHatWithEffect and never sets confirmBuy.
		Games.control.BroadcastMessage("CheckItem", "hats_free");
		Assert.Contains("SwapHatWithEffect hats_free", probe.got);
		Assert.Equal(string.Empty, et.confirmBuy);

		// The crown at 6 exceeds the 5 currency, so only the abort sound plays.
		Games.control.BroadcastMessage("CheckItem", "hats_crown");
		Assert.Equal(string.Empty, et.confirmBuy);
		Assert.Equal(new[] { abort }, Level.effects.oneShots.ToArray());

		// The witch at exactly 5 is affordable and waits in confirmBuy; BuyItem then takes all 5.
		Games.control.BroadcastMessage("CheckItem", "hats_witch");
		Assert.Equal("hats_witch", et.confirmBuy);
		Assert.Equal(5, et.currency);
		Games.control.BroadcastMessage("BuyItem", "hats_witch");
		Assert.Equal(0, et.currency);
		Assert.Equal(buy, Level.effects.oneShots.Last());
		Assert.Equal(0, et.GetItemPrice("hats_witch"));
		Assert.Equal(0, PlayerPrefs.GetInt("itemhats_witch"));
		// Once owned, the price stays 0 and a second AddItem does not raise it back to 5.
		Assert.Equal(0, et.AddItem("hats_witch", 5));

		Games.control.BroadcastMessage("CheckItem", "hats_witch");
		Assert.Equal(string.Empty, et.confirmBuy);
		Assert.Equal(0, et.currency);
		// An item that was never registered is priced at 1000.
		Assert.Equal(1000, et.GetItemPrice("unknown"));
	}

	[Fact]
	public void UIBuyItemTakesItsPriceFromItsLabelAndTintsWhileItWaitsForConfirmation()
	{
		UIBuyItem item = null;
		UILabel price = null;
		ElvoniaTools et = Shop(c =>
		{
			GameObject go = World.Make("hats_witch", c.transform);
			go.AddComponent<UISprite>();
			go.AddComponent<eUIButton>();
			item = go.AddComponent<UIBuyItem>();
			item.needsConfirmation = true;
			item.origColor = Color.white;
			item.confirmColor = Color.red;
			price = World.Make("Price", go.transform).AddComponent<UILabel>();
			price.text = "3";
			item.priceLabel = price;
		});
		World.Run(1.5f);
		eUIButton button = item.GetComponent<eUIButton>();
		// The price comes from the label text "3", and needsConfirmation makes the button call
		// CheckItem.
		Assert.Equal(3, item.price);
		Assert.Equal(3, et.GetItemPrice("hats_witch"));
		Assert.Equal("CheckItem", button.actionMethod);

		Games.PressButton(item.gameObject);
		Assert.Equal("hats_witch", et.confirmBuy);
		Assert.Equal(Color.red, button.buttonColor);

		// Confirming charges 3 of the 5, sets the label to "0" with a fully transparent colour and
		// returns the button to its original colour.
		Games.Press("BuyYes");
		Assert.Equal(2, et.currency);
		Assert.Equal("0", price.text);
		Assert.Equal(new Color(0, 0, 0, 0), price.color);
		Assert.Equal(Color.white, button.buttonColor);
	}

	[Fact]
	public void UIBuyItemWithPricesPerLevelMovesUpALevelOnEachPurchaseUntilMaxedOut()
	{
		UIBuyItem item = null;
		UILabel desc = null;
		ElvoniaTools et = Shop(c =>
		{
			GameObject go = World.Make("upgrade_truck", c.transform);
			go.AddComponent<eUIButton>();
			item = go.AddComponent<UIBuyItem>();
			item.prices = new[] { 3, 4 };
			item.descriptions = new[] { "Small truck", "Big truck" };
			desc = World.Make("Desc", go.transform).AddComponent<UILabel>();
			item.descLabel = desc;
		});
		World.Run(1.5f);
		// Without needsConfirmation the button calls BuyItem directly, and the object's name gains
		// the current level as a suffix.
		Assert.Equal("BuyItem", item.GetComponent<eUIButton>().actionMethod);
		Assert.Equal("upgrade_truck0", item.name);
		Assert.Equal("Small truck", desc.text);

		// Buying level 0 for 3 leaves 2, moves to level 1 and switches to the second price and
		// description.
		Games.PressButton(item.gameObject);
		Assert.Equal(2, et.currency);
		Assert.Equal(1, et.GetItemLevel("upgrade_truck"));
		Assert.Equal("upgrade_truck1", item.name);
		Assert.Equal(4, item.price);
		Assert.Equal("Big truck", desc.text);

		World.Run(0.6f);
		// At a price of 4 against 2 currency, the press only aborts.
		Games.PressButton(item.gameObject);
		Assert.Equal(2, et.currency);
		Assert.Equal(abort, Level.effects.oneShots.Last());

		et.AddCurrency(10);
		World.Run(0.6f);
		// With 12 the second level costs 4, leaving 8; past the last price the item shows Maxed
		// Out, costs 0 and stops its button from resizing.
		Games.PressButton(item.gameObject);
		Assert.Equal(8, et.currency);
		Assert.Equal(2, et.GetItemLevel("upgrade_truck"));
		Assert.Equal("Maxed Out", desc.text);
		Assert.Equal(0, item.price);
		Assert.False(item.GetComponent<eUIButton>().resize);
	}

	[Fact]
	public void TheSpriteSwapperIsNamedAfterItsSpriteAndFitsItToItsWidget()
	{
		UI2DSprite display = null;
		UIBuyItemSpriteSwapper swapper = null;
		ElvoniaTools et = Shop(c =>
		{
			GameObject go = World.Make("Swapper", c.transform);
			display = World.Make("Display", go.transform).AddComponent<UI2DSprite>();
			display.width = 200;
			display.height = 120;
			swapper = go.AddComponent<UIBuyItemSpriteSwapper>();
			swapper.sprite = new Sprite("hats_witch", new Rect(0, 0, 100, 50));
			swapper.displaySprite = display;
		});
		World.Run(0.1f);

		// The 100 by 50 sprite is fitted to the display's width of 200, giving a height of 100
		// that keeps its 2:1 shape; hats_witch is priced 0 here rather than the 1000 of an unknown
		// item.
		Assert.Equal("hats_witch", swapper.name);
		Assert.Same(swapper.sprite, display.sprite2D);
		Assert.Equal(200, display.width);
		Assert.Equal(100, display.height);
		Assert.Equal(0, et.GetItemPrice("hats_witch"));
	}

	[Fact]
	public void HatsSwapAndRememberTheHatAndCanPickOneAtRandom()
	{
		World.Reset();
		// The saved activehat selects the crown at startup.
		PlayerPrefs.SetString("activehat", "hats_crown");
		Sprite witch = new Sprite("hats_witch", new Rect()), crown = new Sprite("hats_crown", new Rect());
		AudioClip swap = new AudioClip("swap");
		Hats hats = null;
		World.Boot("Demo", null, go =>
		{
			GameObject player = World.Make("Player");
			hats = player.AddComponent<Hats>();
			hats.hats = new[] { witch, crown };
			hats.hatSprite = World.Make("Hat", player.transform).AddComponent<SpriteRenderer>();
			hats.swapSound = swap;
			hats.swapPrefabToShow = Engine.Prefab("Puff").transform;
		});
		World.Run(0.05f);
		Assert.Same(crown, hats.hatSprite.sprite);

		// Swapping to the hat already worn spawns no puff; a different hat sets the sprite, saves
		// activehat, spawns the puff prefab and plays the swap sound.
		hats.SendMessage("SwapHatWithEffect", "hats_crown");
		Assert.Null(GameObject.Find("Puff(Clone)"));
		hats.SendMessage("SwapHatWithEffect", "hats_witch");
		Assert.Same(witch, hats.hatSprite.sprite);
		Assert.Equal("hats_witch", PlayerPrefs.GetString("activehat"));
		Assert.NotNull(GameObject.Find("Puff(Clone)"));
		Assert.Equal(swap, Level.effects.oneShots.Last());

		hats.hatSprite.sprite = null;
		// RandomHat fills the cleared sprite with one of the listed hats.
		hats.SendMessage("RandomHat");
		Assert.Contains(hats.hatSprite.sprite, new[] { witch, crown });
	}

	[Fact]
	public void UpgradeItemShowsThePrefabOfItsLevelAndChangeFrequencySendsTheValueOfIt()
	{
		World.Reset();
		// With only the level-0 key saved, Mill1 is shown as a child of the item and the frequency
		// component sends 20, the second of its values.
		PlayerPrefs.SetInt("itemwindmill0", 0);
		UpgradeItem upgrade = null;
		Probe probe = null;
		World.Boot("Demo", null, go =>
		{
			upgrade = World.Make("Windmill").AddComponent<UpgradeItem>();
			upgrade.upgradeItem = "windmill";
			upgrade.levelPrefabs = new[] { Engine.Prefab("Mill0").transform, Engine.Prefab("Mill1").transform, Engine.Prefab("Mill2").transform };
			GameObject spawner = World.Make("Spawner");
			ChangeFrequency frequency = spawner.AddComponent<ChangeFrequency>();
			frequency.itemID = "windmill";
			frequency.levelValues = new[] { 10f, 20f };
			probe = spawner.AddComponent<Probe>();
		});
		World.Run(0.05f);
		Assert.Equal("Mill1(Clone)", upgrade.currentGO.name);
		Assert.Same(upgrade.transform, upgrade.currentGO.transform.parent);
		Assert.Contains("ChangeFrequency 20", probe.got);

		GameObject first = upgrade.currentGO;
		// Re-enabling keeps the same instance rather than spawning another.
		upgrade.gameObject.SetActive(false);
		upgrade.gameObject.SetActive(true);
		Assert.Same(first, upgrade.currentGO);

		// With keys 0 to 2, UpdateUpgrade shows Mill2, the last prefab, and destroys the old one;
		// RefreshDisplay still sends 20, the last of only two values.
		PlayerPrefs.SetInt("itemwindmill1", 0);
		PlayerPrefs.SetInt("itemwindmill2", 0);
		upgrade.SendMessage("UpdateUpgrade");
		World.Run(0.05f);
		Assert.Equal("Mill2(Clone)", upgrade.currentGO.name);
		Assert.False(first);
		probe.got.Clear();
		probe.SendMessage("RefreshDisplay");
		Assert.Equal("ChangeFrequency 20", probe.got.Last(g => g.StartsWith("Change")));
	}
}
