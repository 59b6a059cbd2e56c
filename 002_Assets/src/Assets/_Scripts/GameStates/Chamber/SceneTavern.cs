/*
 * Runs the tavern's unit slots and unit detail card. TavernUnitUI slots register in a shared
 * static list, and a static Selected index decides which slot pulses. Clicking a filled slot once
 * selects it and fills SceneTavern's summary box; clicking it again opens the full unit info
 * through SceneTavern.self. TavernUnitUIButton hands its configured action to its slot.
 * TavernUnitUIDnD turns a drag from one slot onto another into a SceneTavern.Swap call, with the
 * squad-member side always passed first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AE;
using SimpleJSON;
using Saga;
using Saga.Common;
using TMPro;

/// <summary>
/// Detail card for one computed unit. OnDisable clears unit, so the first Show after the card is
/// re-enabled sets the bar at once instead of animating it.
/// </summary>
public class TavernUnitInfo : MonoBehaviour
{
    [HideInInspector]
	public BattleSlotBase unit { get; private set; }

	public TextMeshPro lb_name;
	public TextMeshPro lb_level;
	public TextMeshPro lb_hp;
    public TextMeshPro lb_race;
    public TextMeshPro lb_class;
    public TextMeshPro lb_str;
    public TextMeshPro lb_vit;
    public TextMeshPro lb_dex;
    public TextMeshPro lb_int;
	public GameObject dead_icon;
	public HPBarHandler xpBar;
	public SpriteRenderer icon;
	public SpriteRenderer tier;
    public UnityEngine.Color c_race_class1;
    public UnityEngine.Color c_race_class2;
    public UnityEngine.Color c_hp1;
    public UnityEngine.Color c_hp2;
    public UnityEngine.Color c_hp3;

	private void OnDisable()
	{
		unit = null;
	}

	public void Show(BattleSlotBase bsb)
	{
		// The bar snaps when no unit was shown since enabling, and animates from its previous fill
		// when the card switches units while still visible.
		bool anim = (unit == null);

        unit = bsb;

        gameObject.SetActive(true);

		lb_name.text =  LocalLang.findTextWithStringId(unit.Entity.Name);
		lb_level.text = unit.Entity.Level.ToString();
        // The label text uses the c_race_class1 colour tag and the value uses c_race_class2, so
        // one line shows two colours through TextMeshPro rich text.
        lb_race.text = "<" + AE.Utils.ColorToHex(c_race_class1) + ">" + LocalLang.findTextWithStringId("squad_race") + "</color>  <" + AE.Utils.ColorToHex(c_race_class2) + ">" + unit.Entity.Race.ToString() + "</color>";
        lb_class.text = "<" + AE.Utils.ColorToHex(c_race_class1) + ">" + LocalLang.findTextWithStringId("squad_class") + "</color>  <" + AE.Utils.ColorToHex(c_race_class2) + ">" + R.UnitClassLocString[unit.Entity.Class] + "</color>";
        // Stats are floats rounded up for display, so 12.1 shows as 13.
        lb_str.text = Mathf.CeilToInt(unit.statsActual.ActualSTR).ToString();
        lb_dex.text = Mathf.CeilToInt(unit.statsActual.ActualDEX).ToString();
        lb_vit.text = Mathf.CeilToInt(unit.statsActual.ActualVIT).ToString();
        lb_int.text = Mathf.CeilToInt(unit.statsActual.ActualINT).ToString();

        int maxHP, currHP;
        // CalcUnitHP fills both values through out parameters, and the HP text is built from three
        // separately coloured parts: current, slash and max.
        AE.Utils.CalcUnitHP(unit, out currHP, out maxHP);
        dead_icon.SetActive(!unit.Alive);
        lb_hp.text = "<" + AE.Utils.ColorToHex(c_hp1) + ">" + currHP + "</color><" + AE.Utils.ColorToHex(c_hp2) + ">/</color><" + AE.Utils.ColorToHex(c_hp3) + ">" + maxHP + "</color>";

		if (anim)
		{
			xpBar.Ammount = ((float)currHP / (float)maxHP);
		}
		else
		{
			xpBar.AnimateProgress((float)currHP / (float)maxHP);
		}
		
		icon.sprite = ResourcesLoader.Load<Sprite>(unit.Entity.Skin, ResourcesLoaderType.ThumbCharacters);

		SpriteSplit split = new SpriteSplit();
		// The tier sprite name comes from the numeric tier, so tier 3 looks up "tier_3". Colour
		// and alpha mask are fetched separately into a SpriteSplit and applied together.
		SpriteManager.findManagerByNameOrAdd("tiers").findSpriteAndMaskByName("tier_" + (int)unit.Entity.Tier, out split.rgb, out split.a);
        AE.Utils.SetSplitSprite(tier, split);
	}
}

public class TavernUnitUI : Button
{
	/// <summary>
	/// Every live slot, added in Awake and removed in OnDestroy. FindByIndex and the Selected
	/// setter search only this list.
	/// </summary>
	public static List<TavernUnitUI> items = new List<TavernUnitUI>();

	public TextMeshPro lb_name;
	public TextMeshPro lb_level;
	public TextMeshPro lb_hp;
    public TextMeshPro lb_race;
    public TextMeshPro lb_class;
	public TextMeshPro lb_str;
	public TextMeshPro lb_vit;
	public TextMeshPro lb_dex;
    public TextMeshPro lb_int;
	public HPBarHandler xpBar;
	public SpriteRenderer icon;
	public SpriteRenderer tier;
    public UnityEngine.Color c_race_class1;
    public UnityEngine.Color c_race_class2;
    public UnityEngine.Color c_hp1;
    public UnityEngine.Color c_hp2;
    public UnityEngine.Color c_hp3;
	public GameObject target;
	public GameObject dead_icon;
	public bool squadMember;

	[HideInInspector]
	public UnitInfo unit;

	private int index;
	private BattleSlotBase bsb;

	/// <summary>
	/// Index shared by all slots. It starts at 0.
	/// </summary>
	static private int selected = 0;
	static public int Selected
	{
		get
		{
			return selected;
		}
		// The old slot is un-highlighted before selected changes, and then the new slot is
		// highlighted. If no registered slot has an index, that half is skipped.
		set
		{
			TavernUnitUI item = FindByIndex(selected);

			if (item != null)
			{
				item.SetSelected(false);
			}

			selected = value;

			item = FindByIndex(selected);
			
			if (item != null)
			{
				item.SetSelected(true);
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first slot registered with this index, or null when none has
	/// it.
	/// </summary>
	static public TavernUnitUI FindByIndex(int index)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].index == index)
			{
				return items[i];
			}
		}

		return null;
	}

	protected override void Awake()
	{
		base.Awake();

		items.Add(this);

        if (target != null)
        {
            target.SetActive(false);
        }

		dead_icon.SetActive(false);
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

	/// <summary>
	/// Slots with no unit ignore clicks. Stats are recomputed with calcStatsSingle on every click
	/// instead of reusing the cached bsb.
	/// </summary>
	protected override void OnClick()
	{
		base.OnClick();
        
		if (unit != null)
		{
			if (Selected == index)
			{
				SceneTavern.self.ShowUnitInfo(BattleHandlerGenerator.self.BattleCalc.calcStatsSingle(unit));
			}
			else
			{
                Selected = index;
                SceneTavern.self.unitInfoBox.ShowInfo(BattleHandlerGenerator.self.BattleCalc.calcStatsSingle(unit), false);
                SceneTavern.self.lb_placeholder.gameObject.SetActive(false);
            }
        }
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Unity stops a coroutine when its object is deactivated, so a re-enabled selected slot
		// restarts its pulse here.
		if (index == selected)
		{
			SetSelected(true);
		}
	}

	private void SetSelected(bool isSelected)
	{
		if (isSelected)
		{
			selected = index;
			// The coroutine is started by name, which is what lets StopCoroutine with the same
			// string stop it.
			StartCoroutine("coAnimSelected");
			icon.material.SetFloat("_Multiplier", 0.75f);
		}
		else
		{
			StopCoroutine("coAnimSelected");
			icon.material.SetFloat("_Multiplier", 0.75f);
		}
	}

    /// <summary>
    /// Pulses the icon's _Multiplier between 1 and 2 as 1 + |sin(2t)|, repeating every π/2 s (about
    /// 1.57 s). For example, at t = 0.785 the value is 1 + sin(1.57) ≈ 2. Unscaled time keeps the
    /// pulse running while timeScale is 0.
    /// </summary>
    IEnumerator coAnimSelected()
    {
		float step = 0;

		while (true)
		{
			icon.material.SetFloat("_Multiplier", 1.0f + Mathf.Abs(Mathf.Sin(step * 2.0f)));

			step += Time.unscaledDeltaTime;
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Binds a unit and its slot index, and caches computed stats in bsb. Squad-member slots only
	/// set the icon and dead marker, while other slots fill every label. A null unit clears the
	/// slot.
	/// </summary>
	public void SetUnit(UnitInfo unit, int index)
	{
		this.unit = unit;
		this.index = index;

		if (unit != null)
		{
			bsb = BattleHandlerGenerator.self.BattleCalc.calcStatsSingle(unit);

			dead_icon.SetActive(!bsb.Alive);
            icon.sprite = ResourcesLoader.Load<Sprite>(unit.Skin, ResourcesLoaderType.ThumbCharacters);

			if (squadMember)
			{
			}
			else
			{
				lb_name.text = LocalLang.findTextWithStringId(unit.Name);
				lb_level.text = unit.Level.ToString();
                lb_race.text = "<" + AE.Utils.ColorToHex(c_race_class1) + ">" + LocalLang.findTextWithStringId("squad_race") + "</color>  <" + AE.Utils.ColorToHex(c_race_class2) + ">" + R.UnitRaceLocString[unit.Race] + "</color>";
                lb_class.text = "<" + AE.Utils.ColorToHex(c_race_class1) + ">" + LocalLang.findTextWithStringId("squad_class") + "</color>  <" + AE.Utils.ColorToHex(c_race_class2) + ">" + R.UnitClassLocString[unit.Class] + "</color>";
                lb_str.text = Mathf.CeilToInt(bsb.statsActual.ActualSTR).ToString();
                lb_dex.text = Mathf.CeilToInt(bsb.statsActual.ActualDEX).ToString();
                lb_vit.text = Mathf.CeilToInt(bsb.statsActual.ActualVIT).ToString();
                lb_int.text = Mathf.CeilToInt(bsb.statsActual.ActualINT).ToString();

                int maxHP, currHP;
                AE.Utils.CalcUnitHP(bsb, out currHP, out maxHP);
                dead_icon.SetActive(!bsb.Alive);
				lb_hp.text = "<" + AE.Utils.ColorToHex(c_hp1) + ">" + currHP + "</color><" + AE.Utils.ColorToHex(c_hp2) + ">/</color><" + AE.Utils.ColorToHex(c_hp3) + ">" + maxHP + "</color>";

				// Here the bar is always animated, unlike the snap-or-animate choice in
				// TavernUnitInfo.Show.
				xpBar.AnimateProgress((float)currHP / (float)maxHP);
                icon.sprite = ResourcesLoader.Load<Sprite>(unit.Skin, ResourcesLoaderType.ThumbCharacters);

                SpriteSplit split = new SpriteSplit();
				SpriteManager.findManagerByNameOrAdd("tiers").findSpriteAndMaskByName("tier_" + (int)unit.Tier, out split.rgb, out split.a);
                AE.Utils.SetSplitSprite(tier, split);
			}
		}
		else
		{
			icon.sprite = null;
            (rend2 as tk2dSlicedSprite).BorderOnly = false;
            dead_icon.SetActive(false);
		}
	}

	/// <summary>
	/// Replace swaps the selected slot's unit with this slot's unit and does nothing while Selected
	/// is 0. UnitInfo opens the full view for this slot.
	/// </summary>
	public void ButtonClick(TavernUnitUIButton.Action action)
	{
		switch (action)
		{
			case TavernUnitUIButton.Action.Replace:
				if (Selected != 0)
				{
					SceneTavern.self.Swap(FindByIndex(Selected).unit, unit);
				}
				break;
			case TavernUnitUIButton.Action.UnitInfo:
				SceneTavern.self.ShowUnitInfo(BattleHandlerGenerator.self.BattleCalc.calcStatsSingle(unit));
				break;
		}
	}
}

/// <summary>
/// Child button that passes its configured action to the owning slot.
/// </summary>
public class TavernUnitUIButton : Button
{
	public enum Action
	{
		UnitInfo,
		Replace
	}

	public TavernUnitUI itemUI;
	public Action action;

	protected override void OnClick()
	{
		base.OnClick();

		itemUI.ButtonClick(action);
	}
}

/// <summary>
/// Drag behaviour attached to the same object as a TavernUnitUI.
/// </summary>
public class TavernUnitUIDnD : AEDragnDropItem
{
	TavernUnitUI unitUI;

	protected override void Awake()
	{
		base.Awake();

		unitUI = GetComponent<TavernUnitUI>();
	}

	/// <summary>
	/// Dragging an empty slot is cancelled. Otherwise the drag visual copies the slot's icon.
	/// </summary>
	protected override void DragStart()
	{
		base.DragStart();

		if (unitUI.unit == null)
		{
			CancelDrag();

			return;
		}

		dragItem.GetComponent<SpriteRenderer>().sprite = unitUI.icon.sprite;
	}

	protected override void DragEnd(bool isSource)
	{
		base.DragEnd(isSource);

		// Only the source side swaps, so each drop triggers one Swap. src is always the squad
		// member's unit and tar the other one, whichever way the drag went. If a squad slot is
		// dragged, src is its own unit and tar is the target's unit, and the reverse if a
		// non-squad slot is dragged.
		if (isSource)
		{
			UnitInfo src = unitUI.squadMember ? unitUI.unit : (TargetItem as TavernUnitUIDnD).unitUI.unit;
			UnitInfo tar = !unitUI.squadMember ? unitUI.unit : (TargetItem as TavernUnitUIDnD).unitUI.unit;
			SceneTavern.self.Swap(src, tar);
		}
	}
}
