/*
 * Runs a chest's loot animation in the object's local space. Icons from a reused pool jump up from
 * the chest in a fan, then each flies to the inventory button, one after another. When all have
 * landed, they are hidden and LootPopup lists the items.
 */
using System.Collections.Generic;
using UnityEngine;
using AE;

/// Shows what a chest of a quest floor held (SceneAdventures.ShowChestContent): the item icons spring out of the chest
/// and fly to the inventory button of the fast menu, then the loot popup lists the items.
public class AdventureChestControl : MonoBehaviour
{
	public SpriteRenderer iconSample;

	static readonly float jumpTime = 0.4f;
	static readonly float flyTime = 0.5f;
	static readonly float itemDelay = 0.1f;
	static readonly float itemSpacing = 1.2f;
	static readonly float jumpHeight = 2f;

	List<SpriteRenderer> icons = new List<SpriteRenderer>();

	void Awake()
	{
		iconSample.gameObject.SetActive(false);
	}

	public void ShowItems(Vector3 chestPosWorld, InventoryItemInfoList items)
	{
		// The start is pulled 3 units along -forward from the chest.
		Vector3 start = transform.InverseTransformPoint(chestPosWorld - Vector3.forward * 3f);
		Vector3 target = transform.InverseTransformPoint(FastMenuButton.GetByAction(FastMenuButton.Action.Inventory).transform.position);
		// The target is given the start's depth so the flight keeps one plane.
		target.z = start.z;

		for (int i = 0; i < items.Count; i++)
		{
			// The pool grows only when a list is longer than any shown before; icons are reused
			// after that.
			if (i == icons.Count)
			{
				SpriteRenderer sr = (SpriteRenderer)Instantiate(iconSample);
				sr.transform.parent = transform;
				icons.Add(sr);
			}

			SpriteRenderer icon = icons[i];
			Utils.SetSplitSprite(icon, Utils.GetSpriteIconByItemType(items[i]));
			icon.transform.localPosition = start;
			icon.gameObject.SetActive(true);

			// The icons fan out around the centre: with 3 items the x offsets are -1.2, 0 and 1.2.
			Vector3 top = start + new Vector3((i - (items.Count - 1) * 0.5f) * itemSpacing, jumpHeight, 0f);
			Tween.Create(icon.transform, TweenParam.Position, jumpTime).Range(start, top).LerpMode(TweenMode.SlowEnd).Start();
			Tween.Create(icon.transform, TweenParam.Position, flyTime).Range(top, target).LerpMode(TweenMode.SlowStart).Delayed(jumpTime + i * itemDelay).Start();
		}

		// For 3 items the popup waits 0.4+0.5+0.3 = 1.2 s, just after the last icon lands at
		// 0.4+0.2+0.5 = 1.1 s.
		TweenEngine.Instance.InvokeDelayed(() =>
		{
			for (int i = 0; i < icons.Count; i++)
				icons[i].gameObject.SetActive(false);

			LootPopup.self.Show(items);
			return false;
		}, jumpTime + flyTime + items.Count * itemDelay);
	}
}
