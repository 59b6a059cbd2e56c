/*
 * Holds one battle unit in a slot and mirrors its state onto a SlotHelper view: thumbnail, skill
 * icons, health, cooldown, charge, effects, root and frozen visuals. Initialize must run first; it
 * sets the skin, skill sprites, charge, persistent stats, cooldown rate and life, in that order.
 * Most overrides call the base version first and then update the helper only when one is assigned.
 * setState and the charge callbacks tint the selection image by relation and by the effect of the
 * pending action. Drag gestures are turned into a target slot, checked against the slotsCanDragTo
 * mask, and resolved by swapWithSlot, which exchanges Slot values and animates both units.
 */
using System;
using System.Collections.Generic;
using Saga.Database.Entities;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using Saga.Database;
using Saga.Common;


using Action = Saga.Database.Entities.Action;

public class BattleSlotUnit : BattleSlotBase, IChargeHandler, IDragDirectionHandler
{
    # region Constructors

    public BattleSlotUnit()
    {

    }

    # endregion

    # region Attributes

    public SlotHelper helper;

    /// <summary>
    /// Bit mask of slots this unit may be dragged into. The default allows all five,
    /// resetSlotMovement restores it, and enableSlotMovement replaces it wholesale.
    /// </summary>
    public Slots slotsCanDragTo = Slots.Slot1 | Slots.Slot2 | Slots.Slot4 | Slots.Slot8 | Slots.Slot16;
    # endregion

    # region Properties
    public UnitInfo Unit
    {
        get { return Entity;}
        set { Entity = value;}
    }
    # endregion

    # region Public Methods

    public override bool Initialize(UnitInfo info, BalanceAsset balance)
	{
        // The view is touched only if the base initialization succeeds; otherwise false is
        // returned. A null Unit still returns true, after setEmpty.
        if (base.Initialize(info, balance))
		{
            if (Unit != null)
            {
				GameConsole.LogFormat ("[UNIT-INITIALIZE] {0}", this.Title);

                // update skin;
				setSkin(Unit.Skin);

				// initialize skills spirte
				SpriteManager skillsSpriteManager = SpriteManager.findManagerByNameOrAdd("skills");
				// The sprite count follows Skills.Count. A null entry leaves its sprite index
				// unset rather than shifting later icons.
				int skillsCount = Skills.Count;

			    if (helper)
			    {
			        helper.skillHelper.setSpritesCount(skillsCount);

			        for (int i = 0; i < skillsCount; i++)
			        {
			            SkillInfo s = Skills[i];

			            if (s != null)
			            {
			                helper.skillHelper.setSprite(i, skillsSpriteManager.findSpriteByName(s.Icon));
			            }
			        }
			    }

			    // update super skill, and cooldown skills
				SuperSkillCooldown = SuperSkillRate;

			    // The charge display starts at 0 out of SuperSkillRate, matching
			    // SuperSkillCooldown set just above.
			    if (helper)
			    {
			        helper.updateChargeValues(0, SuperSkillRate);
			    }

			    // update cooldowns skills
				updateSkill();

				// initialize persistent stats for unit
				foreach (PersistentStat temp in info.Stats)
				{
					// Clamps each persistent value to at most zero and writes it back into the
					// stat entry: 5 becomes 0, -3 stays -3.
					temp.Value = Mathf.Min(0, temp.Value);

					statsRel.affectStatWithValue(temp.Stat, temp.Value, true);

					// Each stat is applied to statsRel and then refreshed. The log reads
					// statsActual afterwards, so it shows the value with the persistent stat
					// included.
					updateStats(temp.Stat, SkillEffects.None);

					GameConsole.LogFormat("[PERSISTENT STAT][{0}]: {1}:{2} NOW = {3}", this.Title, temp.Stat, temp.Value, this.statsActual.getStatValue(temp.Stat));
				}

				// update cooldowns rate
				updateCooldownRate();

				// update life
				if (!Unit.IsAlive)
				{              
					// Life is set after the stat loop, so statsActual.HP in the alive branch is
					// read once the persistent stats have been applied. A dead unit gets full
					// total life but zero actual life.
					Debug.LogError("UNIT IS ALIVE WAS FALSE FROM DATABASE!. SETTING DEAD");
					setDead();

					setTotalLife(statsBase.HP);
					setActualLife(0);

					Alive = false;
				}
				else
				{
					setTotalLife(statsBase.HP);
					setActualLife(statsActual.HP);

					Alive = true;
				}
            }
			else
			{
				setEmpty();
			}
       
            return true;
        }
        return false;
    }

