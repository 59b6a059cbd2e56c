/*
 * Fills an inventory slot with an icon, a count and a rarity color.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;

public class UIInventoryItemHelper : MonoBehaviour
{
		// REFERENCES
		public SpriteWithMask imageWithMask;
		public Image imageRarity;
		public Text textCount;

		// RARITY COLORS
		public Color[] rarityColors;

		/// <summary>
		/// The count text is blank for 0 or less. The rarity index is clamped, so rarity 7 with 5
		/// colors uses the last color, and rarityColors needs at least one entry.
		/// </summary>
		public void init(Sprite icon, int count, Rarity rarity)
		{
				imageWithMask.setSprites (icon);
				textCount.text = count > 0 ? count.ToString() : string.Empty;
				imageRarity.color = rarityColors[Mathf.Clamp((int)rarity,0,rarityColors.Length-1)];
		}

		public void init(Sprite icon, Sprite alpha, int count, Rarity rarity)
		{
				imageWithMask.setSprites (icon, alpha);
				textCount.text = count > 0 ? count.ToString() : string.Empty;
				imageRarity.color = rarityColors[Mathf.Clamp((int)rarity,0,rarityColors.Length-1)];
		}

		public void updateCount(int count)
		{
				textCount.text = count > 0 ? count.ToString() : string.Empty;
		}
}
