/*
 * Maps each of the four listed key types to its icon sprite name. Any other value returns null.
 */
using Saga.Common;

public static class KeyIcon
{
	public static string IconByMiscItemType (MiscItemKeyType key)
	{
		switch (key) {
			case MiscItemKeyType.KEY_BRONZE		: return "itm_icon_cons_key_bronze"; 
			case MiscItemKeyType.KEY_SILVER		: return "itm_icon_cons_key_silver";
			case MiscItemKeyType.KEY_GOLD		: return "itm_icon_cons_key_gold"  ;
			case MiscItemKeyType.KEY_CRYSTAL	: return "itm_icon_cons_key_crystal";
			default: return null;
		}
	}
}