	/// <summary>
	/// Only the helper receives the effect here; the base addEffect is not called.
	/// </summary>
	public override void addEffect(Effect temp)
	{
	    if (helper)
	    {
	        helper.addEffect(temp);
	    }
	}
    # endregion

    # region  Handle state

    public override void setState(BattleSlotStates newState, ActionDescriptor newAction = null)
    {
        // This runs before base.setState because State still holds the old value here. Deselection
        // fires only on a transition into Default, not when Default is set again.
        if (newState == BattleSlotStates.Default && State != BattleSlotStates.Default)
        {
            setDeselected();
        }
        base.setState(newState, newAction);

        // The base state has already changed at this point. Only the visual tint is skipped when
        // there is no helper or controller.
        if (helper == null || BattleController.Instance == null)
		{
			return;
		}

        switch (newState)
        {
            case BattleSlotStates.Default:
                helper.imageSelection.GetComponent<BattleSlotSelector>().startAnimation(SelectorAnimations.FadeIn, BattleController.Instance.unitDeselected, 0.15f, 0);
                updateCooldownRate();
                break;
            case BattleSlotStates.Selected:
                if (Relation == Relation.Friend)
                {
                    helper.imageSelection.GetComponent<BattleSlotSelector>().startAnimation(SelectorAnimations.FadeIn, BattleController.Instance.unitSelected, 0.15f, 0);
                }
                else if (Relation == Relation.Enemy)
                {
                    helper.imageSelection.GetComponent<BattleSlotSelector>().startAnimation(SelectorAnimations.FadeIn, BattleController.Instance.enemySelected, 0.15f, 0);
                }
                break;
            case BattleSlotStates.SelectedWithAction:
		        // Colour by main effect: DoHeal, DoBuff, DoRevive, EnableRage and DoRoot use
		        // unitBuff, and DoDebuff uses enemyDebuff. DoDamage, DoHealHP, any other effect
		        // and a null action keep unitAttack.
		        Color unitType = BattleController.Instance.unitAttack;
				if (newAction != null)
		        {
		            if (newAction.skill.mainAction.Effect == SkillEffects.DoHeal)
		            {
		                unitType = BattleController.Instance.unitBuff;
		            }
		            else if (newAction.skill.mainAction.Effect == SkillEffects.DoDamage)
		            {
		                unitType = BattleController.Instance.unitAttack;
		            }
		            else if (newAction.skill.mainAction.Effect == SkillEffects.DoHealHP)
		            {
		                unitType = BattleController.Instance.unitAttack;
		            }
		            else if (newAction.skill.mainAction.Effect == SkillEffects.DoDebuff)
		            {
		                unitType = BattleController.Instance.enemyDebuff;
		            }
		            else if (newAction.skill.mainAction.Effect == SkillEffects.DoBuff)
		            {
		                unitType = BattleController.Instance.unitBuff;
		            }
		            else if (newAction.skill.mainAction.Effect == SkillEffects.DoRevive)
		            {
		                unitType = BattleController.Instance.unitBuff;
		            }
		            else if (newAction.skill.mainAction.Effect == SkillEffects.EnableRage)
		            {
		                unitType = BattleController.Instance.unitBuff;
		            }
		            else if (newAction.skill.mainAction.Effect == SkillEffects.DoRoot)
		            {
		                unitType = BattleController.Instance.unitBuff;
		            }
		        }

				// Both relations use the same colour. A slot whose relation is neither Friend nor
				// Enemy gets no animation.
				if(Relation == Relation.Friend)
				{
                    helper.imageSelection.GetComponent<BattleSlotSelector>().startAnimation(SelectorAnimations.FadeIn, unitType, 0.15f, 0);
				}
				else if (Relation == Relation.Enemy)
				{
                    helper.imageSelection.GetComponent<BattleSlotSelector>().startAnimation(SelectorAnimations.FadeIn, unitType, 0.15f, 0);
				}
                break;
            case BattleSlotStates.Dead:
                helper.imageSelection.GetComponent<BattleSlotSelector>().startAnimation(SelectorAnimations.FadeIn, BattleController.Instance.unitDead, 0.15f, 0);
                break;
            case BattleSlotStates.DeadWithAction:
                helper.imageSelection.GetComponent<BattleSlotSelector>().startAnimation(SelectorAnimations.FadeIn, BattleController.Instance.unitBuff, 0.15f, 0);
            break;
            case BattleSlotStates.Inactive:
                // The inactive overlay is only switched on here; none of the other states turns it
                // off.
                helper.imageInactive.gameObject.SetActive(true);
                break;
        }
    }

