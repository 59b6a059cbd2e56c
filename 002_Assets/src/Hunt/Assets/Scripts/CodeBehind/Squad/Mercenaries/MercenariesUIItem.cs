/*
 * Fills one row of the mercenary shop list from a MercenaryInfo and turns its button clicks into
 * hire or info actions on SceneMercenaries. SetUnit must run before ButtonClick, since clicks read
 * the stored unit. The scroll view calls SetUnit through SceneMercenaries.SetItemAtRow whenever it
 * fills a row.
 */
using UnityEngine;
using Saga.Common;
using TMPro;

public class MercenariesUIItem : MonoBehaviour 
{
	public SpriteRenderer icon;
	public SpriteRenderer tier;
		
	public TextMeshPro unitName;
	public TextMeshPro unitDesc;
	public TextMeshPro unitPrice;
	public TextMeshPro unitPriceMax;
	
	public TextMeshPro bt_hire1;
	public TextMeshPro bt_hire2;

	MercenaryInfo unit;

	void Awake() 
	{
		icon.sprite = null;
	}

	public void SetUnit(MercenaryInfo unit)
	{
		this.unit = unit;
	
		icon.sprite = ResourcesLoader.Load<Sprite>(unit.Skin, ResourcesLoaderType.ThumbCharacters);
		
		SpriteSplit spriteSplit = new SpriteSplit();	
		// The sprite name uses the Tier enum's numeric value, so those values have to match the
		// tier_N sprite names.
		SpriteManager.findManagerByNameOrAdd("tiers").findSpriteAndMaskByName("tier_" + (int) unit.Tier, out spriteSplit.rgb, out spriteSplit.a);
		AE.Utils.SetSplitSprite(tier, spriteSplit);
		
		unitName.text = LocalLang.findTextWithStringId(unit.Name);
		unitDesc.text = LocalLang.findTextWithStringId(unit.catchPhraseId);
		
		unitPrice.text = unit.unitPrice.ToString();
		unitPriceMax.text = unit.unitPriceMax.ToString();

		bt_hire1.text = AE.Utils.ReplaceStrings(LocalLang.findTextWithStringId("shop_unit_bt_hire1"), 1);
		bt_hire2.text = AE.Utils.ReplaceStrings(LocalLang.findTextWithStringId("shop_unit_bt_hire1"), AE.PlayerData.HighestUnitLevel());
		
		// The max-level hire button is enabled only when the unit's tier is at or below the
		// player's highest unlocked mercenary tier, or when the unit is tagged MERCENARY_NEVER.
		bt_hire2.transform.parent.GetComponent<MercenariesUIItemButton>().Active = (unit.Tier<=AE.PlayerData.StatusBarInfo.HighestMercTier || unit.Tier == Tier.MERCENARY_NEVER);
	}

	public void ButtonClick(MercenariesUIItemButton.Action action)
	{
		switch(action) {
			case MercenariesUIItemButton.Action.Hire:
			case MercenariesUIItemButton.Action.HireMaxLvl:
				bool maxLvl = (action == MercenariesUIItemButton.Action.HireMaxLvl);
				// Compares the chosen price with current gems. The selection is stored on the
				// scene before Show, so that the popup's OnWillShow handler can read it and print
				// the price.
				if((maxLvl ? unit.unitPriceMax : unit.unitPrice) <= AETopMenuGems.self.Gems) {
					SceneMercenaries.self.SelectedUnit = unit;
					SceneMercenaries.self.SelectedUnitWithMaxLvl = maxLvl;
					AEPopup.GetPopUpByID("buy_unit").Show();
				} else {
					AENoFunds.self.Show(AENoFunds.Mode.Gems);
				}
				break;
			case MercenariesUIItemButton.Action.UnitInfo:
				SceneMercenaries.self.SelectedUnit = unit;
				SceneMercenaries.self.ShowUnitInfo(true);
				break;
		}
	}
}
