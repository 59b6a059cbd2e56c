using AE;

public static class Ranking 
{
	public class Rank 
	{
		public Rank (int rank, int minLevel, int maxLevel, string title, string icon)
		{
			this.rank = rank;
			this.minLevel = minLevel;
			this.maxLevel = maxLevel;
			this.title = title;
			this.icon = icon;
		}
		
		public int	rank {get; private set;}
		public int 	minLevel {get; private set;}
		public int	maxLevel {get; private set;}
		public string title {get; private set;}
		public string icon {get; private set;}
		
		public bool ContainsLevel (int level)
		{
			return level >= minLevel && level <= maxLevel;
		}
	}
	
	private static Rank[] ranks = new Rank[] {
		new Rank(1, 1, 10, "txt_rank_01_nam", "rank_001"),
		new Rank(2, 11, 20, "txt_rank_02_nam", "rank_002"),
		new Rank(3, 21, 30, "txt_rank_03_nam", "rank_003"),
		new Rank(4, 31, 40, "txt_rank_04_nam", "rank_004"),
		new Rank(5, 41, 50, "txt_rank_05_nam", "rank_005"),
		new Rank(6, 51, 60, "txt_rank_06_nam", "rank_006"),
		new Rank(7, 61, 70, "txt_rank_07_nam", "rank_007"),
		new Rank(8, 71, 80, "txt_rank_08_nam", "rank_008"),
		new Rank(9, 81, 90, "txt_rank_09_nam", "rank_009"),
		new Rank(10, 91, 100, "txt_rank_10_nam", "rank_010"),
		new Rank(11, 101, 110, "txt_rank_11_nam", "rank_011"),
		new Rank(12, 111, 120, "txt_rank_12_nam", "rank_012"),
	};
	
	public static Rank CurrentRank
	{
		get
		{
			int rank = UserPrefs.HasKey(UserPrefsKey.key_rank) ? UserPrefs.GetIntByKey(UserPrefsKey.key_rank) : 1;
			for (int i=0; i<ranks.Length; ++i) 
			{
				if (ranks[i].rank == rank) 
				{
					return ranks[i];
				}
			}
			return null;
		}
	}
	
	public static bool RankChanged ()
	{
		int currentRank = FindRankForLevel(AETopMenu.self.Info.level);
		int rankOnPrefs = UserPrefs.GetIntByKey(UserPrefsKey.key_rank);
		Utils.printFormat("rank[{0}] for level[{1}] , current rank[{2}]", AETopMenu.self.Info.level, currentRank, rankOnPrefs);
		
		return currentRank != rankOnPrefs;
	}
	
	public static void UpdateRank ()
	{
		UserPrefs.SetIntWithKey(UserPrefsKey.key_rank, FindRankForLevel(AETopMenu.self.Info.level));
		#if UNITY_ANDROID || UNITY_EDITOR || UNITY_ANDROID
		GoogleAnaliticsComponent.Instance.LogEvent("rankup", "player", "rank_" + FindRankForLevel(AETopMenu.self.Info.level), 0);
		#endif
	}
	
	public static Rank RankByLevel (int level)
	{
		for (int i=0; i<ranks.Length; ++i) 
		{
			if ( ranks[i].ContainsLevel(level) ) 
			{
				return ranks[i];
			}
		}
		return null;
	}
	
	private static int FindRankForLevel (int level)
	{
		for (int i=0; i<ranks.Length; ++i) 
		{
			if (Mathg.Between(level, ranks[i].minLevel, ranks[i].maxLevel) ) 
			{
				return ranks[i].rank;
			}
		}
		return -1;
	}
}
