/*
 * Drives one selectable chamber tile on the city map popup, and through static helpers supplies
 * the titles, descriptions and icon names that MapCityPopup also uses. Each live tile adds itself
 * to a static list in Awake and removes itself in OnDestroy, so FindByAction, RefreshSelected and
 * Reinit act on whatever tiles currently exist. init runs through Reinit and sets the tile's
 * label, icon, select sound and lock state from the achievement tied to its action. A first click
 * selects the tile and updates the popup header and Go button; a second click on the selected tile
 * presses Go.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AE;

public class MapCityItemUI : Button 
{	
	/// <summary>
	/// Chamber kinds; None stands for the city itself and falls through to the city texts and icon
	/// in the static lookups below.
	/// </summary>
	public enum Action
	{
		None,
		Temple,
		Blacksmith,
		Shop,
		Training,
		Mercenaries,
		Vault,
		Lottery,
		Heroes
	}

	public Transform bg;
	public tk2dSprite icon;
	public tk2dBaseSprite glow;
	public tk2dBaseSprite glow_selected;
	public TMPro.TextMeshPro lb_name;

	public LockAnim locker;

	public Action action = Action.None;
	public bool comingSoon;

	/// <summary>
	/// Shared by all tiles; it holds only tiles that have woken and not yet been destroyed.
	/// </summary>
	private static List<MapCityItemUI> items = new List<MapCityItemUI>();

	/// <summary>
	/// Achievement that unlocks this tile; init sets none for Shop or None, so those stay None.
	/// </summary>
	private AchievementIndex acInd = AchievementIndex.None;
	private string selectSound;

	/// <summary>
	/// Returns the first registered tile with the given action, or null when no tile has it, since
	/// List.Find returns the default value on no match.
	/// </summary>
	public static MapCityItemUI FindByAction(Action action)
	{
		return items.Find((obj)=>
		{
			return obj.action == action;
		});
	}

	/// <summary>
	/// Lights the selected glow only on tiles whose action equals the popup's currentRoom, so
	/// MapCityPopup.self must be set when this runs.
	/// </summary>
	public static void RefreshSelected()
	{
		for(int i = 0; i<items.Count; ++i)
		{
			MapCityItemUI obj = items[i];
			
			obj.glow_selected.gameObject.SetActive(MapCityPopup.self.currentRoom == obj.action);
		}
	}

	public static void Reinit()
	{
		for(int i = 0; i<items.Count; ++i)
		{
			items[i].init();
		}
	}

	/// <summary>
	/// Sprite names for the popup's header icon; None and any unlisted value give the city icon,
	/// which MapCityPopup.Show also sets.
	/// </summary>
	public static string getChamberIcon(Action action)
	{
		switch(action)
		{
			case Action.Blacksmith: return "blacksmith";
			case Action.Mercenaries: return "mercenaries";
			case Action.Shop: return "shop";
			case Action.Temple: return "temple";
			case Action.Training: return "training";
			case Action.Vault: return "vault";
			case Action.Lottery: return "lottery";
			case Action.Heroes: return "heroes";
		}
		
		return "city";
	}
	
	/// <summary>
	/// With soon set, the locked label is returned before the action is looked at.
	/// </summary>
	public static string getTitleText(Action action, bool soon = false)
	{
		if(soon) return LocalLang.findTextWithStringId("lb_locked");

		switch(action)
		{
			case Action.Blacksmith: return LocalLang.findTextWithStringId("city_room_lb_blacksmith");
			case Action.Mercenaries: return LocalLang.findTextWithStringId("city_room_lb_mercs");
			case Action.Shop: return LocalLang.findTextWithStringId("city_room_lb_shop");
			case Action.Temple: return LocalLang.findTextWithStringId("city_room_lb_temple");
			case Action.Training: return LocalLang.findTextWithStringId("city_room_lb_training");
			case Action.Vault: return LocalLang.findTextWithStringId("city_room_lb_vault");
			case Action.Lottery: return LocalLang.findTextWithStringId("city_room_lb_lottery");
			case Action.Heroes: return LocalLang.findTextWithStringId("city_room_lb_heroes");
		}

		return LocalLang.findTextWithStringId("city_room_lb_city");
	}

	public static string getDescText(Action action)
	{
		switch(action)
		{
			case Action.Blacksmith: return LocalLang.findTextWithStringId("txt_city_smith_desc");
			case Action.Mercenaries: return LocalLang.findTextWithStringId("txt_city_mercs");
			case Action.Shop: return LocalLang.findTextWithStringId("txt_city_shop_desc");
			case Action.Temple: return LocalLang.findTextWithStringId("txt_city_temple_desc");
			case Action.Training: return LocalLang.findTextWithStringId("txt_city_train_desc");
			case Action.Vault: return LocalLang.findTextWithStringId("txt_city_vault_desc");
			case Action.Lottery: return LocalLang.findTextWithStringId("txt_city_lotery_desc");
			case Action.Heroes: return LocalLang.findTextWithStringId("txt_city_heroes_desc");
		}
		
		return LocalLang.findTextWithStringId("txt_city_desc");
	}

	protected override void Awake()
	{
		base.Awake();
		
		items.Add(this);
		
		glow.gameObject.SetActive(false);
		glow_selected.gameObject.SetActive(false);

		// The tile plays its own selectSound in OnClick instead, and only when the selection
		// changes.
		clickSound = null;
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		items.Remove(this);
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	protected override void OnClick()
	{
		base.OnClick();
		
		MapCityPopup.self.lb_title.text = getTitleText(action);
		// While the tile's achievement is locked the header shows the shared lock text instead of
		// the chamber description; tiles with no achievement always show their description.
		MapCityPopup.self.lb_desc.text = (acInd == AchievementIndex.None || AchievementsManager.Instance.IsUnlocked(acInd)) ? getDescText(action) : LocalLang.findTextWithStringId("txt_lock_city_all");
		MapCityPopup.self.chamber_icon.SetSprite(getChamberIcon(action));

		// A first click selects the tile and enables Go unless the chamber is coming soon;
		// clicking the tile that is already selected acts as pressing the Go button, which leads
		// to MapCityPopup.ButtonClick.
		if(MapCityPopup.self.currentRoom != action)
		{
			AESoundManager.Instance.PlaySFX(selectSound,false, 0.0f);
			MapCityPopup.self.currentRoom = action;

			MapCityPopupButton.bt_go.Active = !comingSoon;
		}
		else
		{
			MapCityPopupButton.bt_go.PerformClick();
		}

		// Runs after currentRoom may have changed, so the selected glow moves to this tile.
		RefreshSelected();
	}

	private void init()
	{
		action = action;
		lb_name.text = getTitleText(action);
		lb_name.ForceMeshUpdate();

		// Each chamber picks its select sound, icon sprite and unlocking achievement; None falls
		// to default, which has no sound and hides the tile.
		switch (action) {
			case Action.Blacksmith:
				selectSound = "select_blacksmith";
                icon.SetSprite("a109");
				acInd = AchievementIndex.UnlockBlacksmith;
				break;
			case Action.Shop:
				selectSound = "select_shop";
                icon.SetSprite("a111");
				break;
			case Action.Mercenaries:
				selectSound = "select_mercenaries";
                icon.SetSprite("a139");
				acInd =  AchievementIndex.UnlockMercenaries;
				break;
			case Action.Temple:
				selectSound = "select_temple";
                icon.SetSprite("a125");
				acInd = AchievementIndex.UnlockTemple;
				break;
			case Action.Training:
				selectSound = "select_training";
                icon.SetSprite("a108");
				acInd = AchievementIndex.UnlockTraining;
				break;
			case Action.Vault:
				selectSound = "select_vault";
                icon.SetSprite("a030");
				acInd = AchievementIndex.UnlockVault;
				break;
			case Action.Lottery:
				selectSound = "select_lottery";
                icon.SetSprite("a164");
				acInd = AchievementIndex.UnlockLottery;
				break;
			case Action.Heroes:
				selectSound = "select_heroes";
                icon.SetSprite("a106");
				acInd = AchievementIndex.UnlockHeroes;
				break;
			default:
				selectSound = string.Empty;
				if(gameObject.activeSelf) gameObject.SetActive(false);
				break;
		}

		// Three lock states follow: still locked, unlocked but not yet revealed, and revealed
		// earlier.
		if(acInd != AchievementIndex.None)
		{
			comingSoon = !AchievementsManager.Instance.IsUnlocked(acInd);

			// Locked: the icon is hidden and faded out while the locker is faded in.
			if(!AchievementsManager.Instance.IsUnlocked(acInd))
			{
				icon.gameObject.SetActive(false);
				Utils.FadeRecursive(icon.transform, false, 0, 0);
				Utils.FadeRecursive(locker.transform, true, 0, 0.5f);
			}
			else if(!AchievementsManager.Instance.IsAnimated(acInd))
			{
				// Marked before the reveal, so the unlock animation plays only on the first init
				// after the achievement unlocks.
				AchievementsManager.Instance.MarkAsAnimated(acInd);
				
				icon.gameObject.SetActive(true);
                Utils.FadeRecursive(icon.transform, false, 0, 0);
                Utils.FadeRecursive(icon.transform, true, 1.5f, 0.5f);
				Utils.FadeRecursive(locker.transform, true, 0, 0);
				locker.Show(true, 0.25f);
			}
			else
			{
				// Already revealed: the icon is shown directly and the locker faded away.
				icon.gameObject.SetActive(true);
				Utils.FadeRecursive(icon.transform, true, 0, 0.5f);
				Utils.FadeRecursive(locker.transform, false, 0, 0);
			}
		}
		else
		{
			comingSoon = false;
		}
	}
}
