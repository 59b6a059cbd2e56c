/*
 * Holds the state of one battle (both sides' units and items, wave data, persistent player actions
 * and reward multipliers) and applies persistent actions and rewards to it. The constructor gives
 * every collection an empty value and every multiplier a neutral value, so later loops and
 * arithmetic start from a known base. applyPlayerActions folds coin and experience modifiers into
 * the multipliers and applies all other actions to player slots. addExperience and addGems read
 * the multipliers at the moment they are called, so modifiers only affect rewards added after the
 * actions are applied.
 */
using System;
using UnityEngine;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Common;
using Saga;

[System.ComponentModel.TypeConverter(typeof(JSONClassConverter<BattleInfo>))]
public class BattleInfo: BattleInfoBase {

  public RequestNotifyBattleResult LastNotifyBattleResult;

  public BattleInfo() {
    this.PlayerUnits = new UnitInfoList();
    this.PlayerItems = new InventoryItemInfoList();
    this.EnemyUnits = new UnitInfoList();
    this.EnemyItems = new InventoryItemInfoList();
    this.WaveInfo = new WaveInfo();
    this.PersistentPlayerActions = new PersistentActionList();
    this.ItemsGained = new InventoryItemInfoList();
    this.ItemsUsed = new ItemRefList();
    // Multipliers start at 1 so rewards pass through unchanged until a persistent action adjusts
    // them.
    this.PlayerExperienceMult = 1.0f;
    this.UnitExperienceMult = 1.0f;
    this.CoinsMult = (int)1;
    this.GemsMult = (int)1;
    this.PlayerId = String.Empty;
    this.MainQuestId = String.Empty;
    this.SubQuestId = String.Empty;
    this.mode = BattleMode.BATTLE;
  }

  // apply persistent actions (ex, cast for first turn)
  public float applyPlayerActions(BattleSlots playerSlots) {
    // Longest duration reported by any slot-targeting action; stays 0 when the list is empty or
    // holds only modifiers.
    float max_duration = 0.0f;
    {
      foreach (var action in PersistentPlayerActions) {
        // if PERSISTENT coin modifier
        if (action.Target == Targets.COIN_MODIFIER) {
          if (action.Stats == SkillStats.COIN_MODIFIER_BATTLE_END) {
            if (action.Effect == SkillEffects.IMPAIR) {
              // Power is rounded to a whole number before it is applied, and the result is clamped
              // at 0; e.g. CoinsMult 1 with power 1.6 gives 1 - 2 = -1, clamped to 0.
              CoinsMult = Mathf.Max(0, CoinsMult - Mathf.RoundToInt(action.Power.fixedValue));
            } else if (action.Effect == SkillEffects.BUFF) {
              CoinsMult = Mathf.Max(0, CoinsMult + Mathf.RoundToInt(action.Power.fixedValue));
            }
          } 
          // if PERSISTENT exp modifier
          else if (action.Stats == SkillStats.EXPERIENCE_MODIFIER_BATTLE_END) {
            if (action.Effect == SkillEffects.IMPAIR) {
              // The multiplier is a float, but power is still rounded, so a power of 0.4 rounds to
              // 0 and changes nothing.
              PlayerExperienceMult = Mathf.Max(0.0f, PlayerExperienceMult - Mathf.RoundToInt(action.Power.fixedValue));
            } else if (action.Effect == SkillEffects.BUFF) {
              PlayerExperienceMult = Mathf.Max(0.0f, PlayerExperienceMult + Mathf.RoundToInt(action.Power.fixedValue));
            }
          }
        } else {
          // Any other action is resolved to targets among the player slots and applied there; the
          // maximum duration lets the caller wait for the slowest effect.
          var actionTargets = playerSlots.WithTarget(action.Target, Relation.Self, action.Relation, Fractions.Enemy, Slots.Player);
          max_duration = Mathf.Max(max_duration, BattleSlotBase.applyActionForTargets(ApplyActionInfo.New(action, null, actionTargets, false, false, playerSlots, null, this.PlayerLevel, Relation.Player, Fractions.Player)));
        }
      }
    }

    return max_duration;
  }

  public void updateStats(SkillStats lastModifiedStat, BattleStats statsActual, ref BattleStats statsRel) {
  }

  public void addExperience(float exp) {
    GameConsole.LogFormat("Added experience: BASE: {0} PLAYER-EXP-MULT: {1} UNIT-EXP-MULT: {2} NOW: {3}",
        exp, this.PlayerExperienceMult, this.UnitExperienceMult, Experience+exp*PlayerExperienceMult);

    // Battle experience scales by PlayerExperienceMult, while each player unit gets exp times
    // UnitExperienceMult rounded to an int; e.g. exp 10 with unit multiplier 1.26 gives 12.6, so
    // each unit gains 13.
    this.Experience += exp * PlayerExperienceMult;
    foreach (UnitInfo ui in PlayerUnits) {
      ui.Experience += Mathf.RoundToInt(exp * UnitExperienceMult);
    }
  }

  public void addGems(int coins) {
    // GemsGained grows by the argument times GemsMult; CoinsMult plays no part here.
    this.GemsGained += coins * GemsMult;
  }
}