    public override void setEmpty()
    {
        base.setEmpty();
    }
    # endregion

    # region  Hit Test

    /// <summary>
    /// Needs a Collider2D on the same GameObject. OverlapPoint treats the position as a world-space
    /// point.
    /// </summary>
    public override bool hitTest(Vector2 position)
    {
        // using the collider 2d to check for overlap
        if (GetComponent<Collider2D>().OverlapPoint(position))
        {
            return true;
        }
        return false;
    }

    # endregion

    # region Set Skin

    public override void setSkin(string value)
    {
		// A missing thumbnail only logs a warning and leaves the previous thumbnail in place.
		Sprite thumb = (Sprite)ResourcesLoader.Load<Sprite>(value, ResourcesLoaderType.ThumbCharacters);

		// evaluating sprite
		if (thumb != null)
        {
            if (helper)
            {				
                helper.setThumbnail(thumb);
            }
        }
        else
        {
			GameConsole.LogWarning(string.Format("Error initializing unit {0}. Invalid skin '{1}'!", Slot.ToString(), value));
        }
    }

    # endregion

    # region Ovveride Methods

    public override void OnDeadth()
    {
        base.OnDeadth();
        resetLocalEffects();

        setActualLife(0);

        if (helper != null)
        {
            if (BattleController.Instance != null)
            {
                // Effects this unit owns on other living slots are removed unless they are
                // action-finite or conditional. Finite and conditional effects outlive their
                // owner.
                BattleSlots units = BattleController.Instance.AllSlots.Alive().Excluding(this);

                foreach (BattleSlotBase slot in units)
                {
                    foreach (Effect effect in slot.effects)
                    {
                        if (effect.owner == this && !effect.IsActionFinite && !effect.isConditional)
                        {
                            slot.effects.removeEffect(effect, slot);
                        }
                    }
                }
            }

            // The loop walks a copy because effects.Remove changes the collection being
            // enumerated. This whole cleanup sits inside the helper check.
            List<Effect> tempEffects = new List<Effect>(effects);
            foreach (Effect effectInfo in tempEffects)
            {
                effects.Remove(effectInfo);
                helper.removeEffect(effectInfo);
            }
        }

        if (helper)
        {
            helper.setDead();
        }

    }

    public override void OnDeathEnded()
    {
        base.OnDeathEnded();
    }

    public override void OnResurrectEnded()
    {
        base.OnResurrectEnded();
        // Cooldown is zeroed and then set to the full Cooldown, so a resurrected unit starts a
        // full cooldown.
        ActualCooldown = 0;
        setActualCooldown(Cooldown);

        if (helper)
        {
            // HP is rounded for display; 12.6 shows as 13.
            helper.setAlive(Mathf.RoundToInt(statsActual.HP));
        }
    }

    public override void updateSkill()
    {

        // Charged wins over position. A charged unit in Slot8 gets 2, an uncharged one there gets
        // 1, and every other slot gets 0.
        int activeSkillIndex = 0; // Idle
        if (IsCharged)
        {
            activeSkillIndex = 2;  // Super
        }
        else if (Slot == Slots.Slot8)
        {
            activeSkillIndex = 1; // Special
        }

	    // The rooted flag is passed along so the chosen skill icon can be drawn as locked.
	    bool isRooted = checkActiveSkillIsFrozen();

        if (helper)
        {
            helper.setSkill(activeSkillIndex, isRooted);
        }
    }

