/*
 * Keeps a static, app-wide cache of the player's server state: status bar, inventory, units,
 * squad, vault, map, revive, goblin chest and reward-video timers. It fills that cache by queueing
 * work on the shared UnifiedRequest batch. Init queues a base set of requests, adds map, chest,
 * timer, rank and temple requests once the tutorial has reached the map step, then sends the batch
 * and copies the results into the fields inside the callback. The AppendRequest* methods only
 * queue a request and register an OnComplete handler that stores the response; none of them calls
 * Send. Some getters reshape the cache on every read.
 */
using System;
using UnityEngine;
using ALTEVEL;
using Saga;
using Saga.Database;
using Saga.Database.Entities;

namespace AE
{
	public static class PlayerData
	{
		/// <summary>
		/// Set only in Init's callback; AppendRequestStamina later overwrites just its
		/// StaminaCurrent.
		/// </summary>
		static RequestStatusBarInfo.RequestStatusBarInfoResult _StatusBarInfo;
		public static RequestStatusBarInfo.RequestStatusBarInfoResult StatusBarInfo {
			get {
				return _StatusBarInfo;
			}
		}

		static RequestPlayerInventory.PlayerInventoryResult _Inventory;
		public static RequestPlayerInventory.PlayerInventoryResult Inventory {
			get {
                // Prunes zero-count entries from the stored list itself, not a copy, so every
                // holder of this list sees the removal.
                _Inventory.items.RemoveAll(obj => obj.itemCount == 0);
				return _Inventory;
			}
		}

		static RequestPlayerParty.PlayerPartyResult _Squad;
		public static RequestPlayerParty.PlayerPartyResult Squad {
			get {
                // Rebuilt on each read from PlayerUnits, which replaces whatever unit list the
                // party response held. Each unit whose Slot is not None is kept, in PlayerUnits
                // order; for example, 5 units with 3 in slots give 3.
                _Squad.units = new UnitInfoList();
                for (int i = 0; i < _PlayerUnits.units.Count; i++) {
                    if (_PlayerUnits.units[i].Slot != UnitInfo.SlotOptions.None) {
                        _Squad.units.Add(_PlayerUnits.units[i]);
                    }
                }
				return _Squad;
			}
		}

		static RequestPlayerUnits.PlayerUnitsResult _PlayerUnits;
		public static RequestPlayerUnits.PlayerUnitsResult PlayerUnits {
			get {
				return _PlayerUnits;
			}
		}

		static RequestVaultItems.Data _VaultItems;
		public static RequestVaultItems.Data VaultItems {
			get {
                // Same in-place pruning of zero-count items as Inventory.
                _VaultItems.items.RemoveAll(obj => obj.itemCount == 0);
				return _VaultItems;
			}
		}

		static RequestMapInfo.RequestMapInfoResult _MapInfo;
		public static RequestMapInfo.RequestMapInfoResult MapInfo {
			get {
				return _MapInfo;
			}
		}

        static MapChaptersResponse _MapChapters;
        public static MapChaptersResponse MapChapters {
            get {
                return _MapChapters;
            }
        }

        /// <summary>
        /// Starts non-null so Revive can be read before any response, and map responses without
        /// revive data keep the previous value.
        /// </summary>
        static ReviveResponse _Revive = new ReviveResponse();
        public static ReviveResponse Revive {
            get {
                return _Revive;
            }
        }

        /// <summary>
        /// Init clears this to null.
        /// </summary>
        public static EnterQuestData LastQuestData { get; set; }

        public static GoblinChestResponce GoblinChest { get; private set; }

        public static RewardingVideoItemList RewardingVideoList { get; private set; }

		public static bool Initialized { get; private set; }

		/// <summary>
		/// Set when an inventory request is queued and cleared in that request's completion
		/// handler, so repeated calls before the response queue only one request.
		/// </summary>
		static bool waitFreshInventory = false;

