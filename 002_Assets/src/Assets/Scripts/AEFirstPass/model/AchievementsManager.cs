using System;
using UnityEngine;

namespace AE
{
	/// Keeps which achievements the player unlocked (SceneMap unlocks them after the quests that open them) and which
	/// of them were already animated (their lock opened on screen once, in the city or top menu). Both are kept in PlayerPrefs.
	public class AchievementsManager
	{
		static AchievementsManager instance;

		public static AchievementsManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AchievementsManager();
				}
				return instance;
			}
		}

		private static Achievement[] achievements = new Achievement[] {
			new Achievement(AchievementIndex.UnlockBlacksmith, "txt_unlock_blacksmith_nam", "txt_unlock_blacksmith_desc", "a109", "npc_blacksmith"),
			new Achievement(AchievementIndex.UnlockLottery, "txt_unlock_lottery_nam", "txt_unlock_lottery_desc", "a164", "npc_lottery"),
			new Achievement(AchievementIndex.UnlockTemple, "txt_unlock_temple_nam", "txt_unlock_temple_desc", "a125", "npc_temple"),
			new Achievement(AchievementIndex.UnlockTraining, "txt_unlock_training_nam", "txt_unlock_training_desc", "a108", "npc_training"),
			new Achievement(AchievementIndex.UnlockMercenaries, "txt_unlock_mercs_nam", "txt_unlock_mercs_desc", "a139", "npc_mercs"),
			new Achievement(AchievementIndex.UnlockMercenariesTier2, "txt_unlock_mercs_tier2_nam", "txt_unlock_mercs_tier2_desc", "a139", "npc_mercs"),
			new Achievement(AchievementIndex.UnlockMercenariesTier3, "txt_unlock_mercs_tier3_nam", "txt_unlock_mercs_tier3_desc", "a139", "npc_mercs"),
			new Achievement(AchievementIndex.UnlockVault, "txt_unlock_vault_nam", "txt_unlock_vault_desc", "a030", "npc_vault"),
			new Achievement(AchievementIndex.UnlockHeroes, "txt_unlock_heroes_nam", "txt_unlock_heroes_desc", "a106", "npc_heroes"),
		};

		/// the locked rooms of the city popup (MapCityPopup), whose lock opens there
		private static AchievementIndex[] cityScreens = new AchievementIndex[] {
			AchievementIndex.UnlockBlacksmith,
			AchievementIndex.UnlockTemple,
			AchievementIndex.UnlockTraining,
			AchievementIndex.UnlockVault,
		};

		public Achievement this[AchievementIndex index]
		{
			get
			{
				return Array.Find(achievements, (Achievement obj) => { return obj.index == (int)index; });
			}
		}

		/// true when a city room was unlocked but its lock has not opened on screen yet
		public bool HasAnyNonAnimatedCityScreens
		{
			get
			{
				for (int i = 0; i < cityScreens.Length; ++i)
				{
					if (IsUnlocked(cityScreens[i]) && !IsAnimated(cityScreens[i]))
						return true;
				}
				return false;
			}
		}

		/// AchievementIndex.None stands for "nothing to unlock", so it is always unlocked
		public bool IsUnlocked(AchievementIndex index)
		{
			return index == AchievementIndex.None || PlayerPrefs.GetInt(UnlockedKey(index), 0) != 0;
		}

		public void MarkAsUnlocked(AchievementIndex index)
		{
			PlayerPrefs.SetInt(UnlockedKey(index), 1);
			PlayerPrefs.Save();
		}

		public bool IsAnimated(AchievementIndex index)
		{
			return PlayerPrefs.GetInt(AnimatedKey(index), 0) != 0;
		}

		public void MarkAsAnimated(AchievementIndex index)
		{
			PlayerPrefs.SetInt(AnimatedKey(index), 1);
			PlayerPrefs.Save();
		}

		static string UnlockedKey(AchievementIndex index)
		{
			return "achievement_unlocked_" + index;
		}

		static string AnimatedKey(AchievementIndex index)
		{
			return "achievement_animated_" + index;
		}
	}
}