    public override void setDead()
    {
        base.setDead();

        if (helper)
        {
            helper.setDead();
        }
    }

    public override void setActualCooldown(int value)
    {
        base.setActualCooldown(value);

        if (helper)
        {
            helper.setCooldown(value);
        }
    }

    public override void setActualLife(float value)
    {
        base.setActualLife(value);

        if (helper)
        {
            helper.setHealth(value);
        }
    }

    public override void setTotalLife(float value)
    {
        base.setTotalLife(value);

        if (helper)
        {
            helper.setTotalHealth(value);
        }
    }

    public override void setSkill(int skillIndex, SkillInfo value)
    {
        base.setSkill(skillIndex, value);

        // A null skill updates only the base; the helper icon is left unchanged.
        if (value != null)
        {
		    bool isRooted = checkActiveSkillIsFrozen();

            if (helper)
            {
                helper.setSkill(skillIndex, isRooted);
            }
        }
    }

    public override void updateSuperSkillCooldownText(int cooldown)
    {
        if (helper)
        {
            // Shows the remaining charge against SuperSkillRate, for example 2 of 5.
            helper.updateChargeValues(cooldown, SuperSkillRate);
        }
    }

	public override void setSelected()
	{
        base.setSelected();

        // Moving the parent to the last sibling makes the UI draw this slot above its neighbours.
        transform.parent.SetAsLastSibling();
    }

	public override void OnIsRootedChanged(bool isNowRooted)
	{
	    if (helper)
	    {
	        if (isNowRooted)
	        {
	            GameConsole.LogFormat("Root activated for {0}", Title);
                // A pending hide from an earlier un-root is cancelled, so re-rooting within a
                // second keeps the root object visible.
                CancelInvoke("deactivateRootInSeconds");

	            helper.gameObjectRoot.SetActive(true);

	            Animator animator = helper.gameObjectRoot.GetComponentInChildren<Animator>();
	            if (animator)
	            {
                    animator.SetBool("active", true);
	            }
	        }
	        else
	        {
				GameConsole.LogFormat("Root deactivated for {0}", Title);

	            Animator animator = helper.gameObjectRoot.GetComponentInChildren<Animator>();

                if (animator)
	            {
                    animator.SetBool("active", false);

                    // The root object is hidden one second after the animator flag clears. Without
                    // an animator it stays active.
                    Invoke("deactivateRootInSeconds", 1.0f);
	            }
	        }
	    }
	}

    private void deactivateRootInSeconds()
    {
        // Cancelling also drops any duplicate pending calls before the object is hidden.
        CancelInvoke("deactivateRootInSeconds");

        helper.gameObjectRoot.SetActive(false);
    }

	public override void OnIsFrozenChanged(bool isNowFrozen)
    {
        if (helper)
        {
            // Only the first three skills are checked, so Skills must have at least three entries.
            // The frozen flag goes to the first index that matches ActiveSkill.
            for (int i = 0; i < 3; i++)
            {
                if (ActiveSkill == Skills[i])
                {
                    if (isNowFrozen)
                    {
						GameConsole.LogFormat("Frozen activated for {0}", Title);
                        helper.setSkill(i, isNowFrozen);
                    }
					else
					{
						GameConsole.LogFormat("Frozen deactivated for {0}", Title);             
                        helper.setSkill(i, isNowFrozen);
                    }

                    return;
                }
            }
        }
    }

	# endregion

	# region  Charge Auxs

	public void OnChargeStarted()
	{
		if (Action != null)
		{
		}
	}

	/// <summary>
	/// Finishing a charge promotes the slot to SelectedWithAction with the current Action and then
	/// notifies it as a target.
	/// </summary>
	public void OnChargeEnded()
	{
		if (Action != null)
		{
			setState (BattleSlotStates.SelectedWithAction, Action);
			OnSelectedAsTarget ();
		}
	}

