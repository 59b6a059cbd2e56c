/*
 * One squad member slot on the adventure screen: a portrait, an HP bar and text, a dead marker and
 * a scrolling strip of effect icons. SetUnit fills the slot from a BattleSlotBase. The effect
 * strip is an AEScrollViewHandler driven by the two delegates hooked in OnEnable, which read the
 * filtered effects list. Slots live in a static list, so FindByUnitID can map a unit ID back to
 * its slot. AdventureSquadUnitButton forwards its button events here.
 */
using UnityEngine;
using TMPro;
using Saga;
using System.Collections.Generic;
using Saga.Database.Entities;
using System;

public class AdventureSquadUnit : MonoBehaviour, IUnitUsePotion 
{
	public GameObject glow;
	public AdventureSquadUnitButton bt_menu;
	public SpriteRenderer icon;
	public GameObject dead;
	public HPBarHandler hpBar;
	public TextMeshPro lb_hp;
	public AEScrollViewHandler scrollEffects;

	public int index;

	public static List<AdventureSquadUnit> items = new List<AdventureSquadUnit>();

	public BattleSlotBase unit {get; private set;}


	public GameObject[] trails;
	private int pop_buttons_on_at_frame;

	EffectList effects = new EffectList();

	public static AdventureSquadUnit FindByUnitID(string id)
	{
		// Skips slots with no unit and returns the first slot whose unit ID matches, or null.
		return items.Find(obj => obj.unit != null && obj.unit.Entity.UnitID.Equals(id));
	}

	private void Awake()
	{
		items.Add(this);
		glow.SetActive(false);
		dead.SetActive(false);
		scrollEffects.gameObject.SetActive(true);
	}



	private void OnEnable()
	{
		// The delegates are bound only while the slot is enabled. OnDisable clears them and the
		// unit, so a re-enabled slot stays empty until SetUnit runs again, and that call counts as
		// the first time.
		scrollEffects.del_ItemsCount = ItemsCount;
		scrollEffects.del_SetItemAtRow = SetItemAtRow;
	}

	private void OnDisable()
	{
		scrollEffects.del_ItemsCount = null;
		scrollEffects.del_SetItemAtRow = null;
		unit = null;
	}

	private void OnDestroy()
	{
		items.Remove(this);
	}

	int ItemsCount()
	{
		return effects.Count;
	}

	void SetItemAtRow(GameObject obj, int index)
	{
		Effect effect = effects[index];
		SpriteSplit split = new SpriteSplit();
		
		// Sprites come from the "persistent_actions_icons" manager. Realtime effects use their
		// persistent icon, and all other effects use the action's big icon.
		SpriteManager.findManagerByNameOrAdd("persistent_actions_icons").findSpriteAndMaskByName((effect.isRealtime ? effect.action.AsPersistentAction.PersistentIcon : effect.action.getBigIcon()), out split.rgb, out split.a);
		AE.Utils.SetSplitSprite(obj.GetComponent<SpriteRenderer>(),split);
	}

	public void UsePotion(string trail)
	{
		if(trail!=null)
		{
			// Spawns the first trail whose name contains the given text, 4 units toward the camera
			// from the icon, and destroys it after 3 seconds. A null trail does nothing.
			for(int a=0; a<trails.Length; a++)
				if (trails[a]!=null && trails[a].name.Contains(trail))
			{
				Destroy (Instantiate(trails[a], icon.transform.position - Vector3.forward * 4, Quaternion.identity) as GameObject, 3f);
				break;
			}
		}
	}

	public void RefreshUI()
	{
		SceneAdventures.self.UpdateSquadUI();
	}

	public void SetUnit(BattleSlotBase unit)
	{
		// Records whether the slot was empty before this call. The HP bar then receives 0 as its
		// second argument on the first fill and 0.75 afterwards.
		bool firstTime = this.unit == null;
		this.unit = unit;

		if(unit != null)
		{
			icon.sprite = ResourcesLoader.Load<Sprite>(unit.Entity.Skin, ResourcesLoaderType.ThumbCharacters);

			int maxHP, HP;
			AE.Utils.CalcUnitHP(unit, out HP, out maxHP);

			dead.SetActive(!unit.Alive);


			lb_hp.text = HP + "/" + maxHP;



			hpBar.AnimateProgress(HP / (float)maxHP, firstTime ? 0 : 0.75f);

			// The effects list is rebuilt on every call, keeping only the effects WillShowEffect
			// accepts, before the strip reloads.
			effects.Clear();
			foreach(Effect e in unit.effects)
			{
				if(AE.Utils.WillShowEffect(unit, e))
					effects.Add(e);
			}
			scrollEffects.ReloadData();
		}
		else
		{
			icon.sprite = null;
			lb_hp.text = string.Empty;
			// With no unit, the portrait, HP text and bar are cleared, but the dead marker and
			// effect strip keep their previous state.
			hpBar.Ammount = 0;
		}
	}

	public void ButtonClick(AdventureSquadUnitButton.Action action)
	{
		switch(action)
		{		
		case AdventureSquadUnitButton.Action.ShowPotionsOrUnitInfo:
			// A single click opens the potion popup for this unit. Double and long clicks open
			// unit info.
			SquadUsePotionPopUp.self.Show(SceneAdventures.self.inventory.items,BattleHandlerGenerator.self.BattleCalc, unit,this);
			break;
		}
	}

	public void ButtonDoubleClick(AdventureSquadUnitButton.Action action)
	{
		switch(action)
		{		
		case AdventureSquadUnitButton.Action.ShowPotionsOrUnitInfo:
			SceneAdventures.self.UnitInfoShow(unit);
			break;
		}
	}

	public void ButtonLongClick(AdventureSquadUnitButton.Action action)
	{
		switch(action)
		{		
		case AdventureSquadUnitButton.Action.ShowPotionsOrUnitInfo:
			SceneAdventures.self.UnitInfoShow(unit);
			break;
		}
	}



}
