/*
 * Singleton popup that lists the rewards from an opened chest above a looping chest animation for
 * its key tier. Show logs each reward, registers dropped equipment, activates the tier's
 * animation, stores the list and opens the popup. The popup's show events then bind the scroll
 * view to that list and keep scrolling off while rows fade in. Its hide events unbind the list,
 * reset the scroll and clear the rows. The dismiss button reaches ButtonClick through Instance.
 */
using UnityEngine;

using Saga.Common;

using AE;

/// <summary>
/// Lottery popup loot.
/// </summary>
public class LotteryPopupLoot : MonoBehaviour
{
	#region UI Parts
	
	public AEScrollViewHandler scroll;
	public Transform top_anim;
	public SkeletonAnimation anim_bronze_sample;
	public SkeletonAnimation anim_silver_sample;
	public SkeletonAnimation anim_gold_sample;
	public SkeletonAnimation anim_diamond_sample;

	#endregion UI Parts

	static LotteryPopupLoot instance = null;
	
	SkeletonAnimation anim_bronze = null;
	SkeletonAnimation anim_silver = null;
	SkeletonAnimation anim_gold = null;
	SkeletonAnimation anim_diamond = null;

	InventoryItemInfoList items;

	MiscItemKeyType keyType;

	public AEPopup Pop { get; private set; }
	