	/// <summary>
	/// k blends from unitSelected (k = 0) to the effect colour (k = 1); 0.5 is halfway. DoHeal and
	/// DoRoot are not listed here, so they blend toward unitAttack.
	/// </summary>
	public void OnChargeUpdated(float k)
	{
		if (Action != null)
		{
			Color unitType = BattleController.Instance.unitAttack;
			if (Action.skill.mainAction.Effect == SkillEffects.DoHealHP)
			{
				unitType = BattleController.Instance.unitAttack;
			}
			else if (Action.skill.mainAction.Effect == SkillEffects.DoDamage)
			{
				unitType = BattleController.Instance.unitAttack;
			}
			else if (Action.skill.mainAction.Effect == SkillEffects.DoDebuff)
			{
				unitType = BattleController.Instance.enemyDebuff;
			}
			else if (Action.skill.mainAction.Effect == SkillEffects.DoBuff)
			{
				unitType = BattleController.Instance.unitBuff;
			}
			else if (Action.skill.mainAction.Effect == SkillEffects.DoRevive)
			{
				unitType = BattleController.Instance.unitBuff;
			}
			else if (Action.skill.mainAction.Effect == SkillEffects.EnableRage)
			{
				unitType = BattleController.Instance.unitBuff;
			}

			helper.imageSelection.color = Color.Lerp(BattleController.Instance.unitSelected, unitType, k);
		}
	}

	/// <summary>
	/// Returning to Selected does not trigger setDeselected, which fires only on a move into
	/// Default.
	/// </summary>
	public void OnChargeCanceled()
	{
        if (Action != null)
        {
            setState(BattleSlotStates.Selected);
        }
	}

	# endregion

	# region  Unit Skill

	public void OnClickedOnSkill()
	{
	    // The skill description opens only once the tutorial has passed MissionTutorial6.
	    if (TutorialManager.Instance.CurrentStep > Step.MissionTutorial6)
	    {
            BattleController.Instance.battlePanel.showUnitDescriptionAtSkill(this);
	    }
	}
	# endregion

    # region Drag Fuctions

    /// <summary>
    /// Directions imply a diamond layout: Slot1 on top, Slot8 at the bottom, Slot2 on the left and
    /// Slot4 on the right. Slot16 and unmapped directions leave newSlot at 0.
    /// </summary>
    public void OnDraggedInDirection(DragDirection direction)
    {
        Slots newSlot = (Slots)0;

        if (Slot == Slots.Slot1)
        {
            if (direction == DragDirection.Bottom) newSlot = Slots.Slot8;
            else if (direction == DragDirection.BottomRight) newSlot = Slots.Slot4;
            else if (direction == DragDirection.BottomLeft) newSlot = Slots.Slot2;
        }
        else if (Slot == Slots.Slot2)
        {
            if (direction == DragDirection.BottomRight) newSlot = Slots.Slot8;
            else if (direction == DragDirection.TopRight) newSlot = Slots.Slot1;
            else if (direction == DragDirection.Right) newSlot = Slots.Slot4;
        }
        else if (Slot == Slots.Slot8)
        {
            if (direction == DragDirection.TopRight) newSlot = Slots.Slot4;
            else if (direction == DragDirection.TopLeft) newSlot = Slots.Slot2;
            else if (direction == DragDirection.Top) newSlot = Slots.Slot1;
        }
        else if (Slot == Slots.Slot4)
        {
            if (direction == DragDirection.TopLeft) newSlot = Slots.Slot1;
            else if (direction == DragDirection.BottomLeft) newSlot = Slots.Slot8;
            else if (direction == DragDirection.Left) newSlot = Slots.Slot2;
        }

        // When newSlot is 0 the mask test fails, so an unmapped drag lands in the warning branch.
        if ((slotsCanDragTo & newSlot) != (Slots)0)
        {
            if ((int)newSlot != 0 && newSlot != Slot)
            {
                // This callback fires before the ownership and drag checks below, so it is raised
                // even when the move is then refused.
                BattleHandler.Instance.callUnitSlotChanged(this, newSlot);

                BattleSlotBase slot = BattleController.Instance.AllSlots.WithRelation(Relation.Friend).AtSlot(newSlot);

                if (slot != null)
                {
                    BattleSlotBase starter = this;

                    // Refusals from canDragSlot or canDragOverSlot return without any move-back
                    // animation.
                    if (!canDragSlot(starter))
                    {
                        return;
                    }

                    if (!canDragOverSlot(slot))
                    {
                        return;
                    }

                    if (swapWithSlot(newSlot))
                    {
                    }
                    else if(starter.Relation != slot.Relation)
                    {
                        // A failed swap with a slot of another relation animates this unit back to
                        // its place.
                        startAnimationMoveBack(1, true);
                        return;
                    }
                }
                else
                {
                    // With no friendly unit at the target slot, the unit animates back and nothing
                    // is swapped.
                    startAnimationMoveBack(1, true);
                    return;
                }
            }
        }
        else
        {
            Debug.LogWarningFormat("Can not drag to {0} due to slatsCanDragTo = {1}", newSlot, slotsCanDragTo);	
        }
    }

