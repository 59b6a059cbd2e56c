/*
 * Holds a set of battle slots without duplicates or nulls and turns it into targeting decisions.
 * Most methods are filters that copy matching slots into a fresh BattleSlots, so calls can be
 * chained, as in WithRelation(...).CanMove().Any(). WithTarget runs a fixed pipeline of private
 * check steps driven by the bits of a Targets value. WithTargetAndSelected adds random narrowing,
 * flank-based weak targeting and the selected-slot rule on top of that pipeline. The Find methods
 * start from BattleSlotBase.refineSlotsByAction, apply these pipelines, and fall back to looser
 * relation-only picks when nothing matches, while MoveChances maps slots to integer weights for
 * filtering and probability picks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Saga;
using Saga.Common;
using Saga.Database.Entities;
using Saga.Utils;

/// <summary>
/// Uniqueness is kept only by Append; the inherited List methods such as Add bypass it, and a few
/// methods here call Add directly.
/// </summary>
public class BattleSlots : List<BattleSlotBase> {
  /// <summary>
  /// When true, the targeting steps log every intermediate slot list to the Unity console; it does
  /// not change any result.
  /// </summary>
  [System.NonSerialized] public static bool DebugTargets = false;

  /// <summary>
  /// When set to anything other than Slots.None, FindSelectedTarget skips its weighted selection
  /// and returns the relation-matching slot at this position instead; being static, it affects
  /// every BattleSlots until reset.
  /// </summary>
  public static Slots FindSelectedTargetWillSelectSpecificSlot;

  /// <summary>
  /// Returns a new instance on every read, so callers may fill the result without touching a shared
  /// list.
  /// </summary>
  public static BattleSlots Empty {
    get {
      return new BattleSlots();
    }
  }

  /// <summary>
  /// Builds the list through Append, so null and repeated arguments are dropped.
  /// </summary>
  public static BattleSlots WithSlots(params BattleSlotBase[] slots) {
    BattleSlots list = new BattleSlots();
    foreach (BattleSlotBase slot in slots) {
      list.Append(slot);
    }
    return list;
  }

  /// <summary>
  /// Same as WithSlots but returns null instead of an empty list, for example when every argument
  /// is null.
  /// </summary>
  public static BattleSlots WithSlotsOrNull(params BattleSlotBase[] slots) {
    BattleSlots list = new BattleSlots();
    foreach (BattleSlotBase slot in slots) {
      list.Append(slot);
    }
    return list.Count > 0 ? list : null;
  }

  public BattleSlots() {}

  /// <summary>
  /// Skips null and duplicate slots; the cast to UnityEngine.Object makes the null check use
  /// Unity's overloaded equality, so destroyed slot objects are skipped too. Returns the argument
  /// whether or not it was added.
  /// </summary>
  public BattleSlotBase Append(BattleSlotBase slot) {
    if ((UnityEngine.Object)slot != (UnityEngine.Object)null && !Contains(slot)) {
      Add(slot);
    }
    return slot;
  }

  /// <summary>
  /// Merges another list in order, skipping slots already present; a null list is ignored, but its
  /// items are not null-checked here. Returns this list itself, not a copy.
  /// </summary>
  public BattleSlots Append(BattleSlots slots) {
    if (slots != null) {
      foreach (BattleSlotBase slot in slots) {
        if (!Contains(slot)) {
          Add(slot);
        }
      }
    }
    return this;
  }

  /// <summary>
  /// Matches by the string form of the entity's CharacterID; slots without an entity never match,
  /// and null comes back when nothing matches.
  /// </summary>
  public BattleSlotBase WithCharacterId(string id) {
    return Find(delegate (BattleSlotBase x) {
        return (x.Entity != null) && (x.Entity.CharacterID.ToString() == id);
      });
  }
  /// <summary>
  /// Relation.Neutral acts as a wildcard and keeps every slot.
  /// </summary>
  public BattleSlots WithRelation(Relation relation) {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Relation == relation || relation == Relation.Neutral) {
        result.Append(slot);
      }
    }
    return result;
  }

  public BattleSlots CanMove() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.canMove()) {
        result.Append(slot);
      }
    }
    return result;
  }

  public BattleSlots NotRooted() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (!slot.statsActual.getIsRooted()) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// Reads the requested relation from the caster's point of view. For a Detrimental caster,
  /// Beneficial means slots sharing the caster's relation and Detrimental means every other slot;
  /// for any other caster, or a Neutral request, it falls back to a plain match. Example: caster
  /// Detrimental with a Beneficial action keeps slots whose Relation is Detrimental.
  /// </summary>
  public BattleSlots WithRelation(Relation casterRelation, Relation relation) {
    if (relation == Relation.Neutral || casterRelation != Relation.Detrimental) {
      return WithRelation(relation);
    }
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (relation == Relation.Beneficial && slot.Relation == casterRelation) {
        result.Append(slot);
      } else if (relation == Relation.Detrimental && slot.Relation != casterRelation) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// Fractions.Both acts as a wildcard and keeps every slot.
  /// </summary>
  public BattleSlots WithFraction(Fractions fraction) {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Fraction == fraction || fraction == Fractions.Both) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// Keeps slots whose position shares at least one bit with flags, so a combined mask selects
  /// several positions at once.
  /// </summary>
  public BattleSlots WithSlot(Slots flags) {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (((int)slot.Slot & (int)flags) != 0) {
        result.Append(slot);
      }
    }
    return result;
  }
  
  /// <summary>
  /// Removes only the first slot AtSlot finds, even when several fit the mask.
  /// </summary>
  public void RemoveFromSlot(Slots flags) {
    BattleSlotBase slot = AtSlot(flags);
    if (slot) {
      Remove(slot);
    }
  }

  /// <summary>
  /// Yields a one-element list when target is already a member, otherwise an empty list.
  /// </summary>
  public BattleSlots Specifically(BattleSlotBase target) {
    BattleSlots list = new BattleSlots();
    if (Contains(target)) {
      list.Append(target);
    }
    return list;
  }

  /// <summary>
  /// Matches when all of the slot's position bits are contained in flags, and returns the first
  /// match in list order. Example: flags A|Left matches a slot at Left, while a slot with bits
  /// outside the mask does not.
  /// </summary>
  public BattleSlotBase AtSlot(Slots flags) {
    foreach (BattleSlotBase slot in this) {
      if (((int)flags & (int)slot.Slot) == (int)slot.Slot) {
        return slot;
      }
    }
    return null;
  }

  /// <summary>
  /// Works on a copy, so this list is unchanged; the implicit bool test on target treats null and
  /// destroyed Unity objects as absent.
  /// </summary>
  public BattleSlots Excluding(BattleSlotBase target) {
    BattleSlots targets = Copy();
    if (target && Contains(target)) {
      targets.Remove(target);
    }
    return targets;
  }

  public BattleSlots Excluding(BattleSlots targets) {
    BattleSlots copy = Copy();
    if (targets != null) {
      foreach (BattleSlotBase target in targets) {
        if (target && Contains(target)) {
          copy.Remove(target);
        }
      }
    }
    return copy;
  }

  /// <summary>
  /// Compares positions by equality, unlike AtSlot, so a combined mask removes only slots whose
  /// position equals that exact value.
  /// </summary>
  public BattleSlots Excluding(Slots slot) {
    BattleSlots targets = Copy();
    targets.RemoveAll(delegate (BattleSlotBase x) {
        return (x.Slot == slot);
      });
    return targets;
  }

  /// <summary>
  /// Keeps list order and any repeated positions; checkNotPrevious uses it to exclude by position.
  /// </summary>
  public List<Slots> CollectSlots() {
    List<Slots> slots = new List<Slots>();
    foreach (BattleSlotBase slot in this) {
      slots.Add(slot.Slot);
    }
    return slots;
  }

  /// <summary>
  /// Removes every slot at any listed position regardless of fraction, so excluding a previous
  /// Monster at A also drops a Player at A in this list.
  /// </summary>
  public BattleSlots Excluding(List<Slots> slots) {
    BattleSlots list = this.Copy();
    slots.ForEach(delegate(Slots slot) {
        list.RemoveAll(delegate (BattleSlotBase x) {
            return (x.Slot == slot);
          });
      });
    return list;
  }

  /// <summary>
  /// Drops slots holding a dead entity while empty slots stay. It iterates this list and removes
  /// from the copy, so the list being enumerated is never modified.
  /// </summary>
  public BattleSlots ExcludeDead() {
    BattleSlots targets = Copy();
    foreach (BattleSlotBase target in this) {
      if (target.Entity != null && !target.Alive) {
        targets.Remove(target);
      }
    }
    return targets;
  }

  /// <summary>
  /// Drops slots holding a living entity, leaving empty and dead ones.
  /// </summary>
  public BattleSlots ExcludeAlive() {
    BattleSlots targets = Copy();
    foreach (BattleSlotBase target in this) {
      if (target.Entity != null && target.Alive) {
        targets.Remove(target);
      }
    }
    return targets;
  }

  public BattleSlots ExcludeEmpty() {
    BattleSlots targets = Copy();
    foreach (BattleSlotBase target in this) {
      if (target.Entity == null) {
        targets.Remove(target);
      }
    }
    return targets;
  }

  public BattleSlots ExcludeNotEmpty() {
    BattleSlots targets = Copy();
    foreach (BattleSlotBase target in this) {
      if (target.Entity != null) {
        targets.Remove(target);
      }
    }
    return targets;
  }

  /// <summary>
  /// Shallow copy: the slot objects are shared and only the list is new. Going through Append also
  /// drops any duplicates or nulls this list may hold.
  /// </summary>
  public BattleSlots Copy() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      result.Append(slot);
    }
    return result;
  }

  /// <summary>
  /// Unlike Dead, this does not check for an entity and relies on the slot's own Alive value.
  /// </summary>
  public BattleSlots Alive() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Alive) {
        result.Append(slot);
      }
    }
    return result;
  }

  public BattleSlots Dead() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Entity != null && !slot.Alive) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// A slot counts as free when it has no entity or its entity is dead.
  /// </summary>
  public BattleSlots AllFreeSlots() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if ((slot.Entity == null) ||
          (slot.Entity != null && !slot.Alive)) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// The front row is A, Left and Right for both fractions; the fraction checks only exclude slots
  /// of any other fraction value.
  /// </summary>
  public BattleSlots AllFront() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Fraction == Fractions.Player && (slot.Slot == Slots.A || slot.Slot == Slots.Left || slot.Slot == Slots.Right)) {
        result.Append(slot);
      } else if (slot.Fraction == Fractions.Monster && (slot.Slot == Slots.A || slot.Slot == Slots.Left || slot.Slot == Slots.Right)) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// The back row differs by fraction: Monster uses B and C, while Player uses only B.
  /// </summary>
  public BattleSlots AllBack() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Fraction == Fractions.Monster && (slot.Slot == Slots.B || slot.Slot == Slots.C)) {
        result.Append(slot);
      } else if (slot.Fraction == Fractions.Player && (slot.Slot == Slots.B)) {
        result.Append(slot);
      }
    }
    return result;
  }

  public BattleSlots AllEmpty() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Entity == null) {
        result.Append(slot);
      }
    }
    return result;
  }

  public BattleSlots AllNotEmpty() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Entity != null) {
        result.Append(slot);
      }
    }
    return result;
  }

  public BattleSlots AllNotEmptyAndAlive() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (slot.Entity != null && slot.Alive) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// Returns a list of at most one slot; Random.Range with an int maximum is exclusive, so the
  /// index stays within 0..Count-1.
  /// </summary>
  public BattleSlots Random() {
    BattleSlots list = new BattleSlots();
    if (Count > 0) {
      list.Append(this[UnityEngine.Random.Range(0, Count)]);
    }
    return list;
  }

  public BattleSlots NotCharged() {
    BattleSlots result = new BattleSlots();
    foreach (BattleSlotBase slot in this) {
      if (!slot.IsCharged) {
        result.Append(slot);
      }
    }
    return result;
  }

  /// <summary>
  /// Like Random, but returns the slot itself, or null when the list is empty.
  /// </summary>
  public BattleSlotBase Any() {
    return Count > 0 ? this[UnityEngine.Random.Range(0, Count)] : null;
  }

  /// <summary>
  /// Weight table from slot to integer chance. Keys are unique slots, so setting a weight for an
  /// existing slot overwrites it.
  /// </summary>
  public class MoveChances : Dictionary<BattleSlotBase, int> {
    public MoveChances() {}
    public BattleSlotBase Pick {
      get {
        // Delegates the choice to Probability.itemWithProbabilityAndClass with the stored weights.
        return Probability.itemWithProbabilityAndClass(this);
      }
    }

    /// <summary>
    /// Returns every key in enumeration order, including those with zero weight.
    /// </summary>
    public BattleSlots GetSlots() {
      BattleSlots result = new BattleSlots();
      foreach (var key in this) {
        result.Append(key.Key);
      }
      return result;
    }

    /// <summary>
    /// Keeps only slots with a positive weight; WithTargetAndSelected uses this to turn the flank
    /// weights into a target filter.
    /// </summary>
    public BattleSlots GetSlotsWithoutZero() {
      BattleSlots result = new BattleSlots();
      foreach (var key in this) {
        if (key.Value > 0) {
          result.Append(key.Key);
        }
      }
      return result;
    }

    /// <summary>
    /// Only changes the weights of slots already in the table, so an absent position is ignored and
    /// no new targets are added. When several keys fit the position, AtSlot takes the first one in
    /// enumeration order.
    /// </summary>
    public void setBySlot(Slots slot, int ch) {
      var slots = GetSlots();
      var target = slots.AtSlot(slot);
      if (target != null) {
        this[target] = ch;
      }
    }

    public override string ToString() {
      var result = "MoveChances{";
      foreach (var pair in this) {
        result += pair.Key + ":" + pair.Value + ", ";
      }
      result += "}";
      return result;
    }
  }

  /// <summary>
  /// Maps a caster/action relation pair to a fraction: Beneficial/Beneficial gives Player and
  /// Beneficial/other gives Monster, with the mapping flipped when the caster relation is not
  /// Beneficial.
  /// </summary>
  private Fractions getFractionFrom(Relation cr, Relation ar) {
    return cr == Relation.Beneficial ?
      (ar == Relation.Beneficial ? Fractions.Player : Fractions.Monster) :
      (ar == Relation.Beneficial ? Fractions.Monster : Fractions.Player);
  }

  /// <summary>
  /// Resolves the actual targets of an action from the slot picked as selected. The order matters:
  /// the base pipeline runs first, Random narrows the result to one slot, Weak then limits it to
  /// the flank group around the selection, and Selected finally replaces everything with the
  /// selected slot alone.
  /// </summary>
  public BattleSlots WithTargetAndSelected(BattleSlotBase caster, Saga.Database.Entities.Action casterAction, BattleSlotBase selected, BattleSlots previous) {
    if (BattleSlots.DebugTargets) {
      Debug.LogErrorFormat("--WITH TARGETS - CASTER: {0} SELECTED: {1}", caster, selected != null ? selected.Title : "NONE");
    }
    var selectedFraction = selected != null ? selected.Fraction : Fractions.None;
    var selectedSlot = selected != null ? selected.Slot : Slots.None;
    // previous is forwarded so that the Previous and NotPrevious flags see the earlier targets.
    var slots = WithTarget(caster, casterAction, casterAction.Target, previous);
    if ((casterAction.Target & Targets.Random) == Targets.Random && caster.Slot != Slots.None) {
      slots = slots.Random();
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS RANDOM: RANDOM [{0}]", slots);
      }
    }
    // by keys
    if (selectedFraction != Fractions.None && selectedSlot != Slots.None && (casterAction.Target & Targets.Weak) == Targets.Weak) {
      // Builds weights over the already-filtered slots with a default of 0, so only the positions
      // named below survive GetSlotsWithoutZero. For Revive, only occupied dead slots are
      // weighted.
      var item = slots.createMoveChances(caster.Relation, casterAction.Relation, 0, casterAction.Effect == SkillEffects.Revive);
      // The flank comes from the selected slot; a centred selection inherits the caster's flank
      // below.
      var flang = GetFlangIndex(selectedSlot, selectedFraction);
      var cflang = GetFlangIndex(caster.Slot, caster.Fraction);
      var hasFlangs = (casterAction.Target & Targets.Flangs) == Targets.Flangs;
      var hasBackFlangs = (casterAction.Target & Targets.BackFlangs) == Targets.BackFlangs;
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("FLANG: {0} CASTER-SLOT: {1} SELECTED-FRACTION: {2}", flang, selectedSlot, selectedFraction);
      }
      // After this block flang is always -1 or 1. A side caster passes on its own flank, and a
      // centred caster picks a side that actually has a flank slot, choosing at random only when
      // both Left and Right exist.
      if (flang == 0) {
        if (cflang == 0) { // center
          var hasA = slots.AtSlot(Slots.Left) != null;
          var hasB = slots.AtSlot(Slots.Right) != null;
          // Example: with only Left present the result is -1, and with only Right present, or
          // neither, it is 1.
          flang = hasA && hasB ? (UnityEngine.Random.value > 0.5f ? 1 : -1) : hasA ? -1 : 1;
          if (!hasA || !hasB) {
            if (BattleSlots.DebugTargets) {
              Debug.LogWarningFormat("WITH-TARGETS WEAK - FIXED RANDOM FLANG TO {0} [{1}]", flang, slots);
            }
          }
        } else { // flang
          flang = cflang;
        }
      }
      // Monster groups add the back slot on the same side, B on the left and C on the right, while
      // Player groups add B from either side. Here the numbers only matter as being nonzero.
      if (selectedFraction == Fractions.Monster) {
        if (hasFlangs && hasBackFlangs) {
          if (flang == -1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Left, 30);
            item.setBySlot(Slots.B, 15);
          } else if (flang == 1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Right, 30);
            item.setBySlot(Slots.C, 15);
          }
        } else if (hasFlangs) {
          if (flang == -1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Left, 30);
          } else if (flang == 1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Right, 30);
          }
        }
      } else if (selectedFraction == Fractions.Player) {
        if (hasFlangs && hasBackFlangs) {
          if (flang == -1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Left, 30);
            item.setBySlot(Slots.B, 5);
          } else if (flang == 1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Right, 30);
            item.setBySlot(Slots.B, 5);
          } else if (flang == 0) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Left, 10);
            item.setBySlot(Slots.Right, 10);
            item.setBySlot(Slots.B, 10);
          }
        } else if (hasFlangs) {
          if (flang == -1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Left, 30);
          } else if (flang == 1) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Right, 30);
          } else if (flang == 0) {
            item.setBySlot(Slots.A, 70);
            item.setBySlot(Slots.Left, 15);
            item.setBySlot(Slots.Right, 15);
          }
        }
      }
      // Example: a Monster selected at Left with Flangs and BackFlangs yields A, Left and B,
      // limited to those that passed the earlier filters.
      slots = item.GetSlotsWithoutZero();
      // When no named position survived the earlier filters, this falls back to all weighted
      // candidates rather than returning nothing.
      if (slots.Count == 0) {
        slots = item.GetSlots();
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS-SELECTED: WEAK [{0}] - COUNT = 0", slots);
        }
      } else {
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS-SELECTED: WEAK [{0}] FRACTION: {1} FLANG: {2}", slots, selectedFraction, flang);
        }
      }
    }
    
    // Appending first ensures the selected slot is returned even if the pipeline filtered it out;
    // Specifically then discards everything else.
    if ((casterAction.Target & Targets.Selected) == Targets.Selected) {
      slots.Append(selected);
      slots = slots.Specifically(selected);
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS-SELECTED: SELECTED [{0}]", slots);
      }
      return slots;
    }

    if (BattleSlots.DebugTargets) {
      Debug.LogWarningFormat("WITH-TARGETS-SLEECTED: NO-SELECTED [{0}]", slots);
    }
    return slots;
  }

  /// <summary>
  /// Variant with no caster object. It skips the Random and Weak logic, and under Selected it keeps
  /// the selected slot only if it survived filtering, returning an empty list otherwise.
  /// </summary>
  public BattleSlots WithTargetAndSelected(Targets casterActionTarget, Relation casterRelation, Relation casterActionRelation, Fractions casterFraction, Slots casterSlot, BattleSlotBase selected, BattleSlots previous) {
    var withTargets = WithTarget(casterActionTarget, casterRelation, casterActionRelation, casterFraction, casterSlot, null, previous);
    if ((casterActionTarget & Targets.Selected) == Targets.Selected) {
      return withTargets.Specifically(selected);
    }
    return withTargets;
  }

  /// <summary>
  /// Front, Tank and Back add slots from the whole collection, not from the list being built, so
  /// several of these flags together union their rows.
  /// </summary>
  private void checkFront(Targets casterActionTarget, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.Front) == Targets.Front) {
      slots.Append(AllFront());
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS: FRONT [{0}]", slots);
      }
    }
  }

  private void checkTank(Targets casterActionTarget, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.Tank) == Targets.Tank) {
      slots.Append(AtSlot(Slots.A));
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS: TANK [{0}]", slots);
      }
    }
  }

  private void checkBack(Targets casterActionTarget, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.Back) == Targets.Back) {
      slots.Append(AllBack());
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS: BACK [{0}]", slots);
      }
    }
  }
  /// <summary>
  /// With a null caster, Append does nothing and Excluding returns an unchanged copy. The later
  /// relation step can still remove an added caster if its relation does not match.
  /// </summary>
  private void checkSelf(Targets casterActionTarget, BattleSlotBase caster, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.Self) == Targets.Self) {
      slots.Append(caster);
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS: SELF [{0}]", slots);
      }
    } else {
      slots = slots.Excluding(caster);
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS: NO-SELF [{0}]", slots);
      }
    }
  }

  /// <summary>
  /// Empty and dead are two independent filters unless both flags are set. Example: with neither
  /// flag only occupied living slots remain; Free alone keeps empty slots; Dead alone keeps
  /// occupied dead slots; Free with Dead keeps everything that is not occupied and alive.
  /// </summary>
  private void checkFreeOrDead(Targets casterActionTarget, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.Free) == Targets.Free && (casterActionTarget & Targets.Dead) == Targets.Dead) {
      slots = slots.Excluding(AllNotEmptyAndAlive());
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS: FREE & DEAD [{0}]", slots);
      }
    } else {
      if ((casterActionTarget & Targets.Free) == Targets.Free) {
        slots = slots.ExcludeNotEmpty();
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS: NO NO-EMPTY [{0}]", slots);
        }
      } else {
        slots = slots.ExcludeEmpty();
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS: NO-EMPTY [{0}]", slots);
        }
      }
      if ((casterActionTarget & Targets.Dead) == Targets.Dead) {
        slots = slots.ExcludeAlive();
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS: NO-ALIVE [{0}]", slots);
        }
      } else {
        slots = slots.ExcludeDead();
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS: NO-DEAD [{0}]", slots);
        }
      }
    }
  }

  /// <summary>
  /// Previous replaces the list outright with a copy of the earlier targets, discarding what the
  /// row and state steps produced; with no previous list the result is empty.
  /// </summary>
  private void checkPrevious(Targets casterActionTarget, BattleSlots previous, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.Previous) == Targets.Previous) {
      if (previous == null) {
        slots = new BattleSlots();
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS: PREVIOUS-NULL [{0}]", slots);
        }
      } else {
        slots = previous.Copy();
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS: PREVIOUS [{0}]", slots);
        }
      }
    }
  }

  /// <summary>
  /// Excludes by position through CollectSlots, so any slot at a previously hit position is
  /// dropped, whatever its fraction.
  /// </summary>
  private void checkNotPrevious(Targets casterActionTarget, BattleSlots previous, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.NotPrevious) == Targets.NotPrevious) {
      if (previous != null) {
        slots = slots.Excluding(previous.CollectSlots());
        if (BattleSlots.DebugTargets) {
          Debug.LogWarningFormat("WITH-TARGETS: NOT-PREVIOUS [{0}]\nPREVIOUS({1})", slots, previous != null ? previous.ToString() : "NONE");
        }
      }
    }
  }

  private void checkRelation(Relation casterRelation, Relation casterActionRelation, ref BattleSlots slots) {
    slots = slots.WithRelation(casterRelation, casterActionRelation);
    if (BattleSlots.DebugTargets) {
      Debug.LogWarningFormat("WITH-TARGETS: RELATION [{0}] CASTER: {1} CASTER-ACTION: {2}", slots, casterRelation, casterActionRelation);
    }
  }

  /// <summary>
  /// Removes the flank opposite the caster. Example: a Monster caster at Left (flank -1) drops
  /// Monster Right and C and Player Right, while a caster at a centre position removes nothing.
  /// </summary>
  private void checkWeak(Targets casterActionTarget, Relation casterRelation, BattleSlotBase caster, Slots casterSlot, Fractions casterFraction, ref BattleSlots slots) {
    if ((casterActionTarget & Targets.Weak) == Targets.Weak) {
      // An explicit caster's slot takes precedence over casterSlot.
      var flangIndex = GetFlangIndex(caster != null ? caster.Slot : casterSlot, casterFraction);
      if (flangIndex == -1) { // left
        var copy = slots.Copy();
        foreach (var slot in copy) {
          if (slot.Fraction == Fractions.Monster) {
            if (slot.Slot == Slots.Right) {
              slots.Remove(slot);
            } else if (slot.Slot == Slots.C) {
              slots.Remove(slot);
            }
          } else if (slot.Fraction == Fractions.Player) {
            if (slot.Slot == Slots.Right) {
              slots.Remove(slot);
            }
          }
        }
      } else if (flangIndex == 1) { // right
        var copy = slots.Copy();
        foreach (var slot in copy) {
          if (slot.Fraction == Fractions.Monster) {
            if (slot.Slot == Slots.Left) {
              slots.Remove(slot);
            } else if (slot.Slot == Slots.B) {
              slots.Remove(slot);
            }
          } else if (slot.Fraction == Fractions.Player) {
            if (slot.Slot == Slots.Left) {
              slots.Remove(slot);
            }
          }
        }
      }
      if (BattleSlots.DebugTargets) {
        Debug.LogWarningFormat("WITH-TARGETS: WEAK [{0}]", slots);
      }
    }
  }

  /// <summary>
  /// Starts from an empty list and applies the steps in a fixed order: the row steps add slots,
  /// then the state, previous, flank, self and relation steps filter or replace them. Because
  /// Previous runs after the state step, a Previous result is not filtered for empty or dead slots,
  /// but it still goes through Weak, Self and Relation.
  /// </summary>
  public BattleSlots WithTarget(Targets casterActionTarget, Relation casterRelation, Relation casterActionRelation, Fractions casterFraction, Slots casterSlot, BattleSlotBase caster = null, BattleSlots previous = null) {
    var slots = new BattleSlots();
    if (caster == null) {
      // Without a caster object, the caster is looked up by relation and position so that the Self
      // step can add or exclude it.
      caster = WithRelation(casterRelation).AtSlot(casterSlot);
    }
    if (BattleSlots.DebugTargets) {
      Debug.LogErrorFormat("--CASTER ACTION TARGET: {0}", casterActionTarget);
    }
    checkTank(casterActionTarget, ref slots);
    checkFront(casterActionTarget, ref slots);
    checkBack(casterActionTarget, ref slots);
    checkFreeOrDead(casterActionTarget, ref slots);
    checkPrevious(casterActionTarget, previous, ref slots);
    checkNotPrevious(casterActionTarget, previous, ref slots);
    checkWeak(casterActionTarget, casterRelation, caster, casterSlot, casterFraction, ref slots);
    checkSelf(casterActionTarget, caster, ref slots);
    checkRelation(casterRelation, casterActionRelation, ref slots);
    GameConsole.LogFormat("CASTER TARGET: {0} -> [{1}]", casterActionTarget, slots.ToString());
    return slots;
  }

  /// <summary>
  /// Left is -1 and Right is 1 for both fractions. For Monster the back slots also have sides, B
  /// with -1 and C with 1, while every other position, including Player B, is 0.
  /// </summary>
  public int GetFlangIndex(Slots slot, Fractions fraction) {
    if (fraction == Fractions.Monster) {
      if (slot == Slots.Left) {
        return -1;
      } else if (slot == Slots.B) {
        return -1;
      } else if (slot == Slots.Right) {
        return 1;
      } else if (slot == Slots.C) {
        return 1;
      } else {
        return 0;
      }
    } else {
      if (slot == Slots.Left) {
        return -1;
      } else if (slot == Slots.Right) {
        return 1;
      } else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Targets.None means the action's own target mask is used.
  /// </summary>
  public BattleSlots WithTarget(BattleSlotBase caster, Saga.Database.Entities.Action casterAction, Targets casterActionTarget = Targets.None, BattleSlots previous = null) {
    return WithTarget(casterActionTarget == Targets.None ? casterAction.Target : casterActionTarget, caster.Relation, casterAction.Relation, caster.Fraction, caster.Slot, caster, previous);
  }

  /// <summary>
  /// Candidates come from BattleSlotBase.refineSlotsByAction, not from this list's contents, and
  /// are filtered through WithTarget with no previous list, so Previous yields nothing. Returns an
  /// empty list when the caster is null or dead.
  /// </summary>
  public BattleSlots FindPossibleTargets(BattleSlotBase caster, bool anyIfNone = true) {
    BattleSlots targets = new BattleSlots();
    if (caster && caster.Alive) {
      SkillInfo skill = caster.ActiveSkill;
      if (skill != null) {
        Saga.Database.Entities.Action action = skill.mainAction;
        if (action != null) {
          BattleSlots withStatsAndEffects = BattleSlotBase.refineSlotsByAction (action.Effect, action.Stats);
          BattleSlots result = withStatsAndEffects.WithTarget(action.Target, caster.Relation, action.Relation, caster.Fraction, Slots.None, caster, null);
          foreach (BattleSlotBase slot in result) {
            targets.Append(slot);
          }
          // The fallback ignores the target mask and returns every slot that matches the relation.
          if (anyIfNone && targets.Count == 0) {
            withStatsAndEffects = withStatsAndEffects.WithRelation(caster.Relation, action.Relation);
            targets.Append(withStatsAndEffects);
            GameConsole.LogWarning("Didn't found possible targets");
            GameConsole.LogWarningFormat("OTHERS: {0}", withStatsAndEffects.ToString());
            GameConsole.LogWarningFormat("SELECTED: {0}", targets.ToString());
          }
        } else {
          GameConsole.LogError("Caster active skill's main action is null!");
        }
      } else {
        GameConsole.LogError("Caster active skill is null!");
      }
    }
    return targets;
  }
  
  /// <summary>
  /// Reach by position: A reaches A, Left, Right and B; Left and Right reach themselves, A and B; B
  /// reaches all four; any other caster position reaches nothing.
  /// </summary>
  private bool isInRangeOfUnitBuff(Slots casterSlot, Slots targetSlot) {
    if (casterSlot == Slots.A) {
      if (targetSlot == Slots.A) { return true; }
      else if (targetSlot == Slots.Left) { return true; }
      else if (targetSlot == Slots.Right) { return true; }
      else if (targetSlot == Slots.B) { return true; }
    } else if (casterSlot == Slots.Left) {
      if (targetSlot == Slots.Left) { return true; }
      else if (targetSlot == Slots.A) { return true; }
      else if (targetSlot == Slots.B) { return true; }
    } else if (casterSlot == Slots.Right) {
      if (targetSlot == Slots.Right) { return true; }
      else if (targetSlot == Slots.A) { return true; }
      else if (targetSlot == Slots.B) { return true; }
    } else if (casterSlot == Slots.B) {
      if (targetSlot == Slots.B) { return true; }
      else if (targetSlot == Slots.Left) { return true; }
      else if (targetSlot == Slots.Right) { return true; }
      else if (targetSlot == Slots.A) { return true; }
    }
    return false;
  }

  /// <summary>
  /// Treats the item as cast from the Beneficial Player side with no caster object and no position,
  /// using only the main action; actions maps that action to the same slots.
  /// </summary>
  public BattleSlots FindPossibleTargetsForAnItem(SkillInfo casterSkill, out Dictionary<Saga.Database.Entities.Action, BattleSlots> actions) {
    BattleSlots targets = new BattleSlots();
    actions = new Dictionary<Saga.Database.Entities.Action, BattleSlots>();
    if (casterSkill != null) {
      Saga.Database.Entities.Action action = casterSkill.mainAction;
      if (action != null) {
        actions[action] = new BattleSlots();
        BattleSlots withStatsAndEffects = BattleSlotBase.refineSlotsByAction(action.Effect, action.Stats);
        withStatsAndEffects = withStatsAndEffects.WithTarget(action.Target, Relation.Beneficial, action.Relation, Fractions.Player, Slots.None, null, null);
        GameConsole.Log(withStatsAndEffects.ToString());
        foreach (BattleSlotBase slot in withStatsAndEffects) {
          targets.Add(slot);
          actions[action].Append(slot);
        }
      } else {
        GameConsole.LogWarning("Item caster main action is null!");
      }
    } else {
      GameConsole.LogWarning("Item caster skill is null!");
    }
    return targets;
  }

  /// <summary>
  /// Gives every slot the same starting weight.
  /// </summary>
  public MoveChances createMoveChances(BattleSlots slots, int defaultChance = 100) {
    MoveChances result = new MoveChances();
    foreach (var slot in slots) {
      result[slot] = defaultChance;
    }
    return result;
  }

  /// <summary>
  /// Candidates are filtered by the caster-relative relation; with selectDead only occupied dead
  /// slots are candidates.
  /// </summary>
  public MoveChances createMoveChances(Relation casterRelation, Relation casterActionRelation, int defaultChance = 100, bool selectDead = false) {
    MoveChances result = new MoveChances();
    BattleSlots targets = null;
    if (selectDead) {
      targets = this.Dead().WithRelation(casterRelation, casterActionRelation);
    } else {
      targets = this.WithRelation(casterRelation, casterActionRelation);
    }
    return createMoveChances(targets, defaultChance);
  }

  /// <summary>
  /// Returns an empty list when the caster is null or dead or has no active skill.
  /// </summary>
  public BattleSlots FindAffectedTargets(BattleSlotBase caster, BattleSlotBase selected, bool anyIfNone) {
    if (caster && caster.Alive) {
      SkillInfo skill = caster.ActiveSkill;
      if (skill != null) {
        Saga.Database.Entities.Action action = skill.mainAction;
        return FindAffectedTargets(caster, action, selected, anyIfNone);
      }
    }
    return new BattleSlots();
  }

  /// <summary>
  /// The anyIfNone fallback drops the target mask and keeps every relation-matching slot, cut down
  /// to one random slot when the action has the Selected bit.
  /// </summary>
  public BattleSlots FindAffectedTargets(BattleSlotBase caster, Saga.Database.Entities.Action casterAction, BattleSlotBase selected, bool anyIfNone) {
    if (casterAction != null) {
      if (BattleSlots.DebugTargets) {
        Debug.LogFormat("[FindAffectedTragets] CASTER: {0} SELECTED: {1}",
                        caster != null ? caster.Title : "GOD",
                        selected != null ? selected.Title : "DEVIL");
      }
      BattleSlots withStatsAndEffects = BattleSlotBase.refineSlotsByAction (casterAction.Effect, casterAction.Stats);
      BattleSlots result = withStatsAndEffects.WithTargetAndSelected(caster, casterAction, selected, null);
      if (anyIfNone && result.Count == 0) {
        GameConsole.LogWarning("[FindAffectedTargets] Didn't found a target for find selected target");
        withStatsAndEffects = BattleSlotBase.refineSlotsByAction (casterAction.Effect, casterAction.Stats);
        result = withStatsAndEffects.WithRelation(caster.Relation, casterAction.Relation);
        if ((casterAction.Target & Targets.Selected) != 0) {
          // YES, THIS IS OKAY, JUST ANY RANDOM
          result = result.Random();
        }
        GameConsole.LogWarningFormat("[FindAffectedTargets] Returned {0} instead", result);
      }
      return result;
    }
    return new BattleSlots();
  }

  /// <summary>
  /// Prefers, at random, a movable caster of the given relation for whom a selected target exists
  /// on BattleController.Instance.AllSlots rather than on this list. Without such a caster and with
  /// anyIfNone set, it returns the first caster whose main action has neither effect nor stats, and
  /// otherwise null.
  /// </summary>
  public BattleSlotBase FindCaster(Relation relation, bool anyIfNone = true) {
    BattleSlots casters = WithRelation(relation).CanMove();
    BattleSlots casterWithTarget = new BattleSlots();
    foreach (BattleSlotBase caster in casters) {
      BattleSlotBase target = BattleController.Instance.AllSlots.FindSelectedTarget(caster, true);
      if (target != null) {
        casterWithTarget.Append(caster);
      }
    }
    BattleSlotBase result = casterWithTarget.Any();
    if (result == null && anyIfNone) {
      foreach (BattleSlotBase caster in casters) {
        if (caster.ActiveSkill.mainAction.Effect == SkillEffects.None && caster.ActiveSkill.mainAction.Stats == SkillStats.None) {
          return caster;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Picks one target. Weights start at 1 so every candidate stays possible, and for Detrimental
  /// Weak actions the caster's own flank raises A and its side. Example: a caster at Left with
  /// Flangs only gives A 70, Left 30 and every other candidate 1.
  /// </summary>
  public BattleSlotBase FindSelectedTarget(BattleSlotBase caster, Saga.Database.Entities.Action casterAction, BattleSlots previous, bool anyIfNone = true) {
    BattleSlotBase selected = null;
    if (casterAction != null) {
      BattleSlots withStatsAndEffects = BattleSlotBase.refineSlotsByAction (casterAction.Effect,  casterAction.Stats);
      if (BattleSlots.FindSelectedTargetWillSelectSpecificSlot == Slots.None) {
        var selectable = withStatsAndEffects.WithTarget(casterAction.Target, caster.Relation, casterAction.Relation, caster.Fraction, caster.Slot, caster, previous);
        if (casterAction.Relation == Relation.Detrimental) {
          if ((casterAction.Target & Targets.Weak) == Targets.Weak) {
            var item = selectable.createMoveChances(caster.Relation, casterAction.Relation, 1, casterAction.Effect == SkillEffects.Revive);
            var flang = GetFlangIndex(caster.Slot, caster.Fraction);
            var hasFlangs = (casterAction.Target & Targets.Flangs) == Targets.Flangs;
            var hasBackFlangs = (casterAction.Target & Targets.BackFlangs) == Targets.BackFlangs;
            if (hasFlangs && hasBackFlangs) {
              if (flang == -1) {
                item.setBySlot(Slots.A, 70);
                item.setBySlot(Slots.Left, 30);
                item.setBySlot(Slots.B, 15);
              } else if (flang == 1) {
                item.setBySlot(Slots.A, 70);
                item.setBySlot(Slots.Right, 30);
                item.setBySlot(Slots.C, 15);
              } else if (flang == 0) {
                item.setBySlot(Slots.A, 70);
                item.setBySlot(Slots.Left, 15);
                item.setBySlot(Slots.Right, 15);
                item.setBySlot(Slots.B, 15);
                item.setBySlot(Slots.C, 15);
              }
            } else if (hasFlangs) {
              if (flang == -1) {
                item.setBySlot(Slots.A, 70);
                item.setBySlot(Slots.Left, 30);
              } else if (flang == 1) {
                item.setBySlot(Slots.A, 70);
                item.setBySlot(Slots.Right, 30);
              } else if (flang == 0) {
                item.setBySlot(Slots.A, 70);
                item.setBySlot(Slots.Left, 15);
                item.setBySlot(Slots.Right, 15);
              }
            }
            selected = item.Pick;
          } else {
            var item = selectable.createMoveChances(caster.Relation, casterAction.Relation, 1, casterAction.Effect == SkillEffects.Revive);
            selected = item.Pick;
          }
        } else {
          var item = selectable.createMoveChances(caster.Relation, casterAction.Relation, 1, casterAction.Effect == SkillEffects.Revive);
          selected = item.Pick;
        }
      } else {
        Debug.LogWarningFormat("OVERRIDEN BY FindSelectedTargetWillSelectSpecificSlot({0} / [{1}])", FindSelectedTargetWillSelectSpecificSlot, withStatsAndEffects.ToString());
        // The override path picks the relation-matching slot at the forced position and ignores
        // the target mask.
        selected = withStatsAndEffects.WithRelation(caster.Relation, casterAction.Relation).AtSlot(FindSelectedTargetWillSelectSpecificSlot);
      }
      // The fallback picks any random slot; when the target mask is exactly Self, the relation
      // filter is skipped and the whole refined set is eligible.
      if (anyIfNone && selected == null) {
        if (casterAction.Target != Targets.Self) {
          withStatsAndEffects = withStatsAndEffects.WithRelation(caster.Relation, casterAction.Relation);
        }
        selected = withStatsAndEffects.Any();
        GameConsole.LogWarning("Didn't found a target for find selected target");
        GameConsole.LogWarningFormat("OTHERS: {0}", withStatsAndEffects.ToString());
        GameConsole.LogWarningFormat("SELECTED: {0}", selected != null ? selected.Title : "NONE");
      }
    } else {
      GameConsole.LogError("Main skill action is null");
    }
    return selected;
  }

  /// <summary>
  /// Passes null for previous, so actions with the Previous flag find no candidates before the
  /// anyIfNone fallback.
  /// </summary>
  public BattleSlotBase FindSelectedTarget(BattleSlotBase caster, bool anyIfNone = true) {
    return FindSelectedTarget(caster, null, anyIfNone);
  }

  public BattleSlotBase FindSelectedTarget(BattleSlotBase caster, BattleSlots previous, bool anyIfNone = true) {
    BattleSlotBase selected = null;
    SkillInfo skill = caster.ActiveSkill;
    if (skill != null) {
      Saga.Database.Entities.Action casterAction = skill.mainAction;
      if (casterAction != null) {
        selected = FindSelectedTarget(caster, casterAction, previous, anyIfNone);
      } else {
        GameConsole.LogError("Main skill action is null");
      }
    } else {
      GameConsole.LogError("Skill is null");
    }
    return selected;
  }

  /// <summary>
  /// Fills selected through the ref parameter. The selection uses the caster's active skill through
  /// FindSelectedTarget, while casterSkill's main action drives the affected targets. When nothing
  /// is found, a random living Beneficial-relation slot becomes the only target.
  /// </summary>
  public BattleSlots FindAffectedTargetsForAMonster(BattleSlotBase caster, SkillInfo casterSkill, ref BattleSlotBase selected) {
    BattleSlots targets = new BattleSlots();
    if (caster && caster.Alive && casterSkill != null) {
      Saga.Database.Entities.Action casterAction = casterSkill.mainAction;
      BattleSlots withStatsAndEffects = BattleSlotBase.refineSlotsByAction (casterAction.Effect, casterAction.Stats);
      selected = FindSelectedTarget(caster, true);
      if (selected == null && casterAction.Effect != SkillEffects.RefreshSelfCharge) {
        // Falls back to a random living slot as seen by a Detrimental caster, except for
        // RefreshSelfCharge.
        selected = this.Alive().WithRelation(Relation.Detrimental, casterAction.Relation).Any();
      }
      withStatsAndEffects = withStatsAndEffects.WithTargetAndSelected(caster, casterAction, selected, null);
      if (withStatsAndEffects.Count == 0) {
        withStatsAndEffects.Add(Alive().WithRelation(Relation.Beneficial).Any());
      }
      foreach (BattleSlotBase slot in withStatsAndEffects) {
        targets.Append(slot);
      }
    }
    return targets;
  }

  /// <summary>
  /// Sets the chance to 0 for the position of every slot that is not alive; the indexer adds the
  /// key when it is absent.
  /// </summary>
  public void normalizeSlotChancesCheckAlive(ref Dictionary<Slots, float> chances) {
    foreach (BattleSlotBase item in this) {
      if (!item.Alive) {
        chances[item.Slot] = 0;
      }
    }
  }

  public BattleSlots FindAffectedTargetsForAnItem(SkillInfo casterSkill, BattleSlotBase selected, out Dictionary<Saga.Database.Entities.Action, BattleSlots> actions) {
    return FindAffectedTargetsForAnItem(casterSkill.Actions, selected, out actions);
  }

  /// <summary>
  /// Runs each action separately: the candidates are living slots, or dead slots for Revive, passed
  /// through the caster-less WithTargetAndSelected as the Beneficial Player side. targets is the
  /// duplicate-free union, and actions maps each action to its own targets, so a repeated action
  /// keeps only its last result.
  /// </summary>
  public BattleSlots FindAffectedTargetsForAnItem(ActionList casterSkillActions, BattleSlotBase selected, out Dictionary<Saga.Database.Entities.Action, BattleSlots> actions) {
    BattleSlots targets = new BattleSlots();
    actions = new Dictionary<Saga.Database.Entities.Action, BattleSlots>();
    if (casterSkillActions != null) {
      foreach (Saga.Database.Entities.Action casterAction in casterSkillActions) {
        actions[casterAction] = new BattleSlots();
        BattleSlots withStatsAndEffects = Alive().Copy();
        if (casterAction.Effect == SkillEffects.Revive) {
          GameConsole.LogWarning("Due to Resurrect: ");
          withStatsAndEffects = Dead().Copy();
          foreach (var x in withStatsAndEffects) {
            GameConsole.LogWarning(x.Title);
          }
        }
        var withTarget = withStatsAndEffects.WithTargetAndSelected(casterAction.Target, Relation.Beneficial,
                                                                                                              casterAction.Relation,
                                                                                                              Fractions.Player,
                                                                                                              Slots.None,
                                                                                                              selected,
                                                                                                              null);
        foreach (BattleSlotBase slot in withTarget) {
          targets.Append(slot);
          actions[casterAction].Append(slot);
        }
      }
    }
    return targets;
  }

  /// <summary>
  /// Each title is followed by ", ", including the last one; an empty list yields an empty string.
  /// </summary>
  public override string ToString() {
    string result = string.Empty;
    foreach (BattleSlotBase target in this) {
      result += string.Format("{0}, ", target.Title);
    }
    return result;
  }
}
