/// What a rewarded video gives (RewardingVideoItem.type, and the rvp field of a request that claims it)
public static class RewardingVideoType {
	public const int QuestDoubleReward = 1;	//double rewards of a quest
	public const int RestoreStamina = 2;	//a free stamina refill
	public const int IAPShopFreeGems = 3;	//free gems in the shop
}