    public bool swapWithSlot(Slots newSlot)
    {
        // Target positions are taken from the Slot values before they are exchanged. Swapping the
        // order would give each unit its own position back.
        BattleSlotBase slot = BattleController.Instance.AllSlots.WithRelation(Relation, Relation.Friend).AtSlot(newSlot);
        if (slot != null)
        {
            BattleSlotBase starter = this;
            if (starter.Relation == slot.Relation)
            {
                // animation positions helpers
                starter._animationPositionTo = getPositionForSlot(slot.Slot);
                // Positions always come from friendlyUnitsSlots, whatever the relation.
                slot._animationPositionTo = getPositionForSlot(starter.Slot);

                // update slot
                Slots temp = starter.Slot;
                starter.Slot = slot.Slot;
                slot.Slot = temp;

                // start animating
                slot.startAnimationMoveBack(0.5f);
				startAnimationMoveBack(1, true);

                // Skills are refreshed after the exchange because index 1 depends on being in
                // Slot8. For example, after a Slot1 ↔ Slot8 swap the mover shows 1 if uncharged
                // and the other unit shows 0.
                starter.updateSkill();
                slot.updateSkill();

                return true;
            }
        }

        return false;
    }

    # endregion

    # region Input Control

	public override void setInput(bool inputActive)
	{
		// helper is not null-checked here; input control requires an assigned helper.
		helper.selector.interactable = inputActive;
	}
    public override bool getInput()
	{
		return helper.selector.interactable;
	}

   public override void OnStupidMouseDown(PointerEventData eventData)
   {
       base.OnStupidMouseDown(eventData);

       Vector2 point = eventData.position;

       // The base press handling runs first. A press inside the skill area's rect then also opens
       // the skill description.
       if (RectTransformUtility.RectangleContainsScreenPoint(helper.skillHelper.GetComponent<RectTransform>(), point, eventData.pressEventCamera))
		{
			// tap on skill
			OnClickedOnSkill();
		}
	}
	# endregion

	# region Drag Slots

	private Vector2 getPositionForSlot(Slots slot)
	{
		return BattleController.Instance.friendlyUnitsSlots [BattleController.Instance.slotToIndex (slot)].transform.position;
	}

	public void enableSlotMovement(Slots flags)
    {
        // The mask is replaced rather than merged: Slots.Slot8 alone allows dragging only into
        // Slot8.
        slotsCanDragTo = flags;        
    }

    public void resetSlotMovement()
    {
        slotsCanDragTo = Slots.Slot1 | Slots.Slot2 | Slots.Slot4 | Slots.Slot8 | Slots.Slot16;
    }

    public override void OnDamage(BattleSlotBase caster, Action action, float value, SkillPerformFlag flag)
    {
        base.OnDamage(caster, action, value, flag);

        if (helper)
        {
            // The shake plays after the base damage handling.
            helper.shaker.startShaking();
        }
    }

    public override void ping(float dt, float m)
    {
        // Forwards straight to the helper with no null check.
        helper.ping(dt,m);
    }
    # endregion

}