	/// <summary>
	/// Loaded from the prefab on first access and parented under the camera's popups object; reused
	/// until destroyed.
	/// </summary>
	public static LotteryPopupLoot Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Instantiate(ResourcesLoader.Load<GameObject>("PopUp-LotteryLoot", ResourcesLoaderType.LoadablePrefabs)).GetComponent<LotteryPopupLoot>();
				instance.transform.parent = CameraManager.self.popups.transform;
				instance.transform.localPosition = Vector3.zero;
			}
			
			return instance;
		}
	}
	
	public static void Destroy()
	{
		if (instance != null)
		{
			GameObject.Destroy(instance.gameObject);
			instance = null;
		}
	}
	
	void Awake()
	{
		// Expects an AEPopup on the same object; its four events drive the rest of this class.
		Pop = GetComponent<AEPopup>();
		Pop.OnWillShow += OnWillShow;
		Pop.OnDidShow += OnDidShow;
		Pop.OnWillHide += OnWillHide;
		Pop.OnDidHide += OnDidHide;
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
	/// Row count for the scroll view; zero when no list has been given yet.
	/// </summary>
	int ItemsCount()
	{
		return (items != null ? items.Count : 0);
	}
	
	void SetItemAtRow(GameObject obj, int index)
	{
		obj.GetComponent<LotteryPopupLootItemUI>().SetItem(items[index], index);
	}
	
	void OnWillShow()
	{
		scroll.ScrollView.enabled = false;
	}

	void OnDidShow()
	{
		scroll.del_ItemsCount = ItemsCount;
		scroll.del_SetItemAtRow = SetItemAtRow;
		scroll.ReloadData();

		// Scrolling comes back after 0.3 s per row object, the same step LotteryPopupLootItemUI
		// uses to stagger its fade-ins; with 4 rows it waits 1.2 s. The count is of live row
		// components, not of rewards.
		AE.TweenEngine.Instance.InvokeDelayed(() => 
		                                      {
			scroll.ScrollView.enabled = true;
			return false;
		                                      }, 0.3f * LotteryPopupLootItemUI.items.Count);
	}
	
	void OnWillHide()
	{
		// Unbinds the delegates so the scroll view no longer reads this popup's list after it
		// hides.
		scroll.del_ItemsCount = null;
		scroll.del_SetItemAtRow = null;
	}
	
	void OnDidHide()
	{
		GetAnimForKey(keyType).gameObject.SetActive(false);
		scroll.SetScrollToItem(0);
		// Clearing the rows makes each one fade in again on the next show.
		LotteryPopupLootItemUI.ClearAll();
	}

	/// <summary>
	/// Logs each reward to analytics, using the currency amount for currency and itemCount
	/// otherwise; premium currency logs a second event, and equipment IDs are passed to
	/// NewEquipmentManager one at a time.
	/// </summary>
	void drop(InventoryItemInfoList items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			InventoryItemInfo item = items[i];

			if (item.itemType == RewardItemType.Currency)
			{
				GoogleAnaliticsComponent.Instance.LogEvent("drop", "treasury", item.itemID, item.currency.count);
			}
			else
			{
				GoogleAnaliticsComponent.Instance.LogEvent("drop", "treasury", item.itemID, item.itemCount);
			}

			switch (item.itemType)
			{
				case RewardItemType.Currency:
					switch (item.currency.currencyType)
					{
						case CurrencyType.Premium:
							GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "given", "faucet_drop_treasury", item.currency.count);
							break;
					}
					break;

				case RewardItemType.Equipment:
					NewEquipmentManager.Instance.AddEqupimentIDs(new string[]{ item.Id });
					break;
			}
		}
	}

	/// <summary>
	/// Same lazy per-tier creation as the chest overlay, but under top_anim, at a smaller scale,
	/// set to loop and left active; an unknown key yields null.
	/// </summary>
	SkeletonAnimation GetAnimForKey(MiscItemKeyType key)
	{
		switch (key)
		{
		case MiscItemKeyType.BronzeKey:
			if (anim_bronze == null)
			{
				anim_bronze = Instantiate(anim_bronze_sample);
				anim_bronze.transform.parent = top_anim;
				anim_bronze.transform.localPosition = new Vector3(0.0f, -4.25f, -0.01f);
				anim_bronze.transform.localScale = Vector3.one * 0.6f;
				anim_bronze.loop = true;
			}
			return anim_bronze;

		case MiscItemKeyType.SilverKey:
			if (anim_silver == null)
			{
				anim_silver = Instantiate(anim_silver_sample);
				anim_silver.transform.parent = top_anim;
				anim_silver.transform.localPosition = new Vector3(0.0f, -5.4f, -0.01f);
				anim_silver.transform.localScale = Vector3.one * 0.75f;
				anim_silver.loop = true;
			}
			return anim_silver;

		case MiscItemKeyType.GoldKey:
			if (anim_gold == null)
			{
				anim_gold = Instantiate(anim_gold_sample);
				anim_gold.transform.parent = top_anim;
				anim_gold.transform.localPosition = new Vector3(0.0f, -5.24f, -0.01f);
				anim_gold.transform.localScale = Vector3.one * 0.45f;
				anim_gold.loop = true;
			}
			return anim_gold;

		case MiscItemKeyType.DiamondKey:
			if (anim_diamond == null)
			{
				anim_diamond = Instantiate(anim_diamond_sample);
				anim_diamond.transform.parent = top_anim;
				anim_diamond.transform.localPosition = new Vector3(0.0f, -4.9f, -0.01f);
				anim_diamond.transform.localScale = Vector3.one * 0.56f;
				anim_diamond.loop = true;
			}
			return anim_diamond;
		}
		return null;
	}

	/// <summary>
	/// Show the specified items and key type.
	/// </summary>
	public void Show(InventoryItemInfoList items, MiscItemKeyType keyType)
	{
		// Rewards are logged and registered here, before the popup opens, so they are recorded
		// once per Show call.
		drop(items);

		GoogleAnaliticsComponent.Instance.LogEvent("treasury", "open_chest", keyType.ToString().ToLower(), 1);

		SkeletonAnimation anim = GetAnimForKey(keyType);
		anim.gameObject.SetActive(true);
		
		anim.AnimationName = "idle3";
		
		this.items = items;
		this.keyType = keyType;
		Pop.Show();
	}

	#region Button Callbacks

	public void ButtonClick(LotteryPopupLootButton.Action action)
	{
		switch (action)
		{
		case LotteryPopupLootButton.Action.DismissPopup:
			Pop.Hide();
			break;
		}
	}

	#endregion Button Callbacks
}
