namespace AE
{
	/// What a completed quest can unlock (SceneMap), shown by UnlockHanlder and checked by the city and top menus.
	public enum AchievementIndex
	{
		None = 0,
		UnlockBlacksmith,
		UnlockLottery,
		UnlockTemple,
		UnlockTraining,
		UnlockMercenaries,
		UnlockMercenariesTier2,
		UnlockMercenariesTier3,
		UnlockVault,
		UnlockHeroes,
	}

	/// One unlock as UnlockHanlder shows it: its title and description ids, its icon and the npc that announces it.
	public class Achievement
	{
		public Achievement (AchievementIndex index, string titleID, string descID, string icon, string npcID)
		{
			this.index = (int)index;
			this.titleID = titleID;
			this.descID = descID;
			this.icon = icon;
			this.npcID = npcID;
		}

		public int index {get; private set;}
		public string titleID {get; private set;}
		public string descID {get; private set;}
		public string icon {get; private set;}
		public string npcID {get; private set;}
	}
}
