/*
 * Maps an item rarity to a sprite name through the indexer and to a display color through
 * GetColor. The color is built from 0–255 channel values by Mathg.ColorIntToFloat. Values outside
 * the four listed rarities give "unknown" and Color.clear.
 */
using AE;
using Saga.Common;

public class ItemRarity
{
	public string this[Saga.Common.Rarity rarity]
	{
		get
		{
			switch (rarity) {
				case Saga.Common.Rarity.COMMON	   : return "a068"; 
				case Saga.Common.Rarity.UNCOMMON   : return "a069";
				case Saga.Common.Rarity.RARE       : return "a067";
				case Saga.Common.Rarity.SUPERRARE  : return "a066";
				default: return "unknown";
			}
		}
	}
	
	public UnityEngine.Color GetColor (Saga.Common.Rarity rarity)
	{
		switch (rarity) {
			case Saga.Common.Rarity.COMMON	   : return Mathg.ColorIntToFloat(151, 247, 7); 
			case Saga.Common.Rarity.UNCOMMON   : return Mathg.ColorIntToFloat(29 , 199, 250);
			case Saga.Common.Rarity.RARE       : return Mathg.ColorIntToFloat(252, 100, 241);
			case Saga.Common.Rarity.SUPERRARE  : return Mathg.ColorIntToFloat(255, 212, 5);
			default: return UnityEngine.Color.clear;
		}
	}
}