		public static void Init ()
		{
            // Stays false until the Send callback below has stored every part.
            Initialized = false;
            RewardingVideoList = new RewardingVideoItemList();
			UnifiedRequest.Instance.AppendInputField (InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString ());
            UnifiedRequest.Instance.AppendRequest(RequestMode.StatusBarInfo,
                                                  RequestMode.PlayerInventory,
                                                  RequestMode.PlayerParty,
                                                  RequestMode.PlayerUnits);

            // Before the CONTROLLER_MAP tutorial step, only status bar, inventory, party and units
            // are requested.
            if (TutorialManager.Instance.CurrentStep >= TutorialManager.TutorialKey.CONTROLLER_MAP) {
                // Passing true keeps ReviveUnits out of this initial batch.
                AppendRequestMapData(true);
                AppendRequestGoblinChest();
                UnifiedRequest.Instance.AppendRequest(RequestMode.RewardVideoTimers);
                UnifiedRequest.Instance.AppendRequest(RequestMode.UpdateRank);
                UnifiedRequest.Instance.AppendRequest(RequestMode.TempleItems);
            }

			// Clears only the Cache bit of the shared request options; other flags stay as they
			// were.
			UnifiedRequest.Instance.Options &= ~SagaRequest.Options.Cache;
			// GoblinChest and RewardingVideoList keep their old values when the response lacks
			// them. Stamina display and unit equipment are updated next, and Initialized is set
			// last.
			UnifiedRequest.Instance.Send (data =>
            {
                _StatusBarInfo = data.StatusBarInfo;
                _MapInfo = MapInfo;
                _MapChapters = MapChapters;
				_Inventory = data.Inventory;
				_Squad = data.Squad;
				_PlayerUnits = data.PlayerUnits;
				_VaultItems = data.VaultItems;
                if (data.GoblinChest != null)
                    GoblinChest = data.GoblinChest;
                if (data.RewardingVideoTimers != null)
                    RewardingVideoList = data.RewardingVideoTimers;
                Utils.print("Goblin Chest : " + GoblinChest);
				AETopMenu.UpdateStaminaManager (_StatusBarInfo.StaminaCurrent);
				// Squad is rebuilt here from the _PlayerUnits just assigned, so that assignment
				// has to come before this line.
				Utils.SetUnitsEquipment (Squad.units, _Inventory.items);
                SceneTemple.dataTemple = data.TempleItems;
                SceneTraining.data = data.TrainingItems;
                Initialized = true;
			});
            // Runs as soon as Send returns, not inside the callback.
            LastQuestData = null;
		}

        /// <summary>
        /// onInit true leaves out ReviveUnits. The country code falls back to "XX" when PlayerPrefs
        /// has no CountryCode key.
        /// </summary>
        public static void AppendRequestMapData(bool onInit = false) {
            UnifiedRequest.Instance.AppendRequest(RequestMode.MapChapters, 
                                                  RequestMode.MapInfo);
            if (!onInit) UnifiedRequest.Instance.AppendRequest(RequestMode.ReviveUnits);
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendInputField(InputParam.CountryCode, PlayerPrefs.HasKey("CountryCode") ? PlayerPrefs.GetString("CountryCode") : "XX");
            UnifiedRequest.Instance.OnComplete(data => { 
                _MapInfo = data.MapInfo; 
                _MapChapters = data.MapChapters;
                if (data.Revive != null)
                    _Revive = data.Revive;
            });
        }

        /// <summary>
        /// Updates only the stamina value inside the cached status bar, then refreshes the top-menu
        /// stamina display.
        /// </summary>
        public static void AppendRequestStamina() {
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendRequest(RequestMode.GetStamina);
            UnifiedRequest.Instance.OnComplete(data => {
                _StatusBarInfo.StaminaCurrent = data.Stamina.staminaCurrent;
                AETopMenu.UpdateStaminaManager(_StatusBarInfo.StaminaCurrent);
            });
        }

        /// <summary>
        /// With the default ifNull true, nothing is queued once vault items are cached. Pass false
        /// to force a refetch.
        /// </summary>
        public static void AppendRequestVaultItems(bool ifNull = true) {
            if (ifNull && _VaultItems != null)
                return;
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendRequest(RequestMode.VaultItems);
            UnifiedRequest.Instance.OnComplete (data =>
            {
                _VaultItems = data.VaultItems;
            });
        }

		/// <summary>
		/// claim is sent as the GoblinChestClaim input. The handler stores the response's chest
		/// even when it is null, unlike Init.
		/// </summary>
		public static void AppendRequestGoblinChest (bool claim = false)
        {
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendInputField(InputParam.GoblinChestClaim, claim);
            UnifiedRequest.Instance.AppendRequest(RequestMode.GoblinChest);
			UnifiedRequest.Instance.OnComplete (data =>
            {
                GoblinChest = data.GoblinChest;
            });
		}

