/*
 * Static helpers for a Unity game: they format times, numbers and colors as text, update inventory
 * lists and unit state, find item icons, measure and walk transform hierarchies, fade and tint UI
 * components, and move between scenes. Many helpers are built on IterateChildren, which visits
 * every descendant of a transform depth-first and passes each one to a callback; bounds, layers,
 * fades and component searches all use it. The scene helpers share the static sceneBackStack list.
 * LoadLevelAsync pushes the scene being left, and LoadLastLevel pops it. Both switch chambers
 * inside the current scene when both scenes are merged, and otherwise load a full scene through
 * SceneManager. AnimateLabelNumberText stores its per-frame closure in the shared loop field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Saga.Common;
using Saga.Database.Entities;

namespace AE
{
	public static class Utils
	{
		/// <summary>
		/// Holds the counter closure built by the most recent AnimateLabelNumberText call; each
		/// call overwrites it before handing the new closure to TweenEngine.
		/// </summary>
		private static boolDel loop;
		
		public static readonly float mapTooltipScale = .755f;
		
		#region DEBUGGING
		/// <summary>
		/// Logs only in development builds; msg must not be null because ToString is called on it
		/// before logging.
		/// </summary>
		public static void print(object msg) 
		{
			if (Debug.isDebugBuild) Debug.Log(msg.ToString());
		}
		
		/// <summary>
		/// Same development-build gate as print, with format substitution done by Debug.LogFormat.
		/// </summary>
		public static void printFormat(string msg, params object[] objs)
		{
			if (Debug.isDebugBuild) Debug.LogFormat(msg, objs);
		}
		
		/// <summary>
		/// Clears the sprite of every SpriteRenderer below the object named "ROOT", skipping
		/// renderers tagged none_nullable_sprite_renderer, then logs how many were cleared and how
		/// long it took. ROOT itself is not visited because IterateChildren calls back only for
		/// descendants, and a GameObject named ROOT must exist or the transform access fails.
		/// </summary>
		public static void NullifySpriteRenderers()
		{
			// Miliseconds is wall-clock milliseconds, so the difference logged below is the
			// elapsed time of the walk.
			long before = Miliseconds;
			int count = 0;
			IterateChildren(GameObject.Find("ROOT").transform, t => {
				var sr = t.GetComponent<SpriteRenderer>();
				if (sr && sr.tag != null && !sr.gameObject.CompareTag("none_nullable_sprite_renderer"))
				{ sr.sprite = null; count++; }
			});
			print("SPRITE RENDERERS COUNT : "+ count + " time["+(Miliseconds-before)+" ms]");
		}
		#endregion

		/// <summary>
		/// Splits seconds into hours, minutes and seconds, each padded to at least two digits.
		/// Example: 3725 gives hour 1, min (3725-3600)/60 = 2, sec 5, so the result is "01:02:05".
		/// Hours do not wrap at 24, so 90000 gives "25:00:00".
		/// </summary>
		public static string StringTimeFromSeconds(int seconds)
		{
			int hour = seconds/3600;
			int min = (seconds-hour*3600)/60;
			int sec = seconds-hour*3600-min*60;
			
			string hourStr = hour < 10 ? "0"+hour : hour.ToString();
			string minStr = min < 10 ? "0"+min : min.ToString();
			string secStr = sec < 10 ? "0"+sec : sec.ToString();
			
			// ReplaceStrings fills {0}, {1} and {2} with the padded parts.
			return ReplaceStrings("{0}:{1}:{2}", hourStr, minStr, secStr);
		}
		
		/// <summary>
		/// A delay of zero or less applies the change at once. Otherwise the change runs in a
		/// delayed callback that returns false, the same value AnimateLabelNumberText's loop
		/// returns when it has finished.
		/// </summary>
		public static void ToogleGameObjectActive(GameObject go, bool active, float delay)
		{
			if (delay <= .0f) go.SetActive(active);
			else TweenEngine.Instance.InvokeDelayed(() => { go.SetActive(active); return false; }, delay);
		}
		
		public static void SquadHeal(UnitInfoList units)
		{ for (int i = 0; i < units.Count; i++) UnitHeal(units[i]); } 

		/// <summary>
		/// Marks the unit alive and removes every stat entry of kind STATUS, leaving all other
		/// stats unchanged.
		/// </summary>
		public static void UnitHeal(UnitInfo ui)
		{ 
			ui.IsAlive = true;
			// Walks backwards so that RemoveAt does not shift entries that have not yet been
			// checked.
			for (int ss = ui.Stats.Count-1; ss >= 0; ss--)
				if (ui.Stats[ss].Stat == Saga.Common.SkillStats.STATUS)
					ui.Stats.RemoveAt(ss);
		}
		
		/// <summary>
		/// Counts inventory entries for display. For equipment, the entry adds its itemCount minus
		/// the copies equipped by the given units, and never less than zero. Blueprint, consumable
		/// and essence entries add one each, whatever their stack size. Other types add nothing. A
		/// null list gives 0. Example: equipment with itemCount 3, equipped by two units, adds 1.
		/// </summary>
		public static int InventoryItemsCount(InventoryItemInfoList items, UnitInfoList units = null)
		{
			if (items == null) return 0;
			
			int count = 0;
			for (int i = 0; i < items.Count; i++)
			{
				InventoryItemInfo item = items[i];
				switch (item.itemType)
				{
				case RewardItemType.EQUIPMENT:
					int itemUsedCount = 0;
					// Without a unit list, no equipped copies are subtracted, so the whole
					// itemCount is counted.
					if (units != null)
					{
						for (int u = 0; u < units.Count; u++) 
						{
							EquippmentInfoList equipped = units[u].EquippedItems;
							// Equipped entries are matched against the inventory item's Id, not
							// its itemID.
							for (int e = 0; e < equipped.Count; e++)
							{ if (item.Id.Equals(equipped[e].ItemID)) itemUsedCount++; }
						}
					}
					
					// The clamp keeps a stack with more equipped copies than owned ones from
					// lowering the total.
					count += Mathf.Clamp(item.itemCount-itemUsedCount, 0, int.MaxValue);
					break;
				case RewardItemType.BLUEPRINT:
				case RewardItemType.CONSUMABLES:
				case RewardItemType.ESSENCE:
					count++;
					break;
				default:
					break;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Converts each sale entry, in order, into an ItemIDCount that keeps its item id, count
		/// and vault flag.
		/// </summary>
		public static ItemIDCountList GetSoldItems(InventoryItemSellInfoList sold)
		{
			ItemIDCountList items = new ItemIDCountList();
			for (int i = 0; i < sold.Count; i++)
			{ items.Add(new ItemIDCount(sold[i].itemId, sold[i].count, sold[i].inVault)); }
			return items;
		}
		
		/// <summary>
		/// Max HP is base HP rounded up. Current HP is actual HP rounded up and capped at that max.
		/// Example: base 99.2 and actual 120.5 give max 100 and current 100.
		/// </summary>
		public static void CalcUnitHP(BattleSlotBase bsb, out int hp_cur, out int hp_max)
		{ 
			hp_max = Mathf.CeilToInt(bsb.statsBase.HP); 
			hp_cur = Mathf.Min(hp_max, Mathf.CeilToInt(bsb.statsActual.HP)); 
		} 
		
		/// <summary>
		/// Assigns the named layer to trans and to every descendant; the root has to be set
		/// separately because IterateChildren skips it.
		/// </summary>
		public static void SetLayerRecursive(Transform trans, string layer)
		{
			trans.gameObject.layer = LayerMask.NameToLayer(layer);
			IterateChildren(trans, t => t.gameObject.layer = LayerMask.NameToLayer(layer));
		}
		
		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the object is hidden when the rarity is NONE
		/// or the type is not equipment, blueprint or potion. Otherwise it is shown with the sprite
		/// named in R.RarityString.
		/// </summary>
		public static void SetRarity(this tk2dBaseSprite sprite, RewardItemType itemType, Rarity rarity)
		{
			if (rarity == Rarity.NONE || 
			    itemType != RewardItemType.EQUIPMENT && itemType != RewardItemType.BLUEPRINT &&
			    itemType != RewardItemType.POTION) 
			{ sprite.gameObject.SetActive(false); return;}
			
			sprite.gameObject.SetActive(true);
			sprite.SetSprite(R.RarityString[rarity]);
		}
		
		/// <summary>
		/// Uses the same gate as SetRarity but leaves potions out, and tints the sprite with the
		/// rarity color instead of swapping the sprite.
		/// </summary>
		public static void SetRarityColor(tk2dBaseSprite sprite, RewardItemType itemType, Rarity rarity)
		{
			if (rarity == Rarity.NONE || 
			    itemType != RewardItemType.EQUIPMENT && itemType != RewardItemType.BLUEPRINT)
			{ sprite.gameObject.SetActive(false); return; }
			
			sprite.gameObject.SetActive(true);
			sprite.color = R.RarityString.GetColor(rarity);
		}
		
		/// <summary>
		/// Maps a gem count to a bucket label. Each lower bound is inclusive and each upper bound
		/// exclusive, so 10 gives "10-50" and 999999 gives "100000-1000000". Negative counts fall
		/// into "0-10".
		/// </summary>
		public static string GemsBucket(int gemsCount)
		{
			if (gemsCount < 10)
				return "0-10";
			if (gemsCount < 50)
				return "10-50";
			if (gemsCount < 100)
				return "50-100";
			if (gemsCount < 500)
				return "100-500";
			if (gemsCount < 1000)
				return "500-1000";
			if (gemsCount < 10000)
				return "1000-10000";
			if (gemsCount < 100000)
				return "10000-100000";
			if (gemsCount < 1000000)
				return "100000-1000000";
			return ">1000000";
		}
		
		/// <summary>
		/// Returns a position according to iniPos
		/// and bounding extents in X axis depending in sprite name.
		/// </summary>
		/// <param name="sr">Sprite renderer.</param>
		public static Vector3 CalcNPCPosition(SpriteRenderer sr, Vector3 iniPos)
		{
			// Offsets iniPos by the renderer's world-space half-size in X and Y; z is zeroed so
			// depth does not change. A sprite name containing "right", in any case, flips the X
			// offset to the other side. With no renderer or sprite the result is Vector3.zero, not
			// iniPos.
			if (sr != null && sr.sprite != null)
			{
				Vector3 vExtends = sr.bounds.extents;
				vExtends.z = 0f;
				if (sr.sprite.name.ToLower().Contains("right")) vExtends.x *= -1f;
				return iniPos + vExtends;
			}
			return Vector3.zero;
		}
		
		/// <summary>
		/// Materials searched by FindSplitMaterialByMainTexture, which returns the first one whose
		/// mainTexture matches, or null.
		/// </summary>
		private static List<Material> splitSpriteMats = new List<Material>();
		
		private static Material FindSplitMaterialByMainTexture(Texture mainTex)
		{
			for (int i = 0; i < splitSpriteMats.Count; i++)
			{ if (splitSpriteMats[i].mainTexture == mainTex) return splitSpriteMats[i]; }
			return null;
		}
		
		/// <summary>
		/// The rgb sprite replaces the current one only when it is present. The material's
		/// _AlphaTex is always set, and it is set to null when the split has no alpha sprite.
		/// </summary>
		public static void SetSplitSprite(Image sr, SpriteSplit ss)
		{
			if (sr != null)
			{
				if (ss.rgb != null) sr.sprite = ss.rgb;
				sr.material.SetTexture("_AlphaTex", ss.a != null ? ss.a.texture : null);
			}
		}
		
		/// <summary>
		/// Renderer.material gives this renderer its own material instance, so setting _AlphaTex
		/// here does not change other renderers that share the original material.
		/// </summary>
		public static void SetSplitSprite(this SpriteRenderer sr, SpriteSplit ss)
		{
			if (sr != null)
			{
				if (ss.rgb != null) sr.sprite = ss.rgb;
				sr.material.SetTexture("_AlphaTex", ss.a != null ? ss.a.texture : null);
			}
		}
		
		public static void InventoryItemsAdd(InventoryItemInfoList list, InventoryItemInfoList addList)
		{ for (int i = 0; i < addList.Count; i++) InventoryItemsAdd(list, addList[i]); }
		
		/// <summary>
		/// Only equipment, consumables, essences and blueprints are stored; other types are
		/// ignored. Equipment is always added as a separate entry. Stackable types are merged into
		/// an existing entry with the same itemID by adding counts, and are added as new entries
		/// only when no entry matches.
		/// </summary>
		public static void InventoryItemsAdd(InventoryItemInfoList list, InventoryItemInfo item)
		{
			if (item.itemType != RewardItemType.EQUIPMENT &&
			    item.itemType != RewardItemType.CONSUMABLES &&
			    item.itemType != RewardItemType.ESSENCE &&
			    item.itemType != RewardItemType.BLUEPRINT) { return; }
			
			InventoryItemInfo found = list.Find(obj => obj.itemID.Equals(item.itemID));
			if (item.itemType == RewardItemType.EQUIPMENT || found == null) 
			{ list.Add(item); return; }
			found.itemCount += item.itemCount;
		}
		
		/// <summary>
		/// For each entry to remove: equipment, or an entry with no match, is removed as the found
		/// object. A stack whose count equals the amount removed is dropped. Any other stack is
		/// reduced. Example: a stack of 5 with 2 removed keeps 3.
		/// </summary>
		public static void InventoryItemsRemove(InventoryItemInfoList list, InventoryItemInfoList remList)
		{
			for (int i = 0; i < remList.Count; i++)
			{
				InventoryItemInfo remItem 	= remList[i];
				InventoryItemInfo found 	= list.Find(obj => obj.itemID.Equals(remItem.itemID));
				if (remItem.itemType == RewardItemType.EQUIPMENT || found == null)
				{ list.Remove(found); continue; }
				if (found.itemCount == remItem.itemCount) { list.Remove(found); continue; }
				found.itemCount -= remItem.itemCount;
			}
		}
		
		/// <summary>
		/// Keys are itemIDs and values are amounts to remove. Unknown ids are skipped, and
		/// equipment is not treated differently from other types here.
		/// </summary>
		public static void InventoryItemsRemove(InventoryItemInfoList list, Dictionary<string, int> remList)
		{
			foreach (KeyValuePair<string, int> kvp in remList)
			{
				InventoryItemInfo found = list.Find(obj => obj.itemID.Equals(kvp.Key));
				if (found == null) continue;
				if (found.itemCount == kvp.Value) { list.Remove(found); continue; }
				found.itemCount -= kvp.Value;
			}
		}
		
		/// <summary>
		/// While the text is longer than six characters, drops the last three digits and appends
		/// one 'k'; digits are cut, not rounded. Example: 12345678 becomes "12345k", and 1234567
		/// becomes "1234k". A minus sign counts toward the length.
		/// </summary>
		public static string ShortNumber(int val)
		{
			string strVal = val.ToString();
			StringBuilder sb = new StringBuilder();
			while (strVal.Length > 6)
			{ sb.Append('k'); strVal = strVal.Substring(0, strVal.Length-3); }
			sb.Insert(0, strVal);
			return sb.ToString();
		}
		
		/// <summary>
		/// Collects component T from every descendant of root in depth-first order; root's own
		/// component is not included.
		/// </summary>
		public static T[] FindObjectsOfType<T>(Transform root)
		{
			List<T> list = new List<T>();
			IterateChildren(root, t => { T comp = t.GetComponent<T>(); if (comp != null) list.Add(comp); });
			return list.ToArray();
		}
		
		#region ANIMATIONS
		/// <summary>
		/// Schedules all tweens at once. Each round moves out to ini+extend in 25% of the round
		/// time, across to ini-extend in 50%, and back to ini in 25%. Example: time 1 and rounds 4
		/// give rounds of 0.25 s that start at 0, .25, .5 and .75 plus delayTime, with amplitudes
		/// 1, .75, .5 and .25 of extend. A rounds value of 0 schedules nothing.
		/// </summary>
		public static void ShakeTransform(Transform t, Vector3 extend, float time, int rounds, float delayTime = .0f)
		{
			// Every tween is computed from the position at call time, not from where earlier
			// tweens leave the transform.
			Vector3 ini = t.localPosition;
			for (int i = 0; i < rounds; i++)
			{
				float roundTime = time/rounds;
				float roundDelay = (i == 0 ? .0f : ((float)i/(float)rounds)*time) + delayTime;
				Vector3 realExtend = Vector3.Lerp(extend*.0f, extend, (float)(rounds-i)/(float)rounds);
				Tween.Create(t, TweenParam.Position, .25f*roundTime).RangeEnd(ini+realExtend).Delayed(roundDelay).Start();
				Tween.Create(t, TweenParam.Position, .5f*roundTime).Range(ini+realExtend, ini-realExtend).Delayed(.25f*roundTime+roundDelay).Start();
				Tween.Create(t, TweenParam.Position, .25f*roundTime).Range(ini-realExtend, ini).Delayed(.75f*roundTime+roundDelay).Start();
			}
		}
		#endregion

		/// <summary>
		/// For each equipped slot with a non-empty ItemID, copies Actions from the inventory item
		/// whose Id, as a string, equals that ID. Slots with no matching item keep their current
		/// actions.
		/// </summary>
		public static void SetUnitsEquipment(UnitInfoList units, InventoryItemInfoList items)
		{
			foreach (UnitInfo ui in units)
			{ 
				foreach (EquippmentInfo equip in ui.EquippedItems)
				{
					string itemID = equip.ItemID;
					if (itemID == null || itemID.Length == 0) continue;
					
					InventoryItemInfo iitem = items.Find(obj => obj.Id.ToString().Equals(itemID)); 
					if (iitem != null) equip.Actions = iitem.equippmentInfo.Actions;
				}
			}
		}
		
		public static int GetEquipmentLevel(InventoryItemInfo item)
		{
			return item.Level;
		}
		
		/// <summary>
		/// Returns null for anything but equipment. Otherwise returns one localized line per
		/// distinct action description, kept in first-seen order, and adds a final line when the
		/// item is exclusive to one character.
		/// </summary>
		public static string[] GetEquipmentDesc(InventoryItemInfo item)
		{
			if (item.itemType != RewardItemType.EQUIPMENT) return null;
			
			List<string> list = new List<string>();
			if (item.equippmentInfo != null && item.equippmentInfo.Actions != null)
			{
				foreach (Saga.Database.Entities.Action action in item.equippmentInfo.Actions)
				{
					string textID = item.equippmentInfo.getActionDescriptionId(action, string.Empty);
					string actionDesc = LocalLang.GetActionFormatedDescription(action, textID, -1);
					if (!list.Contains(actionDesc)) list.Add(actionDesc);
				}
			}
			
			// The localized character title fills {0} of the inv_item_lb_equipable text through
			// ReplaceStrings.
			if (item.equippmentInfo != null && item.equippmentInfo.exclusiveCharacterId != null && item.equippmentInfo.exclusiveCharacterId.Length > 0)
			{ list.Add( ReplaceStrings(LocalLang.findTextWithStringId("inv_item_lb_equipable"), 
				                        LocalLang.findTextWithStringId(item.equippmentInfo.exclusiveCharacterTitleId) )  ); }
			
			return list.ToArray();
		}
		
		/// <summary>
		/// Berserk, perk and aliment actions are shown while their persistent-action timer has not
		/// run out. Any other effect is shown when it is damage, or a perk cast by a unit other
		/// than this one.
		/// </summary>
		public static bool WillShowEffect(BattleSlotBase unit, Effect effect)
		{
			if (effect.action.Type == SkillTypes.BERSERK || effect.action.Type == SkillTypes.PERK || effect.action.Type == SkillTypes.ALIMENT)
			{ return !PATimerHanlder.TimeIsUpForPersistentAction(effect.action as PersistentAction); }
			return effect.effectType == ActionType.Damage || (effect.effectType == ActionType.Perk && effect.caster != unit);
		}
		
		/// <summary>
		/// A title id can hold several ids separated by ';'. Each is localized and followed by a
		/// space, and empty segments are skipped. Example: "a;;b" gives text(a) + " " + text(b) + "
		/// ", with a trailing space. Null gives null.
		/// </summary>
		public static string GetItemTitle(string titleID)
		{
			if (titleID == null) return null;
			
			string[] splitTitleID = titleID.Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries);
			StringBuilder sb = new StringBuilder();
			foreach(string split in splitTitleID) { sb.Append(LocalLang.findTextWithStringId(split)); sb.Append(' '); }
			return sb.ToString();
		}
		
		/// <summary>
		/// Gets the sprite (from bundles) by item type.
		/// </summary>
		/// <returns>The sprite icon by item type.</returns>
		/// <param name="item">Item.</param>
		public static SpriteSplit GetSpriteIconByItemType(InventoryItemInfo item)
		{
			return GetSpriteIconByItemType(item.icon, item.itemType);
		}
		
		/// <summary>
		/// Chooses the sprite manager by item type: blueprints, consumables (potions included),
		/// equipment, essences, or inventory for any other type. When that lookup finds no rgb
		/// sprite, it tries the inventory manager again with the same name.
		/// </summary>
		public static SpriteSplit GetSpriteIconByItemType(this string spriteName, RewardItemType type)
		{
			SpriteSplit ss = new SpriteSplit();
			switch (type)
			{
			case RewardItemType.BLUEPRINT: 
				SpriteManager.findManagerByNameOrAdd("blueprints").findSpriteAndMaskByName(spriteName, out ss.rgb, out ss.a); break;
			case RewardItemType.CONSUMABLES: 
			case RewardItemType.POTION: 
				SpriteManager.findManagerByNameOrAdd("consumables").findSpriteAndMaskByName(spriteName, out ss.rgb, out ss.a); break;
			case RewardItemType.EQUIPMENT: 
				SpriteManager.findManagerByNameOrAdd("equippment").findSpriteAndMaskByName(spriteName, out ss.rgb, out ss.a); break;
			case RewardItemType.ESSENCE: 
				SpriteManager.findManagerByNameOrAdd("essences").findSpriteAndMaskByName(spriteName, out ss.rgb, out ss.a); break;
			default:
				SpriteManager.findManagerByNameOrAdd("inventory").findSpriteAndMaskByName(spriteName, out ss.rgb, out ss.a); break;
			}
			/// When item is out of bag, load sprite icon from inventory
            if (ss.rgb == null) SpriteManager.findManagerByNameOrAdd("inventory").findSpriteAndMaskByName(spriteName, out ss.rgb, out ss.a);
			return ss;
		}
		
		/// <summary>
		/// If in <paramref name="str"/> has upper chars then add blank space before 
		/// and trim string. This method is useful to display nicely flags AKA "IsSewer".
		/// </summary>
		/// <returns>The string by upper case char.</returns>
		/// <param name="str">Original string.</param>
		public static string SplitStringByUpperCaseChar(string str)
		{ 
			// Inserts a space before each uppercase letter. The extra i++ steps past the shifted
			// letter so it is not matched again. Example: "IsSewer" becomes " Is Sewer" and is
			// trimmed to "Is Sewer"; consecutive capitals such as "HP" become "H P".
			StringBuilder sb = new StringBuilder(str);
			for (int i = 0; i < sb.Length; i++) { if (char.IsUpper(sb[i])) { sb.Insert(i, " "); i++; } }
			return sb.ToString().Trim();
		}
		
	    /// <summary>
	    /// Gets all game objects in scene including gameobjects
	    /// that are marked to dont destroy on load.
	    /// </summary>
	    /// <returns>The all scene game objects.</returns>
		public static List<GameObject> GetAllSceneGameObjects()
		{			
			// FindObjectsOfType returns only active objects, so the parent walk and the child walk
			// below add inactive ancestors and descendants of each found object. Contains keeps
			// every object in the list only once.
			GameObject[] goAndChilds = GameObject.FindObjectsOfType<GameObject>();
			List<GameObject> objs = new List<GameObject>(goAndChilds);
			
			foreach (GameObject go in goAndChilds)
			{
				/// Make sure that DontDestroyOnLoad in nested childs are included.
				Transform t = go.transform;
			    while((t = t.parent) != null)
			    { if (!objs.Contains(t.gameObject)) objs.Add(t.gameObject); }

				IterateChildren(go.transform, tr => { if (!objs.Contains(tr.gameObject)) objs.Add(tr.gameObject); });
			}
					
			return objs;
		}
		/// <summary>
		/// Writes the channels as uppercase two-digit hex in RGBA order. Example: (255, 128, 0,
		/// 255) gives "#FF8000FF".
		/// </summary>
		public static string ColorToHex(Color32 c)
		{
			StringBuilder sb = new StringBuilder("#");
			sb.Append(c.r.ToString("X2"));
			sb.Append(c.g.ToString("X2"));
			sb.Append(c.b.ToString("X2"));
			sb.Append(c.a.ToString("X2"));
			return sb.ToString();
		}

		/// <summary>
		/// Scales channels expected in 0..1 by 255 and truncates them, so 0.5 becomes 127, written
		/// as "7F".
		/// </summary>
		public static string ColorToHex(Color c)
		{
			StringBuilder sb = new StringBuilder("#");
			sb.Append(((int)(c.r*255)).ToString("X2"));
			sb.Append(((int)(c.g*255)).ToString("X2"));
			sb.Append(((int)(c.b*255)).ToString("X2"));
			sb.Append(((int)(c.a*255)).ToString("X2"));
			return sb.ToString();
		}

		/// <summary>
		/// Sums the fixedValue of each action into the matching STR, DEX, VIT or INT total; actions
		/// on other stats are ignored, and all four outputs start at zero.
		/// </summary>
		public static void GetAttrEffectsFromItem(ActionList actions, out float kStr, out float kDex, out float kVit, out float kInt)
		{
			kStr = .0f; kDex = .0f; kVit = .0f; kInt = .0f;
			foreach (Saga.Database.Entities.Action a in actions)
			{
				SkillPower sp = a.Power;
				switch (a.Stats)
				{
				case Saga.Common.SkillStats.STR: kStr += sp.fixedValue; break;
				case Saga.Common.SkillStats.DEX: kDex += sp.fixedValue; break;
				case Saga.Common.SkillStats.VIT: kVit += sp.fixedValue; break;
				case Saga.Common.SkillStats.INT: kInt += sp.fixedValue; break;
				}
			}
		}
		
		#region НЕОБХОДИМОЕ(ГДЕ-ТО УЖЕ МЕЛЬКАЛО)
		/// <summary>
		/// DateTime.Now.Ticks counts 100-nanosecond units, so dividing by 10000 gives milliseconds
		/// of local clock time.
		/// </summary>
		public static long Miliseconds { get { return DateTime.Now.Ticks/10000; } }

		/// <summary>
		/// Returns a random float within [abs(min), abs(max)] range.
		/// Order of args doesn't matter.
		/// min = -10, max = 5 -> [-5, 10]
        /// </summary>
		/// <param name="min">Minimum same or not same as result sign.</param>
		/// <param name="max">Maximun same or not same as result sign.</param>
		public static float RandomSignValueBetween(float min, float max)
		{
			// min = 10, max = -5
			float val1 = Mathf.Min(Mathf.Abs(min), Mathf.Abs(max));
			// The magnitude is a random value times the larger bound, clamped into [smaller,
			// larger], so every draw below the smaller bound becomes exactly that bound. The sign
			// is chosen by a separate coin flip. Example: min 10 and max -5 give val1 5 and val2
			// 10, and half of all draws have magnitude exactly 5.
			float val2 = Mathf.Max(Mathf.Abs(min), Mathf.Abs(max));
			return (UnityEngine.Random.value < .5f ? 1f : -1f) * Mathf.Clamp(UnityEngine.Random.value*val2, val1, val2);
		}


		#region COMMON_UTILS
		/// <summary>
		/// Joins the segments with the platform directory separator and adds no separator after the
		/// last one; at least one segment is required. Example: ("a", "b", "c") gives "a/b/c" on
		/// Unix.
		/// </summary>
		public static string FilePath(params string[] pathKey)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < pathKey.Length-1; i++) sb.Append(pathKey[i] + System.IO.Path.DirectorySeparatorChar);
			sb.Append(pathKey[pathKey.Length-1]);
			return sb.ToString();
		}
		
		/// <summary>
		/// Gets the game object bounds from all renderers in <paramref name="transform"/>.
		/// </summary>
		/// <returns>The game object bounds.</returns>
		/// <param name="transform">Transform.</param>
		/// <param name="exclude">Exclude from bounds childs in any depth.</param>
		public static Bounds GetGameObjectBounds(Transform transform, params Transform[] exclude)
		{
			// Starts from the root's renderer bounds without checking whether the root is active
			// or excluded. Descendants count only if they are active in the hierarchy and not
			// under any excluded transform; IsChildOf is also true for the excluded transform
			// itself. With no renderer found, the result is an empty Bounds at the origin.
			Bounds bounds = new Bounds();
			bool boundsEmpty = true;
			
			if (transform.GetComponent<Renderer>() != null)
			{
				bounds = transform.GetComponent<Renderer>().bounds;
				boundsEmpty = false;
			}
			
			IterateChildren(transform, t => { 
				if (t.gameObject.activeInHierarchy == false) return;
				foreach (Transform etrans in exclude) { if (t.IsChildOf(etrans)) return; }
				
				if (t.GetComponent<Renderer>() != null)
				{
					// The flag makes the first bounds found replace the default instead of being
					// merged into it, so the result is not stretched to include the origin.
					if (boundsEmpty)
					{ bounds = t.GetComponent<Renderer>().bounds; boundsEmpty = false; }
					else
						bounds.Encapsulate(t.GetComponent<Renderer>().bounds);
				}
			});
			
			return bounds;
		}
		
		/// <summary>
		/// Gets the game object collider bounds.
		/// </summary>
		/// <returns>The game object bounds.</returns>
		/// <param name="transform">Transform.</param>
		public static Bounds GetGameObjectColliderBounds(Transform transform)
		{
			// Works like GetGameObjectBounds but with colliders and no exclusion list. On a single
			// object a 3D Collider is used in preference to a Collider2D, and inactive descendants
			// are skipped.
			Bounds bounds = new Bounds();
			bool boundsEmpty = true;
			
			if (transform.GetComponent<Collider>() != null) 
			{ bounds = transform.GetComponent<Collider>().bounds; boundsEmpty = false; }
			else if (transform.GetComponent<Collider2D>() != null) 
			{ bounds = transform.GetComponent<Collider2D>().bounds; boundsEmpty = false; }

			IterateChildren(transform, t => { 
				if (t.gameObject.activeInHierarchy == false) return;
				if (t.GetComponent<Collider>() != null) 
				{ 
					if (boundsEmpty) 
					{ bounds = t.GetComponent<Collider>().bounds; boundsEmpty = false; }
					else
						bounds.Encapsulate(t.GetComponent<Collider>().bounds);
				}
				else if (t.GetComponent<Collider2D>() != null)
				{
					if (boundsEmpty) 
					
						{ bounds = t.GetComponent<Collider2D>().bounds; boundsEmpty = false; }
					else
						bounds.Encapsulate(t.GetComponent<Collider2D>().bounds);
				}
			});
			
			return bounds;
		}
		
		/// <summary>
		/// Word wrap with steps. Add every 'step' symbols newline character.
		/// </summary>
		/// <returns>The with step.</returns>
		/// <param name="step">Step. If ZERO return original string.</param>
		/// <param name="original">Original string to wrap.</param>
		public static string WordWrapWithStep(string original, int step)
		{
			// Splits on spaces and puts every word before a space. A newline goes before a word
			// when the line, trailing space included, would exceed step. Example: "aa bb cc" with
			// step 6 gives "aa bb \ncc ". Words longer than step are not split, and a long first
			// word causes a leading newline.
			if (step == 0 || original == null || original.Length == 0) return original;
			
			StringBuilder sb = new StringBuilder();
			string[] words = original.Split(' ');
			int charCount = 0;
			foreach (string s in words)
			{
			if (charCount+s.Length+1 <= step) {
					sb.Append(s);
					sb.Append(' ');
					charCount += s.Length+1;
				} else {
					sb.Append('\n');
					sb.Append(s);
					sb.Append(' ');
					charCount = s.Length+1;
				}
			}
			return sb.ToString();
}

/// <summary>
/// Applyes the function recursively to all transforms in the <paramref name="t"/> hierarchy.
/// </summary>
/// <param name="t">Root of the hierarchy.</param>
/// <param name="callback">Function to execute on each transform.</param>
/// <param name="depth">Maximum depth to descend.</param>
public static void IterateChildren(Transform t, voidTransform callback, int depth = int.MaxValue)
{
				// Visits descendants only, never t, with each parent before its children and
				// children in index order. depth counts extra levels below the direct children: 0
				// visits only direct children, and 1 adds grandchildren. Negative depth is treated
				// as 0.
				if (callback == null) return;
				depth = Mathf.Max(0, depth);
				ParseChildren(t, depth, callback);
				// prevent lambda ext leaks
				callback = null;
}
			
			/// <summary>
			/// childCount is read again on each pass, so a callback that adds or removes children
			/// of trans changes which children this loop reaches.
			/// </summary>
			private static void ParseChildren(Transform trans, int depth, voidTransform callback)
			{
				if (trans.childCount > 0)
				{
					for (int i = 0; i < trans.childCount; i++)
					{
						Transform child = trans.GetChild(i);
						callback(child);
						if (depth-1 >= 0) ParseChildren(child, depth-1, callback);
					}
				}
			}

			/// <summary>
			/// Counts ancestors, so a root transform has depth 0.
			/// </summary>
			public static int TransformDepth(Transform t)
			{
				int depth = 0;
				while ((t = t.parent) != null)
				{ depth++; }
				return depth;
			}

			#region SCENES

			/// <summary>
			/// Scene names to return to, with the most recent last. When the scene being left is
			/// Map, the current chamber ID is stored instead.
			/// </summary>
			public static List<string> sceneBackStack = new List<string>();

			public static string BackScene()
			{
				// Returns the top of the stack without removing it, or "Map" when the stack is
				// empty.
				return sceneBackStack.Count > 0 ? sceneBackStack[sceneBackStack.Count - 1] : "Map";
			}

			public static void LoadLevelAsync(string name, bool putCurrentAsBackScene = true, object data = null)
			{
				// On the Map scene, the chamber ID is used as the current scene, so going back can
				// return to a particular chamber.
				string curScene = Application.loadedLevelName.Equals("Map") ? Chamber.CurrentChamberID : Application.loadedLevelName;
				print(" ========================>>>>> LOAD LEVEL ASYNC : " + curScene + " -> " + name);

				if (putCurrentAsBackScene)
				{
					// The current scene is not pushed when it is already on top, so repeated loads
					// from one scene leave one entry.
					bool addToBack = sceneBackStack.Count == 0 ? true : !sceneBackStack[sceneBackStack.Count - 1].Equals(curScene);
					if (addToBack) sceneBackStack.Add(curScene);
				}

				// When both scenes are merged chambers, the chamber is switched inside the loaded
				// scene; otherwise a full async scene load runs and receives data.
				if (Chamber.SceneMerged(curScene) && Chamber.SceneMerged(name))
					Chamber.EnterChamber(name);
				else SceneManager.sharedManager.changeSceneAsyncEx(name, data);
			}

			/// <summary>
			/// Pops the top entry. Two merged chambers switch chamber directly. A merged back
			/// target reached from a scene that is not merged loads the Map scene. Anything else
			/// loads the back scene. With an empty stack it enters the "Map" chamber.
			/// </summary>
			public static void LoadLastLevel()
			{
				if (sceneBackStack.Count != 0)
				{
					string curScene = Application.loadedLevelName.Equals("Map") ? Chamber.CurrentChamberID : Application.loadedLevelName;
					string backScene = sceneBackStack[sceneBackStack.Count - 1];
					sceneBackStack.RemoveAt(sceneBackStack.Count - 1);
					print(" ========================>>>>> LOAD LAST LEVEL : " + curScene + " -> " + backScene);
					if (Chamber.SceneMerged(curScene) && Chamber.SceneMerged(backScene))
						Chamber.EnterChamber(backScene);
					else if (Chamber.SceneMerged(backScene))
						SceneManager.sharedManager.changeSceneAsyncEx("Map");
					else
						SceneManager.sharedManager.changeSceneAsyncEx(backScene);
				}
				else
				{
					print("Error: no scene in scene stack to go(load) back! Go to root scene!");
					Chamber.EnterChamber("Map");
				}
			}

			/// <summary>
			/// Scans from the most recent entry backwards; whichever of "Map" or "City" appears
			/// first decides the result, and false is returned when neither appears.
			/// </summary>
			public static bool IsParentSceneMapOrCity
			{
				get
				{
					for (int i = sceneBackStack.Count - 1; i >= 0; i--)
					{
						if (sceneBackStack[i].Equals("Map")) return true;
						if (sceneBackStack[i].Equals("City")) return false;
					}
					return false;
				}
			}

			#endregion

			/// <summary>
			/// Generate row of GameObjects in a <scroll> with same properties and specified spacing.
			/// Result for GameObject local position X axis: 0.5*(-A+e+sp+b) + i*(b+sp)
			/// Where:
			/// A - Scroll sprite width.
			/// b - Inner unit sprite.x*2 (center to edge).
			/// e - Calculated space between and from edges (A-n*(b+sp)).
			/// i - Next index of inner unit.
			/// sp - Specified spacing.
			/// n - Count of rows.
			/// <param name="scroll">Scroll with sprite collider which will hold inner items.</param>
			/// <param name="innerUnit">Index 0 inner unit. Other unit are copyes of it.</param>
			/// <param name="spacing">Spacing between itmes.</param>
			public static int GenerateGridRow(tk2dUIScrollableArea scroll, Transform innerUnit, float spacing)
			{
				// A is the scroll layout width, b the item width, n the number of item slots that
				// fit, and e the leftover width. Example: A 10, b 2 and spacing 1 give n 3, e 1
				// and fromPos -3, so items sit at -3, 0 and 3, centered in the row. innerUnit
				// itself fills slot 0 and n-1 clones are added; with n 0 nothing is moved.
				tk2dUILayout scrollLayout = scroll.GetComponent<tk2dUILayout>();
				float A = scrollLayout.GetMaxBounds().x - scrollLayout.GetMinBounds().x;
				float b = Utils.GetGameObjectBounds(innerUnit).extents.x*2.0f;
				int n = (int)(A / (b + spacing));
				float e = A-n*(b+spacing);
				float fromPos = .5f*(-A+e+spacing+b);
				for (int i = 0; i < n; i++)
				{
					Transform newChild = i == 0 ? innerUnit : (UnityEngine.Object.Instantiate(innerUnit.gameObject) as GameObject).transform ;
					newChild.parent = innerUnit.parent;
					newChild.localPosition = new Vector3(fromPos + i*(b+spacing), .0f, innerUnit.localPosition.z);
				}
				return n;
			}
			
			/// <summary>
			/// Replaces the "{i}" placeholders in <paramref name="source"/> with the given values.
			/// </summary>
			/// <param name="source">String to apply replaces on.</param>
			/// <param name="replaces">Replaces param array, index i replaces "{i}".</param>
			public static string ReplaceStrings(string source, params object[] replaces)
			{
				// Replaces every occurrence of each {i} in index order, and each value must not be
				// null. Because the replacements run one after another, a value containing "{1}"
				// put in for {0} is replaced in the next step: ReplaceStrings("{0}-{1}", "{1}",
				// "x") gives "x-x".
				StringBuilder sb = new StringBuilder(source);
				for (int i = 0; i < replaces.Length; i++)
				{ sb.Replace("{"+i+"}", replaces[i].ToString()); }
				return sb.ToString();
			}
			
		#region ANIMATIONS
		/// <summary>
		/// When the values differ, a closure shows the interpolated value, formatted with
		/// ShortNumber, at each tick. The closure returns false once kLerp reaches 1. Equal values
		/// set the text directly with plain ToString, so large numbers are formatted differently in
		/// that case than at the end of an animation.
		/// </summary>
		public static void AnimateLabelNumberText(TMPro.TextMeshPro mesh, int fromVal, int toVal, float time = .4f)
		{
			if (fromVal != toVal)
			{
				float startTime = Time.timeSinceLevelLoad;
				// local loop
				loop = () => 
				{ 
					// Progress comes from time since level load, so the count finishes after about
					// `time` seconds however often the closure is called.
					float kLerp = Mathf.Clamp01((Time.timeSinceLevelLoad-startTime)/time);
					mesh.text = ShortNumber((int)(Mathf.Lerp(fromVal, toVal, kLerp)));
					return kLerp != 1f; 
				};
				TweenEngine.Instance.InvokeDelayed(loop, .0f, .03f);
				return;
			}
			mesh.text = toVal.ToString();
		}
		
		/// <summary>
		/// Fades the root with fromBegining forced to true, so it always restarts from its start
		/// alpha; descendants use the caller's fromBegining value.
		/// </summary>
		public static void FadeRecursive(Transform root, bool visible, float animTime = .0f, float delay = .0f, bool fromBegining = true)
		{
			// Fade sprite text.
			Fade(root, visible, animTime, delay, true);
			//Fade recursively all children.
			IterateChildren(root, (t) => Fade(t, visible, animTime, delay, fromBegining) );
		}
		
		/// <summary>
		/// Acts only on the first component found, in this order: tk2dTextMesh, TextMeshPro,
		/// tk2dBaseSprite, SpriteRenderer, Graphic. Only alpha changes; RGB is kept. An animTime of
		/// 0 sets the final alpha at once and ignores delay. Otherwise, when fromBegining is set,
		/// alpha first jumps to the start value (0 to show, 1 to hide) before the smooth tween
		/// runs.
		/// </summary>
		public static void Fade(this Transform t, bool visible, float animTime = .0f, float delay = .0f, bool fromBegining = true)
		{
			tk2dTextMesh textMesh; 
			TMPro.TextMeshPro textMeshPro;
			tk2dBaseSprite sprite;
			SpriteRenderer spriteRenderer;
			Graphic graphic;

            if ((textMesh = t.GetComponent<tk2dTextMesh>()) != null)
			{
				Color ini 	= textMesh.color; 	ini.a = visible ? 0 : 1;
				Color dst = ini; 				dst.a = visible ? 1 : 0;
				if (animTime != .0f) 
				{ 
					if (fromBegining) textMesh.color = ini;
					Tween.Create(t, TweenParam.tk2dTextMeshColor, animTime).RangeEnd(dst).LerpMode(TweenMode.Smooth).Delayed(delay).Start();
				}
				else 
					textMesh.color = dst;
			}
			else if ((textMeshPro = t.GetComponent<TMPro.TextMeshPro>()) != null)
			{
				Color ini 	= textMeshPro.color; 	ini.a = visible ? 0 : 1;
				Color dst = ini; 					dst.a = visible ? 1 : 0;
				if (animTime != .0f) 
				{ 
					if (fromBegining) textMeshPro.color = ini;
					Tween.Create(t, TweenParam.TextMeshProColor, animTime).RangeEnd(dst).LerpMode(TweenMode.Smooth).Delayed(delay).Start();
				}
				else 
					textMeshPro.color = dst;
			}
			else if ((sprite = t.GetComponent<tk2dBaseSprite>()) != null)
			{
				Color ini 	= sprite.color;	ini.a = visible ? 0 : 1;
				Color dst = ini;			dst.a = visible ? 1 : 0;
				if (animTime != .0f) 
				{ 
					if (fromBegining) sprite.color = ini;
					Tween.Create(t, TweenParam.tk2dSpriteColor, animTime).RangeEnd(dst).LerpMode(TweenMode.Smooth).Delayed(delay).Start();
				}
				else 
					sprite.color = dst;
			}
			else if ((spriteRenderer = t.GetComponent<Renderer>() as SpriteRenderer) != null)
			{
				Color ini 	= spriteRenderer.color;	ini.a = visible ? 0 : 1;
				Color dst = ini;					dst.a = visible ? 1 : 0;
				if (animTime != .0f) 
				{ 
					if (fromBegining) spriteRenderer.color = ini;
					Tween.Create(t, TweenParam.SpriteRendererColor, animTime).RangeEnd(dst).LerpMode(TweenMode.Smooth).Delayed(delay).Start();
				}
				else 
					spriteRenderer.color = dst;
			}
			else if ((graphic = t.GetComponent<Graphic>()) != null)
			{
				Color ini 	= graphic.color;ini.a = visible ? 0 : 1;
				Color dst = ini;			dst.a = visible ? 1 : 0;
				if (animTime != .0f) 
				{ 
					if (fromBegining) graphic.color = ini;
					Tween.Create(t, TweenParam.GraphicColor, animTime).RangeEnd(dst).LerpMode(TweenMode.Smooth).Delayed(delay).Start();
				}
				else 
					graphic.color = dst;
			}
		}
		
		/// <summary>
		/// Clamps a to 0..1 and sets it on the first of tk2dTextMesh, TextMesh, TextMeshPro,
		/// tk2dBaseSprite or SpriteRenderer. Unlike Fade, this helper ignores UI Graphic
		/// components.
		/// </summary>
		public static void SetUIElementAlpha(Transform t, float a)
		{
			a = Mathf.Clamp01(a);
			tk2dTextMesh textMesh				= t.GetComponent<tk2dTextMesh>();			
			TextMesh textMesh2					= t.GetComponent<TextMesh>();
			TMPro.TextMeshPro textMeshPro	= t.GetComponent<TMPro.TextMeshPro>();
			tk2dBaseSprite sprite				= t.GetComponent<tk2dBaseSprite>();
			SpriteRenderer spriteRenderer		= t.GetComponent<Renderer>() as SpriteRenderer;
			Color c;
			if (textMesh) 			{ c = textMesh.color; 		c.a = a; textMesh.color 	= c; }
			else if (textMesh2)		{ c = textMesh2.color; 		c.a = a; textMesh2.color 	= c; }
			else if (textMeshPro) 	{ c = textMeshPro.color; 	c.a = a; textMeshPro.color 	= c; }
			else if (sprite) 		{ c = sprite.color; 		c.a = a; sprite.color 		= c; }
			else if (spriteRenderer) 	{ c = spriteRenderer.color; c.a = a; spriteRenderer.color = c; }
		}
		
		/// <summary>
		/// Uses the same priority as SetUIElementAlpha and returns white when none of those
		/// components is present.
		/// </summary>
		public static Color GetUIElementColor(Transform t)
		{
			tk2dTextMesh textMesh			= t.GetComponent<tk2dTextMesh>();
			TextMesh textMesh2				= t.GetComponent<TextMesh>();
			TMPro.TextMeshPro textMeshPro = t.GetComponent<TMPro.TextMeshPro>();
			tk2dBaseSprite sprite			= t.GetComponent<tk2dBaseSprite>();
			SpriteRenderer spriteRenderer	= t.GetComponent<Renderer>() as SpriteRenderer;
			if (textMesh) 			return textMesh.color;
			if (textMesh2)			return textMesh2.color;
			if (textMeshPro) 		return textMeshPro.color;
			if (sprite) 			return sprite.color;
			if (spriteRenderer) 	return spriteRenderer.color;
			return Color.white;
		}
		
		/// <summary>
		/// Sets the whole color, alpha included, on the first matching component, in the same order
		/// as GetUIElementColor; it does nothing when none is present.
		/// </summary>
		public static void SetUIElementColor(Transform t, Color c)
		{
			tk2dTextMesh textMesh			= t.GetComponent<tk2dTextMesh>();
			TextMesh textMesh2				= t.GetComponent<TextMesh>();
			TMPro.TextMeshPro  textMeshPro= t.GetComponent<TMPro.TextMeshPro>();
			tk2dBaseSprite sprite			= t.GetComponent<tk2dBaseSprite>();
			SpriteRenderer spriteRenderer	= t.GetComponent<Renderer>() as SpriteRenderer;
			if (textMesh) 					textMesh.color = c;
			else if (textMesh2)				textMesh2.color = c;
			else if (textMeshPro) 			textMeshPro.color = c;
			else if (sprite) 				sprite.color = c;
			else if (spriteRenderer) 		spriteRenderer.color = c;
		}
		#endregion
		#endregion
		#endregion
	}
}
