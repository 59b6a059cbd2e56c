/*
 * Drives a monster in one enemy battle slot. It loads a Spine skin prefab by name, attaches it
 * under the slot, and maps slot states, health, cooldown, effects and damage onto that skin and
 * its helper UI. Initialize loads the skin, sets life and cooldown and assigns sorting and input
 * priority. OnSkinLoaded does the prefab setup, and it runs again on resurrection after the old
 * skin is destroyed. The animation methods return the length of the clip they start, and
 * currentAnimation keeps death from being replayed.
 */
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using Spine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleSlotMonster : BattleSlotBase
{
    /// <summary>
    /// This class only ever assigns Idle, Death and None to currentAnimation, and only Death is
    /// tested against it.
    /// </summary>
    public enum AnimationID
    {
        None = 0,
        Idle = 1,
        GetHit = 2,
        Death = 3,
        Attack = 4,
    }
    
    public GameObject monsterSkin;
    public UnitAudioCollection sounds;
    public MonsterSlotHelper helper;
    
    public AnimationID currentAnimation;
    private bool isLoadingSkin = false;

    /// <summary>
    /// Set false after the first OnSkinLoaded. Bar size and offsets are added to the current
    /// values, so this limits them to one application even when the skin is reloaded.
    /// </summary>
    private bool initialSetup = true;

    /// <summary>
    /// Starts at -1 and OnResurrected increments it, so it reads 0 after the first resurrection.
    /// NonSerialized keeps Unity from replacing the -1 with a stored value.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public int resurectCount = -1;

    public MonsterInfo Unit
    {
        get
        {
            return this.Entity as MonsterInfo;
        }

        set
        { 
            this.Entity = value;
        }
    }

    /// <summary>
    /// Every Awake adds an instance and every OnDestroy removes it, so the list holds the monster
    /// slots that currently exist.
    /// </summary>
    private static System.Collections.Generic.List<BattleSlotMonster> items = new System.Collections.Generic.List<BattleSlotMonster>();
    public static float offsetScale = 1;

    public static void DestroyAll()
    {
        // Destroy is deferred to the end of the frame, so the list shrinks later through OnDestroy
        // rather than during this loop.
        for (int a = items.Count - 1; a >= 0; a--) { Destroy(items[a].gameObject); }
    }

    protected override void Awake()
    {
        base.Awake();
        items.Add(this);
    }

    protected override void OnDestroy()
    {
        items.Remove(this);
        base.OnDestroy();
    }

    /// <summary>
    /// Returns false only when the base initialisation fails. A missing unit or a blank skin still
    /// counts as success, but the slot is left empty.
    /// </summary>
    public override bool Initialize(UnitInfo info, BalanceAsset balance)
    {
        if (base.Initialize(info, balance))
        {
            bool skinVoid = Unit == null;
            if (skinVoid == false)
            {
                if (Unit.Skin == null || Unit.Skin == string.Empty) 
                {
                    skinVoid = true;
                }
            } 

            if (skinVoid == false)
            {
                // Loading the skin
                this.setSkin(Unit.Skin);

                // Seting the total health
                this.setTotalLife(statsActual.HP);
                this.setActualLife(statsActual.HP);

                // Settin the skills
                for (int i = 0; i < Skills.Count; ++i)
                {
                    var skill = Unit.Skills[i];
                    this.setSkill(i, skill);
                }

                // Seting up the state
                this.setState(BattleSlotStates.Default);

                // Setting up the cooldown
                ActualCooldown = UnityEngine.Random.Range(1, Rate + 1);
                // The integer Random.Range above excludes its upper bound, so the starting
                // countdown is 1 to Rate inclusive; for example, Rate 3 gives 1, 2 or 3.
                this.setActualCooldown(Cooldown);

                // Seting the sorting orders and input priority
                updateSortingOrders();
                updateInputPriority();
                initializeSounds();

                // helper is optional here; without it no boss type is set and no bar canvas is
                // shown.
                if (helper)
                {
                    helper.setBossType(Unit.bossType);
                    helper.Canvas.gameObject.SetActive(true);
                }
            }
            else
            {
                this.setEmpty();
                return true;
            }

            return true;
        }

        return false;
    }

    public override void setAsAOETarget(bool value)
    {
        base.setAsAOETarget(value);
        if(!helper) return;
		// The flashing flag is only set while the overlay animator's object is active in the
		// hierarchy.
		if(!helper.imageBarOverlayAnim.gameObject.activeInHierarchy)  return;
		helper.imageBarOverlayAnim.SetBool("flashing", value);
    }

    public override void OnIsRootedChanged(bool isNowRooted)
    {
        if (helper && helper.animatorRoot)
        {
            if (isNowRooted)
            {
                helper.animatorRoot.SetBool("visible", true);
            }
            else
            {
                helper.animatorRoot.SetBool("visible", false);
            }
        }
    }

    public override void OnIsImmuneChanged(bool isNowImmune)
    {
        base.OnIsImmuneChanged(isNowImmune);

        if (helper.animatorImmune)
        {
            if (isNowImmune)
            {
                helper.animatorImmune.SetBool("visible", true);
            }
            else
            {
                helper.animatorImmune.SetBool("visible", false);
            }
        }
    }

    private void initializeSounds()
    {
        if (sounds != null)
        {
            if (sounds.onCast)
            {
                SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, sounds.onCast);
            }
            if (sounds.onHit)
            {
                SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, sounds.onHit);
            }
            if (sounds.onDie)
            {
                SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, sounds.onDie);
            }
            if (sounds.others != null)
            {
                foreach (var item in sounds.others)
                {
                    if (item)
                    {
                        SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, item);
                    }
                }
            }
        }
    }

    public override bool hitTest(Vector2 position)
    {
        
        // Hit testing uses the skin's Collider2D, so a slot without a loaded skin never reports a
        // hit.
        if (this.monsterSkin != null && this.monsterSkin.GetComponent<Collider2D>().OverlapPoint(position))
        {
            return true;
        }

        return false;
    }

    public override void setState(BattleSlotStates newState, ActionDescriptor newAction = null)
    {
        // A slot that is not Alive ignores every state change, including the base bookkeeping.
        if (!this.Alive) return;

        base.setState(newState, newAction);
        // Default and SelectedWithAction share the deselected tint but differ in the arrow.
        // Inactive dims the skeleton to 30% grey, and the Dead cases only touch the arrow.
        switch (newState)
        {
            case BattleSlotStates.Default:
                this.setSkeletonColor(BattleController.Instance.enemyDeselected);
                this.markNotSelected();
                break;

            case BattleSlotStates.Selected:
                this.setSkeletonColor(BattleController.Instance.enemySelected);
                this.markSelected();
                break;

            case BattleSlotStates.SelectedWithAction:
                this.setSkeletonColor(BattleController.Instance.enemyDeselected);
                this.markSelected();
                break;
            case BattleSlotStates.Dead:
                this.markNotSelected();
                break;
            case BattleSlotStates.DeadWithAction:
                this.markSelected();
                break;

            case BattleSlotStates.Inactive:
                this.setSkeletonColor(new Color(0.3f, 0.3f, 0.3f, 1f));
                this.markNotSelected();
                break;
        }
    }

    void markNotSelected()
    {
        if (helper)
        {
            helper.selectedArrow.SetActive(false);
        }
    }

    void markSelected()
    {
        if (helper)
        {
            helper.selectedArrow.SetActive(true);
        }
    }

    public void updateSortingOrders()
    {
        // CONFIGURE THE SORTING ORDERS WITH ORDER LAYERS
        var dict = new Dictionary<Slots, int>();
        // Higher sorting orders draw on top, so One (-45) is above Two (-50), Four (-55), Three
        // (-60) and Five (-65). The selection sprite sits one below its slot, e.g. -51 for Two.
        // Slot must be one of these five keys, or the lookup throws KeyNotFoundException.
        dict[Slots.Two] = -50;
        dict[Slots.Four] = -55;
        dict[Slots.One] = -45;
        dict[Slots.Five] = -65;
        dict[Slots.Three] = -60;
        if (monsterSkin != null)
        {
            var opt = monsterSkin.GetComponent<RendererOptions>();
            if (opt != null)
            {
				opt.sortingOrder = dict[Slot];
                opt.updateOrdering();
            }

        }
        if (helper != null && helper.Canvas != null)
        {
            helper.Canvas.sortingOrder = dict[Slot];
            var chargeOpt = helper.groupIsCharged.GetComponent<RendererOptionsAll>();
            chargeOpt.sortingOrder = dict[Slot];
            chargeOpt.updateOrdering();
        }
        helper.spriteRendererSelection.sortingOrder = dict[Slot] - 1;


    }

    public void updateInputPriority()
    {
        if (monsterSkin != null)
        {
            var dict = new Dictionary<Slots, int>();
            // Slot Two gets 3, One and Four get 2, and Three and Five get 1. The value is passed
            // to Input2D for the skin's touchable, and nothing is set while no skin exists.
            dict[Slots.Two] = 3;
            dict[Slots.Four] = 2;
            dict[Slots.One] = 2;
            dict[Slots.Five] = 1;
            dict[Slots.Three] = 1;
            GameConsole.Log("Setting input priority to : " + dict[Slot]);
            Input2D.Instance.setPriority(monsterSkin.GetComponent<ITouchable2D>(), dict[Slot]);
        }

    }

    public override void setSkin(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            GameConsole.LogErrorFormat ("Skin is null for {0}", gameObject.name);
            return;
        }

        if (isLoadingSkin)
        {
            GameConsole.LogErrorFormat("Skin is loading for {0}. Wait...", gameObject.name);
            return;
        }

        // The prefab sits in a folder named after the skin; for example, skin "imp" loads
        // "monsters/imp/imp".
        string path = "monsters/" + value + "/" + value;

        // The load returns the prefab directly, so OnSkinLoaded runs before setSkin returns and
        // monsterSkin is already replaced when the caller continues.
        OnSkinLoaded(ResourcesLoader.Load<GameObject>(path, ResourcesLoaderType.Monsters), null);
    }

    /// <summary>
    /// Instantiates the prefab under this slot and sets scale, centre, bars, input, sorting,
    /// animation and sounds from the components found on it. A null prefab or failed instantiation
    /// logs an error and clears the sound reference.
    /// </summary>
    public void OnSkinLoaded (UnityEngine.Object prefab, GameObject spawnedObject)
    {
        isLoadingSkin = false;
        var skin = prefab as GameObject;

        if (skin != null)
        {
            monsterSkin = Instantiate(skin) as GameObject;
            if (monsterSkin != null)
            {
                // Set the reference
                monsterSkin.transform.parent = this.transform;
                // Local position and rotation are reset so the skin sits exactly on the slot
                // transform, wherever the prefab was authored.
                monsterSkin.transform.localPosition = Vector3.zero;
                monsterSkin.transform.localRotation = Quaternion.identity;

				MonsterSkinOptions options = monsterSkin.GetComponent<MonsterSkinOptions>();
				if (options)
				{
					// Scale comes from the options' x and y, while z stays 1.
					monsterSkin.transform.localScale = new Vector3(1f * options.scale.x, 1f * options.scale.y, 1f);
                    if (options.center)
                    {
                        // The options may supply their own centre point; otherwise the slot's
                        // default _center is used.
                        center = options.center.transform;
                    }
                    else
                    {
                        center = _center;
                    }

                    // Adjust the bars only the first time the skin is loaded
                    if (initialSetup)
                    {
                        if (options.healthBarSize > 0f)
                        {
                            var barRect = helper.monsterBar.GetComponent<RectTransform>();
                            barRect.sizeDelta = new Vector2(options.healthBarSize, barRect.sizeDelta.y);
                        }
                        // These offsets are added to the current positions, which is why they must
                        // run only once.
                        helper.monsterBar.GetComponent<RectTransform>().anchoredPosition += options.healthBarOffset;
                        helper.baloon.GetComponent<RectTransform>().anchoredPosition += new Vector2(0f, options.baloonVerticalOffset);
                    }
				}
				else
				{
					GameConsole.LogWarningFormat("Skin {0} has no MonsterSkinOptions", skin.name);
					monsterSkin.transform.localScale = new Vector3(1f, 1f, 1f);
				}

                // Set the input receiver
                var touchable = monsterSkin.GetComponent<ITouchable2D>();
                if (touchable != null)
                {
                    // Touches on the skin are routed to this slot's GameObject, so the slot
                    // receives the input.
                    touchable.receiver = this.gameObject;
                }
                else
                {
                    GameConsole.LogWarningFormat ("Skin {0} has no ITouchable2D", skin.name);
                }

                // Configure the sorting orders and receiver priority
                this.updateSortingOrders();
                this.updateInputPriority();

                // Start the skeleton animation state
                SkeletonAnimation skeleton = monsterSkin.GetComponent<SkeletonAnimation>();
                if (skeleton)
			{
				if (options == null)
				{
					// Without options, a clip named "Idle" is assumed.
					skeleton.state.SetAnimation(0, "Idle", true);
                    // Advancing by a random 0.1 to 10 seconds puts each monster at a different
                    // point in its idle loop.
                    skeleton.Update(Random.Range(.1f, 10f));
					skeleton.state.Event += OnSkeletonAnimationEvent;
					skeleton.state.End+=OnSkeletonAnimationFinished;
					currentAnimation = AnimationID.Idle;
				}
				else if (string.IsNullOrEmpty(options.animationIntro))
				{
                    skeleton.state.SetAnimation(0, options.animationIdle, true);
                    skeleton.Update(Random.Range(.1f, 10f));//start with different times.
					skeleton.state.Event += OnSkeletonAnimationEvent;
					skeleton.state.End+=OnSkeletonAnimationFinished;
					currentAnimation = AnimationID.Idle;
				}
				else
				{
					// With an intro clip, the intro plays once and the idle loop is queued after
					// it.
					TrackEntry entry = skeleton.state.GetCurrent(0);
					skeleton.state.SetAnimation(0, monsterSkinOptions.animationIntro, false);
					skeleton.state.AddAnimation(0, monsterSkinOptions.animationIdle, true, 0);
					skeleton.state.Event += OnSkeletonAnimationEvent;
					skeleton.state.End+=OnSkeletonAnimationFinished;
					currentAnimation = AnimationID.Idle;
				}
			}
			else
                {
                    GameConsole.LogErrorFormat ("Skin {0} has no Skeleton Animation", skin.name);
                }

                // Set the sound triggers
                sounds = monsterSkin.GetComponent<UnitAudioCollection>();
                if (sounds == null)
                {
                    GameConsole.LogErrorFormat ("Skin {0} has no UnitAudioCollection", skin.name);
                }
                
                // Default gives the new skeleton the deselected tint and hides the arrow.
                this.setState(BattleSlotStates.Default);
            }
            else
            {
                GameConsole.LogErrorFormat ("Error initializing unit {0}. Invalid skin '{1}'!", base.gameObject.name, skin.name);
                sounds = null;
            }
        }
        else
        {
            GameConsole.LogErrorFormat("Null skin: {0}", gameObject.name);
            monsterSkin = null;
            sounds = null;
        }

        // Cleared even when loading failed, so the bar adjustment is only ever tried on the first
        // call.
        initialSetup = false;
    }

    public override void setEmpty()
    {
        base.setEmpty();
        // Clearing currentAnimation and hiding the helper canvas leaves an empty slot showing no
        // bars.
        this.currentAnimation = AnimationID.None;
        if (helper)
        {
            helper.Canvas.gameObject.SetActive(false);
        }
    }

    public override void setSelected()
    {
        // _isSelected guards against double selection; a redundant call only logs an error.
        if (this._isSelected == false)
        {
            this._isSelected = true;
            this.setState(BattleSlotStates.Selected);

        }
        else
        {
            GameConsole.LogError(string.Format("Trying to select a slot that is allready selected! [{0}]", this.Title));
        }
    }

    public override void setDeselected()
    {
        // A deselect without a prior select only logs an error and leaves the state unchanged.
        if (this._isSelected == true)
        {
            this._isSelected = false;
            this.setState(BattleSlotStates.Default);
        }
        else
        {
            GameConsole.LogError(string.Format("Trying to deselect a slot that is not selected! [{0}]", this.Title));
        }
    }

    public override void setSkill(int skillIndex, SkillInfo value)
    {
        // On this scene the monsters do skills and not the player.
    }

    public override void addEffect(Effect temp)
    {
        helper.addEffect(temp);
    }

    public override void setInput(bool inputActive)
    {
        // Enables or disables the skin's touchable; with no skin loaded this does nothing.
        if (this.monsterSkin != null)
        {
            ITouchable2D touch = this.monsterSkin.GetComponent<ITouchable2D>();
            if (touch)
            {
                GameConsole.Log("Input activity = " + inputActive);
                touch.enabled = inputActive;
            }
            else GameConsole.LogError("No ITouchable2D detected!");
        }
    }

    public override void setDead()
    {
        // Besides the base death handling, the helper UI is hidden and touches are switched off;
        // setAlive reverses both.
        base.setDead();
        helper.hide();
        this.setInput(false);
    }

    public override void setAlive()
    {
        base.setAlive();
        helper.show();
        this.setInput(true);
    }

    public MonsterSkinOptions monsterSkinOptions
    {
        get
        {
            // The component is looked up on each access, so it follows whichever skin is loaded
            // and gives null when there is none.
            if (monsterSkin)
            {
                return monsterSkin.GetComponent<MonsterSkinOptions>();
            }
            else
            {
                return null;
            }
        }
    }

	public SkeletonAnimation skeletonAnimation
    {
        get
        {
            if (monsterSkin)
            {
				return monsterSkin.GetComponent<SkeletonAnimation>();
            }
            else
            {
                return null;
            }

        }
    }

    public override void setActualCooldown(int value)
    {
        base.setActualCooldown(value);

        // Animated Control Bar
        helper.setCooldown(value);
    }

    public override void setActualLife(float value)
    {
        base.setActualLife(value);
        // The helper bar reads ActiveHealth and TotalHealth after the base update, not the raw
        // argument.
        this.helper.setHealth(this.ActiveHealth, this.TotalHealth);
    }

    public override void startIdle()
    {
        if (monsterSkin)
        {
            skeletonAnimation.state.SetAnimation(0, monsterSkinOptions.animationIdle, true);
            this.currentAnimation = AnimationID.Idle;
        }
    }

    public override float startAttack()
    {
        // Returns the end time of the attack clip just set, with idle queued after it, or 0 when
        // no skin is loaded.
        float retTime = 0.0f;
        if (monsterSkin)
        {
            if (IsCharged)
            {
                skeletonAnimation.state.SetAnimation(0, monsterSkinOptions.animationAttackSuper, false);
            }
            else
            {
                // Uncharged attacks pick the clip by position: slots One, Two and Four use the
                // front clip, Three and Five the back clip.
                if (this.Slot == Slots.Two || this.Slot == Slots.Four || this.Slot == Slots.One)
                {
                    skeletonAnimation.state.SetAnimation(0, monsterSkinOptions.animationAttackFront, false);
                }
                else
                {
                    skeletonAnimation.state.SetAnimation(0, monsterSkinOptions.animationAttackBack, false);
                }
            }

            retTime = skeletonAnimation.state.GetCurrent(0).EndTime;
            skeletonAnimation.state.AddAnimation(0, monsterSkinOptions.animationIdle, true, 0);
            // currentAnimation becomes Idle at once even though the attack is still playing, since
            // only Death is ever tested against it.
            this.currentAnimation = AnimationID.Idle;
        }

        return retTime;
    }

    public override float startGetHit()
    {
        // A dead monster returns 0.1, and once currentAnimation is Death the method returns 0.
        if (!this.Alive)
        {
            return 0.1f;
        }

        if (currentAnimation != AnimationID.Death)
        {
            float retTime = 0.0f;
            if (monsterSkin)
            {
                TrackEntry entry = skeletonAnimation.state.GetCurrent(0);
                // If the hit or death clip is already on track 0, it is not restarted and 0.1 is
                // returned.
                if (entry.Animation.Name == monsterSkinOptions.animationHit || entry.Animation.Name == monsterSkinOptions.animationDeath)
                {
                    return 0.1f;
                }


                skeletonAnimation.state.SetAnimation(0, monsterSkinOptions.animationHit, false);
                retTime = skeletonAnimation.state.GetCurrent(0).EndTime;

                skeletonAnimation.state.AddAnimation(0, monsterSkinOptions.animationIdle, true, 0);
                currentAnimation = AnimationID.Idle;
            }

            return retTime;
        }

        return 0;
    }

    public override float startDeath()
    {
        // Death is recorded before the clip starts, so a second call returns 0 instead of
        // restarting it.
        if (currentAnimation != AnimationID.Death)
        {
            currentAnimation = AnimationID.Death;
            float retTime = 0.0f;
            if (monsterSkin)
            {
                skeletonAnimation.state.SetAnimation(0, monsterSkinOptions.animationDeath, false);
                retTime = skeletonAnimation.state.GetCurrent(0).EndTime;
            }
            return retTime;
        }

        return 0;
    }

    public override void OnResurrected()
    {
        
        AE.Utils.printFormat("<color='orange'>OnResurrected : {0}</color>", Entity.CharacterID);
        monsterSkin.gameObject.SetActive(true);
        resurectCount++;

        GameConsole.LogFormat("ON RESURECTED");

        updateSortingOrders();
        updateInputPriority();
        startIdle();

        float duration = 0.5f;

        // Destroy is deferred to the end of the frame, and setSkin instantiates a fresh skin right
        // away, so monsterSkin then points at the new one. Bar offsets are not reapplied because
        // initialSetup is already false.
        Destroy(monsterSkin);

        this.setSkin(this.Entity.Skin);
        setState(BattleSlotStates.Default);
        if (monsterSkin)
        {
            startGrowAnimation(duration);
        }

        // OnResurrectEnded fires 0.01 seconds after the 0.5-second grow animation, at 0.51
        // seconds.
        Invoke("OnResurrectEnded", duration + 0.01f);
    }

    public void startGrowAnimation (float dt)
    {
        // The scale is read before zeroing and passed to ScaleAnimation, while the skin itself
        // starts at zero scale.
        var scl = monsterSkin.transform.localScale;
        ScaleAnimation.CreateOrAdd (monsterSkin, dt, scl, true);
        monsterSkin.transform.localScale = Vector3.zero;
    }

    public override void OnResurrectEnded()
    {
        AE.Utils.printFormat("<color='orange'>OnResurrectEnded : {0}</color>", Entity.CharacterID);
        currentAnimation = AnimationID.Idle;
        base.OnResurrectEnded();
    }

    public override void OnDeadth()
    {
        AE.Utils.printFormat("<color='orange'>OnDeadth : {0}</color>", Entity.CharacterID);
        base.OnDeadth();
        this.setActualLife(0.00f);

        // Remove any effect applyied by this unit to other unites
        if (BattleController.Instance != null)
        {
            BattleSlots others = BattleController.Instance.AllSlots.Alive().Excluding(this);
            // Each effect and the slot holding it are stored at the same index in two lists.
            // Removal happens afterwards because removing while enumerating slot.effects would
            // break the loop.
            List<Effect> removeList = new List<Effect>();
            List<BattleSlotBase> removeDaddy = new List<BattleSlotBase>();

            foreach (BattleSlotBase slot in others)
            {
                foreach (Effect effect in slot.effects)
                {
                    // Only lasting effects owned by this monster are taken off other units;
                    // action-finite and conditional effects stay.
                    if ((effect.owner == this) && (!effect.IsActionFinite) && (!effect.isConditional))
                    {
                        removeList.Add(effect);
                        removeDaddy.Add(slot);
                    }
                }
            }

            for (int i = 0; i < removeDaddy.Count; i++)
            {
                removeDaddy[i].effects.removeEffect(removeList[i], removeDaddy[i]);
            }
        }
        
        
        // Remove self effects

        if (this.helper != null)
        {
            // The loop runs over a copy because entries are removed from this.effects inside it.
            // Perk effects survive death, and nothing here runs without a helper.
            List<Effect> removeList = new List<Effect>(this.effects);
            foreach (Effect effect in removeList)
            {
                if (effect.effectType != ActionType.Perk)
                {
                    this.effects.Remove(effect);
                    this.helper.removeEffect(effect);
                }
            }
        }


    }

    public override void OnDeathEnded()
    {
        base.OnDeathEnded();
        AE.Utils.printFormat("<color='orange'>OnDeathEnded : {0}</color> is alive : {1}", Entity.CharacterID, this.Alive);
        // The skin is hidden only if the slot is still dead after the base handling.
        if (!Alive)
        {
            this.monsterSkin.gameObject.SetActive(false);
        }
    }

    void OnSkeletonAnimationFinished(Spine.AnimationState state, int trackIndex)
	{
	}

	void OnSkeletonAnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// The event's Int selects the action: 100 plays the attack sound, 101 the death sound, and
		// 110 a sound named by the event's String. 300 plays one chosen by its Float truncated to
		// an int, e.g. 2.7 plays sound 2.
		if (e.Int == 100)
		{
			sounds.playAttack();
		}
		else if (e.Int == 101)
		{
			sounds.playDeath();
        }
        else if (e.Int == 110)
        {
            if (sounds)
            {
                string s = e.String;
                sounds.play(s);
            }
        }
		else if (e.Int==300)
		{	// Monster sound int 300: play a sound effect by its index
			if (sounds)
			{
				int id = (int)e.Float;
				sounds.play(id);
			}
		}
    }

    void setSkeletonColor(Color color)
    {
        // Writes the colour's four channels straight into the skeleton's tint; without a skin or a
        // SkeletonAnimation nothing changes.
        if (monsterSkin)
        {
			var skin = monsterSkin.GetComponent<SkeletonAnimation>();
			if (skin)
			{
				skin.skeleton.a = color.a;
				skin.skeleton.r = color.r;
				skin.skeleton.g = color.g;
				skin.skeleton.b = color.b;
			}
		}
    }

    public override void OnSkillCharged()
    {
        // Refreshes the skill, lights the charged indicator and tells BattleHandler which super
        // skill is ready.
        this.updateSkill();
        this.helper.setIsCharged(true);
        BattleHandler.Instance.callSkillCharged (this, this.SuperSkill);
    }

    public override void OnSkillUncharged(int cooldown)
    {
        // Uncharging restarts the cooldown at the super skill's rate before refreshing the skill
        // and clearing the indicator.
        this.resetCooldownRate(this.SuperSkillRate);
        this.updateSkill();
        this.helper.setIsCharged(false);
    }

    public override void OnDamage(BattleSlotBase caster, Saga.Database.Entities.Action action, float value, SkillPerformFlag flag)
    {
        base.OnDamage(caster, action, value, flag);
        if (helper)
		{
			helper.shaker.startShaking();
			// Each flag bit is tested on its own, so a hit that is both evaded and blocked marks
			// both in one message.
			helper.messages.addMessage(false, (flag & SkillPerformFlag.Evaded) != 0, (flag & SkillPerformFlag.Crit) != 0, false, (flag & SkillPerformFlag.Blocked) != 0, value);
		}
        
    }

    public override void ping(float dt, float m)
    {
        this.helper.ping(dt, m);
    }

}
