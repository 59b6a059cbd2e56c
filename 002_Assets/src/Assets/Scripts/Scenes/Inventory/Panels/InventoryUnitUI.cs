/*
 * Shows one squad unit in the inventory as a portrait, prev/next arrows and six equipment slots.
 * Each instance registers itself in a static list in Awake so other code can look it up by list
 * position with FindByIndex. SetUnit is the entry point: it sets the arrows from the unit's place
 * in the list, loads the portrait, hands each equipped item to its slot with a global slot number,
 * and clears slot highlights. Refresh, CountSlotsOfEquipType and ToogleVisibleEquipableSlots all
 * read the unit stored by SetUnit, so SetUnit must first run with a non-null unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryUnitUI : MonoBehaviour {
	/// <summary>
	/// Where the unit sits in the scrollable list; SetUnit uses it to choose which of the prev/next
	/// arrows are active.
	/// </summary>
	public enum ItemIndex {
		First,
		Intermediary,
		Last,
		Single
	}

	public SpriteRenderer icon;

	// buttons
	public GameObject bt_prev;
	public GameObject bt_next;

	// slots
	public InventoryUnitSlot slotLeft0;
	public InventoryUnitSlot slotLeft1;
	public InventoryUnitSlot slotLeft2;
	public InventoryUnitSlot slotRight0;
	public InventoryUnitSlot slotRight1;
	public InventoryUnitSlot slotRight2;

	// static
	private static List< InventoryUnitUI > list = new List< InventoryUnitUI >();
	/// <summary>
	/// Linear search by the list index passed to SetUnit; returns the first match, or null when no
	/// live instance has that index.
	/// </summary>
	public static InventoryUnitUI FindByIndex( int index ) {
		foreach( InventoryUnitUI c in list ) if ( c.index == index ) return c;
		return null;
	}

	// instance
	private UnitInfo unitInfo;
	private int index;
	private ItemIndex itemIndex;

	void Awake() {
		icon.sprite = null;
		list.Add( this );
	}

	void OnDestroy() {
		list.Remove( this );
	}

	/// <summary>
	/// Throws a NullReferenceException until SetUnit has stored a non-null unit.
	/// </summary>
	public Saga.Common.Slots Slots {
		get { return unitInfo.Slot; }
	}

	public UnitInfo UnitInfo {
		get { return unitInfo; }
	}

	/// <summary>
	/// The arrows are set before the null check, so a null unit still updates navigation but keeps
	/// whatever unit and slots were shown before.
	/// </summary>
	public void SetUnit( UnitInfo uI, ItemIndex index, int listIndex ) {
		this.index = listIndex;
		itemIndex = index;
		switch ( index ) {
			case ItemIndex.First:
				bt_prev.SetActive( false );
				bt_next.SetActive( true );
			break;
			case ItemIndex.Intermediary:
				bt_prev.SetActive( true );
				bt_next.SetActive( true );
			break;
			case ItemIndex.Last:
				bt_prev.SetActive( true );
				bt_next.SetActive( false );
			break;
			case ItemIndex.Single:
				bt_prev.SetActive( false );
				bt_next.SetActive( false );
			break;
		}
		if ( uI == null ) return;
		unitInfo = uI;

		icon.sprite = ResourcesLoader.Load< Sprite >( unitInfo.Skin, ResourcesLoaderType.ThumbCharacters );

		// Only slots named in EquippedItems are updated, and any other slot keeps its previous
		// item. Each unit owns six consecutive slot numbers, left 0..2 then right 0..2: for
		// listIndex 2, LEFT_0 gets 12 and RIGHT_2 gets 17.
		foreach ( EquippmentInfo eInfo in unitInfo.EquippedItems ) {
			switch ( eInfo.Slot ) {
				case Saga.Common.EquippmentSlot.LEFT_0:
					slotLeft0.SetItem( eInfo, listIndex * 6 );
				break;
				case Saga.Common.EquippmentSlot.RIGHT_0:
					slotRight0.SetItem( eInfo, listIndex * 6 + 3 );
				break;
				case Saga.Common.EquippmentSlot.LEFT_1:
					slotLeft1.SetItem( eInfo, listIndex * 6 + 1 );
				break;
				case Saga.Common.EquippmentSlot.RIGHT_1:
					slotRight1.SetItem( eInfo, listIndex * 6 + 4 );
				break;
				case Saga.Common.EquippmentSlot.LEFT_2:
					slotLeft2.SetItem( eInfo, listIndex * 6 + 2 );
				break;
				case Saga.Common.EquippmentSlot.RIGHT_2:
					slotRight2.SetItem( eInfo, listIndex * 6 + 5 );
				break;
			}
		}
		// A newly set unit starts with no slot glowing.
		ToogleVisibleEquipableSlots( false );
	}

	/// <summary>
	/// Replays SetUnit with the stored values; if no unit was ever stored, only the arrows are
	/// refreshed.
	/// </summary>
	public void Refresh() {
		SetUnit( unitInfo, itemIndex, index );
	}

	/// <summary>
	/// Counts equipped entries of the given type. The out slot is the UI slot of the last matching
	/// entry, and stays null when nothing matches.
	/// </summary>
	public int CountSlotsOfEquipType( Saga.Common.EquippmentType type, out InventoryUnitSlot slot ) {
		int count = 0;
		slot = null;
		foreach ( EquippmentInfo eInfo in unitInfo.EquippedItems ) {
			if ( eInfo.equippmentType != type ) continue;
			count ++;
			switch ( eInfo.Slot ) {
			case Saga.Common.EquippmentSlot.LEFT_0: slot = slotLeft0; break;
			case Saga.Common.EquippmentSlot.RIGHT_0: slot = slotRight0; break;
			case Saga.Common.EquippmentSlot.LEFT_1: slot = slot = slotLeft1; break;
			case Saga.Common.EquippmentSlot.RIGHT_1: slot = slotRight1; break;
			case Saga.Common.EquippmentSlot.LEFT_2: slot = slotLeft2; break;
			case Saga.Common.EquippmentSlot.RIGHT_2: slot = slotRight2; break;
			}
		}
		return count;
	}

	/// <summary>
	/// A slot glows only when visible is true and eType equals that slot's EquipType. With visible
	/// false, every listed slot is turned off whatever eType is. Only slots present in
	/// EquippedItems are touched.
	/// </summary>
	public void ToogleVisibleEquipableSlots( bool visible, Saga.Common.EquippmentType eType = Saga.Common.EquippmentType.NONE ) {
		foreach ( EquippmentInfo eInfo in unitInfo.EquippedItems ) {
			switch ( eInfo.Slot ) {
			case Saga.Common.EquippmentSlot.LEFT_0:
				if ( visible && eType == slotLeft0.EquipType ) {
					slotLeft0.Glow( true );
				} else {
					slotLeft0.Glow( false );
				}
				break;
			case Saga.Common.EquippmentSlot.RIGHT_0:
				if ( visible && eType == slotRight0.EquipType ) {
					slotRight0.Glow( true );
				} else {
					slotRight0.Glow( false );
				}
				break;
			case Saga.Common.EquippmentSlot.LEFT_1:
				if ( visible && eType == slotLeft1.EquipType ) {
					slotLeft1.Glow( true );
				} else {
					slotLeft1.Glow( false );
				}
				break;
			case Saga.Common.EquippmentSlot.RIGHT_1:
				if ( visible && eType == slotRight1.EquipType ) {
					slotRight1.Glow( true );
				} else {
					slotRight1.Glow( false );
				}
				break;
			case Saga.Common.EquippmentSlot.LEFT_2:
				if ( visible && eType == slotLeft2.EquipType ) {
					slotLeft2.Glow( true );
				} else {
					slotLeft2.Glow( false );
				}
				break;
			case Saga.Common.EquippmentSlot.RIGHT_2:
				if ( visible && eType == slotRight2.EquipType ) {
					slotRight2.Glow( true );
				} else {
					slotRight2.Glow( false );
				}
				break;
			}
		}
	}
}