		public static void AppendRequestInventory ()
		{
			if (waitFreshInventory)
				return;
			waitFreshInventory = true;
			UnifiedRequest.Instance.AppendInputField (InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString ());
            UnifiedRequest.Instance.AppendRequest(RequestMode.PlayerInventory);
			UnifiedRequest.Instance.OnComplete (data =>
            {
                _Inventory = data.Inventory;
				waitFreshInventory = false;
			});            
		}

        public static void AppendRequestRewardVideoTimers()
        {
            UnifiedRequest.Instance.AppendInputField (InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString ());
            UnifiedRequest.Instance.AppendRequest(RequestMode.RewardVideoTimers);
            UnifiedRequest.Instance.OnComplete (data =>
            {
                RewardingVideoList = data.RewardingVideoTimers;
                Utils.print("Rewarding Video : " + RewardingVideoList);
            });       
        }

		public static void AppendRequestReviveUnits()
		{
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendRequest(RequestMode.ReviveUnits);
            UnifiedRequest.Instance.OnComplete (data =>
            {
                _Revive = data.Revive;
            });    
		}

		/// <summary>
		/// For each pair, the first inventory item whose itemID equals sharedID gets uniqueID as
		/// its Id. Pairs with no matching item are skipped.
		/// </summary>
		public static void Inventory_RefreshBreakEssencesID (Shared_Unique_IDList list)
		{
			for (int i = 0; i < list.Count; i++) {
				Shared_Unique_ID suid = list[i];
				var item = _Inventory.items.Find (obj => obj.itemID.Equals (suid.sharedID));
				if (item != null) {
					item.Id = suid.uniqueID;
				}
			}
		}

		/// <summary>
		/// Every unit whose Slot is None has each equipped entry cleared: ItemID becomes null and
		/// Actions becomes an empty list.
		/// </summary>
		public static void Tavern_SquadUpdate (UnitRefList uSlots)
		{
			for (int i = 0; i < _PlayerUnits.units.Count; i++) {
				var unit = _PlayerUnits.units [i];
				if (unit.Slot == UnitInfo.SlotOptions.None) {
					var equips = unit.EquippedItems;
					for (int j = 0; j < equips.Count; j++) {
						equips [j].ItemID = null;
						equips [j].Actions = new ActionList ();
					}
				}
			}
		}

		/// <summary>
		/// Assigns uniqueID to the first unit whose CharacterID equals each pair's sharedID.
		/// </summary>
		public static void Mercenaries_UpdateUnitsIDs (Shared_Unique_IDList mercs)
		{
			for (int i = 0; i < mercs.Count; i++) {
				var merc = _PlayerUnits.units.Find (obj => obj.CharacterID.Equals (mercs [i].sharedID));
				merc.UnitID = mercs [i].uniqueID;
			}
		}

		/// <summary>
		/// Returns one entry per R.essence_ids element, in that order, with count 0 when the
		/// inventory lacks it. With ids [a, b] and three of b, the result is (a, 0), (b, 3).
		/// </summary>
		public static MaterialIDCountList EssencesCount ()
		{
			MaterialIDCountList list = new MaterialIDCountList ();
			for (int i = 0; i < R.essence_ids.Length; i++) {
				var item = _Inventory.items.Find (obj => obj.itemID.Equals (R.essence_ids [i]));
				list.Add (new MaterialIDCount (R.essence_ids [i], item == null ? 0 : item.itemCount));
			}
			return list;
		}

        public static void ReviveUnits ()
        {
            Utils.SquadHeal(PlayerUnits.units);
        }

        /// <summary>
        /// Starts at 1, so an empty unit list returns 1. Levels 3, 7, 5 return 7.
        /// </summary>
        public static int HighestUnitLevel ()
        {
            int highest = 1;
            for (int i = 0; i < _PlayerUnits.units.Count; i++) {
                if(_PlayerUnits.units[i].Level > highest)
                {
                    highest = _PlayerUnits.units[i].Level;
                }

            }
            return highest;
        }


        /// <summary>
        /// True only when every tier from 1 to 4 has at least 8 units and no unit has CharacterID
        /// "char_t5_unic". A tier with 7 units returns false at once.
        /// </summary>
        public static bool MustGiveUnicorn()
        {
            for (int i = 1; i <= 4; i++)
            {
                if (_PlayerUnits.units.FindAll(ui => (int)ui.Tier == i).Count < 8)
                    return false;
            }
            if (_PlayerUnits.units.Find(ui => ui.CharacterID.Equals("char_t5_unic")) != null)
                return false;


            return true;

        }


    }
}
