/*
 * Displays one battle unit in a squad slot: portrait, name, two-colour race and class, level, HP
 * as coloured text with an animated bar, a dead marker and a scroll list of its visible effects.
 * SetUnit fills all of this from the unit and rebuilds the effect list. The scroll view reads that
 * list through the delegates set in Start. Clicks from the slot's buttons come back through
 * ButtonClick to open SceneSquad's unit screen.
 */
using UnityEngine;
using Saga;
using Saga.Common;
using AE;
using System;
using TMPro;

public class SquadSlotUI : MonoBehaviour{

	public SpriteRenderer icon;
	public TextMeshPro unitName;
	public TextMeshPro unitRace;
	public TextMeshPro unitClass;
	public TextMeshPro unitLevel;
	public TextMeshPro unitHp;
	public HPBarHandler hpBar;

	public AEScrollViewHandler scrollView;

	public Color c_race_class1;
	public Color c_race_class2;
	public Color c_hp1;
	public Color c_hp2;
	public Color c_hp3;	

	public GameObject dead_icon;

	public SquadSlotUIButton bt_use_potion;

	[HideInInspector]
	public BattleSlotBase unit;

	public EffectList effects = new EffectList();

	/// <summary>
	/// The placeholder dashes and empty bar stay until SetUnit is called.
	/// </summary>
	void Awake ()
	{
		this.icon.sprite = null;
		this.unitName.text = "------------";
		this.unitRace.text = "------------";
		this.unitClass.text = "------------";
		this.unitLevel.text = "--";
		this.hpBar.Ammount = 0;
	}

	void Start ()
	{
		scrollView.del_ItemsCount = ItemsCount; 
		scrollView.del_SetItemAtRow = SetItemAtRow;
	}

	int ItemsCount ()
	{
		// Shows no rows until a unit is set, even if effects holds entries.
		return (unit == null) ? 0 : effects.Count;
	}

	void SetItemAtRow (GameObject obj, int index)
	{
		Effect eff = effects [index];
		// Realtime effects use the persistent icon and other effects use the big action icon, both
		// taken from the skills sprite set.
		obj.transform.GetChild (0).GetComponent<SpriteRenderer>().sprite = SpriteManager.findManagerByNameOrAdd ("skills").findSpriteByName (eff.isRealtime ? eff.action.AsPersistentAction.PersistentIcon : eff.action.getBigIcon());
	}

	/// <summary>
	/// unit must not be null, because it is dereferenced without a check.
	/// </summary>
	public void SetUnit (BattleSlotBase unit)
	{
		this.unit = unit;

		this.icon.sprite = ResourcesLoader.Load<Sprite>(unit.Entity.Skin, ResourcesLoaderType.ThumbCharacters);
		this.unitName.text = LocalLang.findTextWithStringId(unit.Entity.Name);

		this.unitRace.text = "<" + Utils.ColorToHex(c_race_class1) + ">" + LocalLang.findTextWithStringId("squad_race") + "</color>  <" + Utils.ColorToHex(c_race_class2) + ">" + unit.Entity.Race.ToString() + "</color>";
		this.unitClass.text = "<" + Utils.ColorToHex(c_race_class1) + ">" + LocalLang.findTextWithStringId("squad_class") + "</color>  <" + Utils.ColorToHex(c_race_class2) + ">" + R.UnitClassLocString[unit.Entity.Class] + "</color>";

		this.unitLevel.text = unit.Entity.Level.ToString();

		int actual = (int)unit.statsActual.HP;
		// maxHp is a float, so the ratio below is fractional. For example, 30 of 120 HP animates
		// the bar to 0.25 over 0.75 seconds.
		float maxHp = (int)unit.statsBase.HP;

		dead_icon.SetActive (!unit.Alive);

		this.unitHp.text = "<"+Utils.ColorToHex(c_hp1)+">"+actual+"</color><"+Utils.ColorToHex(c_hp2)+">/</color><"+Utils.ColorToHex(c_hp3)+">"+maxHp+"</color>";
		this.hpBar.AnimateProgress (actual / maxHp, 0.75f);


		// Only effects that Utils.WillShowEffect accepts are listed, while the printed count
		// covers every effect of the unit.
		effects.Clear ();
		foreach (Effect eff in unit.effects)
			if( Utils.WillShowEffect( unit, eff ) )
				effects.Add (eff);
		
		Utils.print (LocalLang.findTextWithStringId (unit.Entity.Name) + " , effects count : " + unit.effects.Count);
		scrollView.ReloadData ();
	}

	public void ShowPotionEffect( InventoryItemInfo potion )
	{
		// Only the first non-null prefab is spawned, 4 units back along z from the portrait.
		foreach( GameObject obj in SceneSquad.self.potion_effects )
			if ( obj != null )
			{
				Instantiate (obj, this.icon.transform.position - Vector3.forward * 4, Quaternion.identity );
				break;
			}
	}

	public void ButtonClick( SquadSlotUIButton.Action action )
	{
		if (action == SquadSlotUIButton.Action.GoUnitInfo) {
			if( unit != null )
				SceneSquad.self.ToogleScreen (unit);
		}
	}
}
