/*
 * Runs the first-login tutorial as a step machine whose current step is held by TutorialManager.
 * PerformTutorialStep sets up one step: it points the tutorial hand, shows popups or tooltips,
 * disables buttons and subscribes Trigger to whatever event should end that step. Trigger reads
 * the manager's current step, removes its own subscriptions, stops any glow and advances,
 * sometimes also running the next step's setup. Step 06_04 waits on a server request, then on a
 * squad presentation animation, before it advances. The fields bt, OnClick, tr and rsa carry state
 * from a step's setup to its completion, so a step must finish before the next one reassigns them.
 * A set of public helpers builds one-off informational tooltips.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AE;
using Saga.Security;

/// <summary>
/// Single scene instance reached through the static self field; every step method reads
/// TutorialManager.Instance for the current step rather than keeping its own copy.
/// </summary>
public class TutorialBehaviour : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static TutorialBehaviour self;
    //Character Glow
    private  Color c1;
    private Color c2;
    /// <summary>
    /// Duration handed to every colour tween that Glow creates.
    /// </summary>
    private float glowAnimTime = 2f;
    private AE.Tween t1;
    /// <summary>
    /// Each tween started by Glow is added here; GlowStop, called first in every Trigger, hides and
    /// stops them all and empties the list.
    /// </summary>
    private List<Tween> glows = new List<Tween>();

    // Initialization & Awake

    void Awake() {
        self = this;
    }

    // Destroy

    void OnDestroy() {
        self = null;
    }

    //GETTERS

    public Tooltip HelpTooltip {
        // Looks the tooltip up by the id "help_tt" and builds and configures it only when none
        // exists, so repeated reads return the same object; its uiItem is disabled on every read,
        // including reuse.
        get {
            Tooltip tt = Tooltip.FindByID("help_tt");
            if (tt == null) {
                tt = Tooltip.Create();
                tt.id = "help_tt";
                tt.width = 380;
                tt.height = 64;
                tt.pivot = Tooltip.Pivot.Bottom;
                tt.arrowAnchor = 0.5f;
                tt.autoDismissTime = 0;
                // Wired up only on creation, so a reused tooltip keeps this single subscription
                // instead of gaining another each time.
                tt.del_OnClick += HelpTooltipOnClick;
                tt.Refresh();
            }
            tt.uiItem.enabled = false;
            return tt;
        }
    }

    /// <summary>
    /// Loads and instantiates the "tutorial_fade" resource on first access and caches it in fade,
    /// so later reads return that same instance.
    /// </summary>
    private TutorialFade Fade {
        get {
            if (fade == null) {
                fade = Instantiate<TutorialFade>(Resources.Load<TutorialFade>("tutorial_fade"));
            }
            return fade;
        }
    }

    public QuestEncounterCoverButton cover;
    private QuestEncounterUI bt_enc;
    private AdventuresButton bt_adv;
    public AETopMenuButton bt_top;
    private tk2dBaseSprite glow;
    /// <summary>
    /// Button that the current step subscribed Trigger to; Trigger unsubscribes from whatever bt
    /// holds, so it must still be that button when the step ends.
    /// </summary>
    private AE.Button bt;
    /// <summary>
    /// Close handler for step 06_07, kept in a field so both the handler itself and Trigger can
    /// remove the same delegate.
    /// </summary>
    private AE.voidEmpty OnClick;
    private BlacksmithButton bt_blsmth;
    private TemplePopupEffectAppliedButton tbpa;
    private List<AE.Button> bts;

    /// <summary>
    /// Loot-popup hide handler from InventoryResponse, kept so it can unsubscribe itself.
    /// </summary>
    private AE.voidEmpty onHide;
    private BlacksmithCollectionUIButton bt_craft;
    private InventoryItemInfoList items;
    private MapCityItemUI mapCityItem;
    private int index;
    private Tooltip tooltip;
    private AdventureSquadUnit asu;
    /// <summary>
    /// Transform of the squad unit chosen in step 02_00; the delayed hand pointer reads it when its
    /// timer fires.
    /// </summary>
    private Transform tr;
    /// <summary>
    /// Squad presentation created in OnRequestFinishedDependentStep and destroyed in
    /// OnSquadPresentationFinished.
    /// </summary>
    private ReceiveSquadAnim rsa;
    private TutorialFade fade;

    //TUTORIAL ON FIRST LOGIN

    public void PerformTutorialStep(TutorialStep step) {
        Utils.print("PERFORM TUTORIAL STEP : " + step);
        switch (step) {
            // Jumps straight to the finished state; the returned step is not performed, so no
            // further setup runs on this path.
            case TutorialStep.State_First:
                TutorialManager.Instance.SkipToStep(TutorialStep.State_Finished);
                break;

            case TutorialStep.State_02_00:
                // show HELP TOOLTIP in the lowest squad unit
                QuestEncounterUI.items.Find(obj => obj.Encounter.isMandatory).del_OnClick += () => {
                    TutorialHandControl.Instance.Hide();
                    TutorialManager.Instance.SkipToStep(TutorialStep.State_03_00);
                };

                // Picks the living unit with the lowest current/max HP ratio. Example: 50/100
                // gives 0.5 and 30/40 gives 0.75, so the first unit wins. The comparison is
                // strict, so a tie keeps the earlier unit, and if no unit is alive index stays 0.
                int index = 0;
                float lowestHpRatio = float.MaxValue;
                for (int i = 0; i < AdventureSquadUnit.items.Count; i++) {
                    if (!AdventureSquadUnit.items[i].unit.Alive)
                        continue;
                    int currentHP;
                    int maxHP;
                    Utils.CalcUnitHP(AdventureSquadUnit.items[i].unit, out currentHP, out maxHP);
                    // Both values are cast to float before dividing, so 30/40 gives 0.75 rather
                    // than integer 0.
                    float hpRatio = (float) currentHP / (float) maxHP;
                    if (hpRatio < lowestHpRatio) {
                        index = i;
                        lowestHpRatio = hpRatio;
                    }
                }
                // This is the unit's own slot index, which can differ from its position i in the
                // list.
                int adventurerIndex = AdventureSquadUnit.items[index].index;
                tr = AdventureSquadUnit.items[index].transform;
                tooltip = HelpTooltip;
                tooltip.Text = LocalLang.findTextWithStringId("txt_tutor_state_2_00_1");
                tooltip.transform.parent = tr;
                tooltip.pivot = Tooltip.Pivot.Bottom;
                tooltip.width = 320;
                tooltip.height = 64;
                // Slot 0 gives 0.1, slot 1 gives 0.4, slot 2 gives 0.6, and any other slot gives
                // 0.8.
                tooltip.arrowAnchor = adventurerIndex == 0 ? 0.1f : adventurerIndex == 1 ? 0.4f : adventurerIndex == 2 ? 0.6f : 0.8f;  // find the arrow anchort depending on the hero's position
                tooltip.scale = 1f;
                tooltip.anchorPoint = new Vector3(0f, 2.7f, -1f);
                tooltip.autoDismissTime = 20f;
                tooltip.Refresh();
                tooltip.Show(Tooltip.Mode.Tap);

                // The hand appears one second after the tooltip, at the chosen unit's position
                // moved four units toward negative z.
                TweenEngine.Instance.InvokeDelayed(() => {
                    TutorialHandControl.Instance.PointAt(tr.position + Vector3.back * 4, .0f);
                    return false;
                }, 1f);

                // Leave, Squad and Inventory are turned off so the player cannot leave the step
                // through the fast menu.
                FastMenuButton.GetByAction(FastMenuButton.Action.Leave).Active = false;
                FastMenuButton.GetByAction(FastMenuButton.Action.Squad).Active = false;
                FastMenuButton.GetByAction(FastMenuButton.Action.Inventory).Active = false;
                // A tap on any unit's menu ends the step; Trigger's 02_00 case removes all of
                // these subscriptions again.
                for (int i = 0; i < AdventureSquadUnit.items.Count; i++) {
                    AdventureSquadUnit.items[i].bt_menu.del_OnClick += Trigger;
                }

                break;

            case TutorialStep.State_02_01:
                TutorialHandControl.Instance.Hide();
                // The step ends when the potion popup has finished hiding.
                SquadUsePotionPopUp.self.pop.OnDidHide += Trigger;
                break;

            case TutorialStep.State_02_02:
                // Only points the hand at the cover of the encounter at column 2, row 1; nothing
                // in this case subscribes Trigger.
                cover = QuestEncounterUI.items.Find(obj => obj.Encounter.X == 2 && obj.Encounter.Y == 1).bt_cover;
                TutorialHandControl.Instance.PointAt(cover.transform.position + Vector3.back * 4f, .25f);
                break;

            case TutorialStep.State_06_00:
                SceneMap.self.scrollCam.scrollEnabled = false;
                SceneMap.self.ship.ShowShip();
                break;

            case TutorialStep.State_06_01:
                TutorialPopup.self.Show("id_dummy_character");
                break;

            case TutorialStep.State_06_02:
                // The name shown in the top menu is written into PlayerInfo and saved before the
                // name popup opens.
                PlayerInfo.sharedInstance.userName = AETopMenu.self.Info.name.ToString();
                PlayerInfo.sharedInstance.Save();
                SceneMap.self.scrollCam.scrollEnabled = false;
                // In the macOS editor the name popup is skipped and the next step runs at once
                // through recursion.
                if (Application.platform == RuntimePlatform.OSXEditor) {
                    PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                } else {
                    TutorialPopup.self.Hide();
                    AEPopupSavePlayerName.self.Show();
                    AEPopupSavePlayerName.self.OnNameSaved += Trigger;
                    // The glow on the save button stays on until Trigger calls GlowStop when the
                    // name is saved.
                    Glow(AEPopupSavePlayerName.self.bt_save_glow);
                    // Tapping outside cannot close the popup, so saving a name is the only way
                    // forward.
                    AEPopupSavePlayerName.self.pop.HideableByVoidClick = false;
                }
                break;

            // Trigger has no work for 06_03, so this step neither cleans up nor advances through
            // Trigger.
            case TutorialStep.State_06_03:
                TutorialPopup.self.Show("id_dummy_character");
                break;

            case TutorialStep.State_06_04:
                TutorialPopup.self.Hide();
                SceneMap.self.scrollCam.scrollEnabled = false;
                UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
                // The response arrives in OnRequestFinishedDependentStep, which continues only
                // while the manager is still at 06_04.
                UnifiedRequest.Instance.Send(OnRequestFinishedDependentStep);

                // this gives the new squad
                break;

            // Scrolling is allowed again here after the earlier steps turned it off.
            case TutorialStep.State_06_05:
                SceneMap.self.scrollCam.scrollEnabled = true;
                TutorialHandControl.Instance.Hide();
                TutorialPopup.self.Hide();
                SceneMap.self.ShowChapters();

                bt = MapChapterButton.FindByChapterID("reg_01");
                // The hand sits slightly below the button and one unit toward the camera; Trigger
                // for this step only moves the step on without running its setup.
                TutorialHandControl.Instance.PointAt(bt.transform.position + new Vector3(0f, -.75f, -1f), .75f);
                bt.del_OnClick += Trigger;
                break;

            case TutorialStep.State_06_06:
                // Matches the quest by comparing its id's string form with "t01_tutor_02".
                bt = MapQuestButton.items.Find(obj => obj.Quest.QuestID.ToString().Equals("t01_tutor_02"));
                TutorialHandControl.Instance.PointAt(bt.transform.position + new Vector3(0f, -.75f, -1f), .75f);
                bt.del_OnClick += Trigger;

                break;

            // The quest info popup has two exits: GoQuest ends the step through Trigger, and Close
            // runs OnClick, which sends the player back to 06_06.
            case TutorialStep.State_06_07:

                bt = MapButton.FindByAction(MapButton.Action.GoQuest);
                MapQuestInfoPopUp.self.pop.HideableByVoidClick = false;
                TutorialHandControl.Instance.PointAt(bt.transform.position + new Vector3(2f, -.5f, -1f), .25f);

                bt.del_OnClick += Trigger;

                // OnClick and Trigger each remove both subscriptions, so whichever exit fires, the
                // other handler cannot fire later or pile up when 06_06 runs again.
                OnClick = () => {
                    MapButton.FindByAction(MapButton.Action.CloseQuestInfo).del_OnClick -= OnClick;
                    bt.del_OnClick -= Trigger;
                    TutorialHandControl.Instance.Hide();
                    PerformTutorialStep(TutorialManager.Instance.SkipToStep(TutorialStep.State_06_06));
                };

                //In this case we don't want to perform a step if the player Closes the quest info popup. He needs to go to step 6_6 instead.
                MapButton.FindByAction(MapButton.Action.CloseQuestInfo).del_OnClick += OnClick;

                break;

            case TutorialStep.State_07_00:
                // A QuestEncounterUI is stored in bt, an AE.Button field, so Trigger can later
                // unsubscribe from it like any other step button.
                bt = QuestEncounterUI.items.Find(obj => obj.Encounter.X == 1 && obj.Encounter.Y == 1);
                TutorialHandControl.Instance.PointAt(bt.transform.position + new Vector3(0f, 0f, -2f), .25f);
                bt.del_OnClick += Trigger;
                break;

            case TutorialStep.State_09_00:
                // Stamina refill is switched off for this step and switched back on in 11_00.
                AETopMenuButton.FindByAction(AETopMenuButton.Action.ShowPopupStaminaRefill).Active = false;
                for (int i = 0; i < QuestEncounterUI.items.Count; i++) {
                    // A tap on any encounter cover ends the step, although the hand points only at
                    // the cover at column 2, row 1.
                    QuestEncounterUI.items[i].bt_cover.del_OnClick += Trigger;
                }

                cover = QuestEncounterUI.items.Find(obj => obj.Encounter.X == 2 && obj.Encounter.Y == 1).bt_cover;
                TutorialHandControl.Instance.PointAt(cover.transform.position + new Vector3(0f, 0f, -1f), .25f);

                break;

            case TutorialStep.State_11_00:
                AETopMenuButton.FindByAction(AETopMenuButton.Action.ShowPopupStaminaRefill).Active = true;
                TutorialManager.Instance.SkipToStep(TutorialStep.State_Finished);

                break;
        }
    }

    /// <summary>
    /// Shared completion handler. It acts on the manager's current step, so it has to run while the
    /// manager is still at the step that subscribed it. Cases that call only MoveNextStep advance
    /// the step without running the new step's setup.
    /// </summary>
    void Trigger() {
        Utils.print("Trigger TutorialManager.Instance.CurrentStep : " + TutorialManager.Instance.CurrentStep);
        // Glows from the finished step are cleared before any branch runs.
        GlowStop();
        switch (TutorialManager.Instance.CurrentStep) {
            case TutorialStep.State_02_00:
                for (int i = 0; i < AdventureSquadUnit.items.Count; i++) {
                    AdventureSquadUnit.items[i].bt_menu.del_OnClick -= Trigger;
                }
                PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                break;

            case TutorialStep.State_02_01:
                SquadUsePotionPopUp.self.pop.OnDidHide -= Trigger;
                PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                break;

            case TutorialStep.State_06_02:
                AEPopupSavePlayerName.self.OnNameSaved -= Trigger;
                PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                break;

            case TutorialStep.State_06_03:
                // Left empty, so a Trigger call at 06_03 changes nothing.
                break;

            case TutorialStep.State_06_05:
                bt.del_OnClick -= Trigger;
                TutorialHandControl.Instance.Hide();
                TutorialManager.Instance.MoveNextStep();
                break;

            case TutorialStep.State_06_06:
                bt.del_OnClick -= Trigger;

                TutorialHandControl.Instance.Hide();
                PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                break;

            case TutorialStep.State_06_07:
                bt.del_OnClick -= Trigger;
                //In this case we don't want to perform a step if the player Closes the quest info popup. He needs to go to step 6_6 instead.
                MapButton.FindByAction(MapButton.Action.CloseQuestInfo).del_OnClick -= OnClick;
                TutorialHandControl.Instance.Hide();
                TutorialManager.Instance.MoveNextStep();
                break;

            case TutorialStep.State_07_00:
                bt.del_OnClick -= Trigger;
                TutorialHandControl.Instance.Hide();
                TutorialManager.Instance.MoveNextStep();
                break;

            case TutorialStep.State_09_00:
                for (int i = 0; i < QuestEncounterUI.items.Count; i++) {
                    QuestEncounterUI.items[i].bt_cover.del_OnClick -= Trigger;
                }
                TutorialHandControl.Instance.Hide();
                // The stamina tooltip appears as the step moves on.
                ShowStaminaToolTip();
                TutorialManager.Instance.MoveNextStep();
                break;

            case TutorialStep.State_11_00:
                tk2dUIManager.Instance.OnAnyPress -= Trigger;
                // Checks whether the press that fired this was on the Blacksmith city item.
                if (MapCityItemUI.FindByAction(MapCityItemUI.Action.Blacksmith).uiItem == tk2dUIManager.Instance.PressedUIItem) {
                    // After 0.1 s the Blacksmith room is opened only if it is not already the
                    // current room, and then the next step runs.
                    TweenEngine.Instance.InvokeDelayed(() => {
                        if (MapCityPopup.self.currentRoom != MapCityItemUI.Action.Blacksmith) {
                            MapCityItemUI.FindByAction(MapCityItemUI.Action.Blacksmith).PerformClick();
                        }
                        PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                        return false;
                    }, .1f);
                } else {
                    // Any other press hides the hand and ends the tutorial.
                    TutorialHandControl.Instance.Hide();
                    TutorialManager.Instance.SkipToStep(TutorialStep.State_Finished);
                }

                break;
        }
    }

    private bool DelayedCalls() {
        
        return false;
    }

    /// <summary>
    /// Coroutine that waits delay seconds, with no wait when delay is zero or less, then advances
    /// as action says. step is read only by the two skip actions and defaults to the finished
    /// state.
    /// </summary>
    IEnumerator coStep(float delay, StepAction action, TutorialStep step = TutorialStep.State_Finished) {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        switch (action) {
            case StepAction.GoNextStep:
                TutorialManager.Instance.MoveNextStep();
                break;
            case StepAction.PerformGoNextStep:
                PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                break;
            case StepAction.PerformSkipNextStep:
                PerformTutorialStep(TutorialManager.Instance.SkipToStep(step));
                break;
            case StepAction.SkipToStep:
                TutorialManager.Instance.SkipToStep(step);
                break;
        }
    }

    /// <summary>
    /// Eases the camera's orthographic size from iniSize to finSize over time seconds with
    /// SmoothStep. step is clamped to time, so the loop ends exactly when step equals time.
    /// Example: from 5 to 7 at the halfway point gives 6. With time 0 the loop never runs and the
    /// size is left unchanged.
    /// </summary>
    IEnumerator coScaleCamOrthoSize(Camera cam, float iniSize, float finSize, float time, float delay = 0) {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        float step = 0;
        while (step != time) {
            step = Mathf.Clamp(step + Time.deltaTime, 0, time);
            cam.orthographicSize = Mathf.SmoothStep(iniSize, finSize, step / time);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Switches every tk2dUIItem that Utils.FindObjectsOfType finds under root on or off together.
    /// </summary>
    void ToogleEnabledUIItemsForParent(bool enabled, Transform root) {
        foreach (tk2dUIItem item in Utils.FindObjectsOfType<tk2dUIItem>(root)) {
            item.enabled = enabled;
        }
    }

    //CALLBACKS

    void HelpTooltipOnClick() {
        TutorialStep step = TutorialManager.Instance.CurrentStep;
    }

    /// <summary>
    /// Shows the received items in the loot popup. When the popup hides, the handler removes
    /// itself, refreshes the gem display, and waits the gem animation's length before running the
    /// next step, so the count finishes updating first.
    /// </summary>
    void InventoryResponse() {
        items = UnifiedRequest.Data.Inventory.items;
        onHide = () => {
            LootPopup.self.Pop.OnDidHide -= onHide;
            AETopMenuGems.self.UpdateGems((int)AETopMenu.self.Info.gems, true);
            TweenEngine.Instance.InvokeDelayed(() => {
                PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
                return false;
            }, AETopMenuGems.animTime);
        };
        LootPopup.self.Pop.OnDidHide += onHide;
        LootPopup.self.Show(items);
    }

    /// <summary>
    /// Called through the presentation's delOnComplete. It destroys the animation object and
    /// refreshes the fast menu before running the step after 06_04.
    /// </summary>
    void OnSquadPresentationFinished() {
        Destroy(rsa.gameObject);
        FastMenu.self.Refresh();
        PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
    }

    //TOOLTIPS

    void ShowStaminaToolTip() {
        // A new tooltip is made on every call; unlike HelpTooltip, there is no lookup by id to
        // reuse an existing one.
        Tooltip tt = Tooltip.Create();
        tt.transform.parent = AETopMenu.self.transform;
        tt.id = "stamina";
        tt.width = 400;
        tt.height = 90;
        tt.pivot = Tooltip.Pivot.Top;
        tt.arrowAnchor = .675f;
        tt.anchorPoint = new Vector3(2.55f, 18f, -4f);
        tt.Text = LocalLang.findTextWithStringId("tooltip_stamina_use");
        // Disabling the collider stops the tooltip from catching taps meant for the top menu under
        // it.
        tt.uiItem.GetComponent<BoxCollider2D>().enabled = false;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Parented to the given transform with its uiItem disabled, and shown in Info mode with no
    /// auto-dismiss time set.
    /// </summary>
    public void ShowEquipItemToolTip(Transform parent) {
        Tooltip tt = Tooltip.Create();
        tt.transform.parent = parent;
        tt.id = "equipitem";
        tt.uiItem.enabled = false;
        tt.width = 360;
        tt.height = 80;
        tt.pivot = Tooltip.Pivot.Left;
        tt.arrowAnchor = 0.5f;
        tt.anchorPoint = new Vector3(-7.0f, -9.6f, -2.0f);
        tt.Text = LocalLang.findTextWithStringId("tooltip_equip_item");
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Not parented. The anchor is the given point moved one unit toward negative z, so (3, 2, 0)
    /// becomes (3, 2, -1).
    /// </summary>
    public void ShowDungeonToolTip(Vector3 anchor) {
        Tooltip tt = Tooltip.Create();
        tt.id = "dungeon";
        tt.width = 460;
        tt.height = 80;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.arrowAnchor = .5f;
        tt.scale = 1f;
        tt.anchorPoint = anchor + Vector3.forward * -1;
        tt.autoDismissTime = 20f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_dungeon");
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// The easy, medium and hard quest tooltips differ only in id and text key; each takes the map
    /// tooltip scale and uses the given anchor unchanged.
    /// </summary>
    public void ShowQuestEasyToolTip(Vector3 anchor) {
        Tooltip tt = Tooltip.Create();
        tt.id = "quest_easy";
        tt.width = 380;
        tt.height = 100;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.arrowAnchor = .5f;
        tt.scale = Utils.mapTooltipScale;
        tt.anchorPoint = anchor;
        tt.autoDismissTime = 20f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_quest_easy");
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    public void ShowQuestMediumToolTip(Vector3 anchor) {
        Tooltip tt = Tooltip.Create();
        tt.id = "quest_medium";
        tt.width = 380;
        tt.height = 100;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.arrowAnchor = .5f;
        tt.scale = Utils.mapTooltipScale;
        tt.anchorPoint = anchor;
        tt.autoDismissTime = 20f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_quest_medium");
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Same layout as the easy and medium tooltips, with its own id and text.
    /// </summary>
    public void ShowQuestHardToolTip(Vector3 anchor) {
        Tooltip tt = Tooltip.Create();
        tt.id = "quest_hard";
        tt.width = 380;
        tt.height = 100;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.arrowAnchor = .5f;
        tt.scale = Utils.mapTooltipScale;
        tt.anchorPoint = anchor;
        tt.autoDismissTime = 20f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_quest_hard");
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Points the arrow along the floor width by the encounter's column. With width 5, X 0 gives 0
    /// and clamps to 0.2, X 2 gives 0.5, and X 4 gives 1 and clamps to 0.8.
    /// </summary>
    public void ShowTrapToolTip(QuestEncounterUI encUI, Saga.Database.Entities.DungeonFloor df) {
        Tooltip tt = Tooltip.Create();
        tt.id = "trap";
        tt.width = 460;
        tt.height = 110;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.arrowAnchor = Mathf.Clamp((float)encUI.Encounter.X/(float)(df.width - 1), 0.2f, 0.8f);
        tt.anchorPoint = new Vector3(0f, 1f, -3f);
        tt.Text = LocalLang.findTextWithStringId("tooltip_trap");
        tt.transform.parent = encUI.transform;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// The arrow sits near the right edge at 0.9, and the tooltip closes itself after 20 seconds.
    /// </summary>
    public void ShowTeleportToolTip(Transform parent) {
        Tooltip tt = Tooltip.Create();
        tt.id = "teleport";
        tt.width = 480;
        tt.height = 90;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.anchorPoint = new Vector3(.2f, 2, -2);
        tt.arrowAnchor = .9f;
        tt.autoDismissTime = 20f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_teleport");
        tt.transform.parent = parent;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// arrowAnchor is never set, so it keeps whatever value Tooltip.Create gives it.
    /// </summary>
    public void ShowSellBreakToolTip(Transform parent) {
        Tooltip tt = Tooltip.Create();
        tt.id = "sellbreak";
        tt.width = 420;
        tt.height = 90;
        tt.pivot = Tooltip.Pivot.Left;
        tt.anchorPoint = new Vector3(4.12f, -6.64f, -3f);
        tt.autoDismissTime = 20f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_sellbreak");
        tt.transform.parent = parent;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Explore, chest, monster and boss tooltips all disable their uiItem and parent to the given
    /// transform; they differ in size, pivot and offset.
    /// </summary>
    public void ShowExploreToolTip(Transform parent) {
        Tooltip tt = Tooltip.Create();
        tt.id = "explore";
        tt.uiItem.enabled = false;
        tt.width = 340;
        tt.height = 70;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.arrowAnchor = 0.5f;
        tt.anchorPoint = new Vector3(0f, 2.0f, -2f);
        tt.Text = LocalLang.findTextWithStringId("tooltip_explore");
        tt.transform.parent = parent;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Top pivot with a negative y offset from the parent.
    /// </summary>
    public void ShowChestToolTip(Transform parent) {
        Tooltip tt = Tooltip.Create();
        tt.id = "chest";
        tt.uiItem.enabled = false;
        tt.width = 420;
        tt.height = 80;
        tt.pivot = Tooltip.Pivot.Top;
        tt.arrowAnchor = 0.5f;
        tt.anchorPoint = new Vector3(0f, -2.0f, -4f);
        tt.Text = LocalLang.findTextWithStringId("tooltip_chest");
        tt.transform.parent = parent;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Same pivot and offset as the boss tooltip; only the height, id and text differ.
    /// </summary>
    public void ShowMonsterToolTip(Transform parent) {
        Tooltip tt = Tooltip.Create();
        tt.id = "monster";
        tt.uiItem.enabled = false;
        tt.width = 360;
        tt.height = 80;
        tt.pivot = Tooltip.Pivot.Top;
        tt.anchorPoint = new Vector3(0f, -1.0f, -2f);
        tt.arrowAnchor = 0.5f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_monster");
        tt.transform.parent = parent;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Slightly taller than the plain monster tooltip, with its own text.
    /// </summary>
    public void ShowMonsterBossToolTip(Transform parent) {
        Tooltip tt = Tooltip.Create();
        tt.id = "monster_boss";
        tt.uiItem.enabled = false;
        tt.width = 360;
        tt.height = 90;
        tt.pivot = Tooltip.Pivot.Top;
        tt.anchorPoint = new Vector3(0f, -1.0f, -2f);
        tt.arrowAnchor = 0.5f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_monster_boss");
        tt.transform.parent = parent;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Parented to the second squad unit in the list, so it needs at least two units.
    /// </summary>
    public void ShowAdventureUnitInfoToolTip() {
        Tooltip tt = Tooltip.Create();
        tt.id = "adv_uinfo";
        tt.uiItem.enabled = true;
        tt.width = 400;
        tt.height = 64;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.anchorPoint = new Vector3(0f, 3f, -2f);
        tt.arrowAnchor = 0.2f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_adv_uinfo");
        tt.transform.parent = AdventureSquadUnit.items[1].transform;
        tt.autoDismissTime = 20f;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Not parented; the given position is used directly as the anchor.
    /// </summary>
    public void ShowMapSquadHeal(Vector3 position) {
        Tooltip tt = Tooltip.Create();
        tt.id = "map_squad_heal";
        tt.uiItem.enabled = true;
        tt.width = 400;
        tt.height = 64;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.anchorPoint = position;
        tt.arrowAnchor = 0.15f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_map_squad_heal");
        tt.autoDismissTime = 20f;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Hangs above the Squad fast-menu button.
    /// </summary>
    public void ShowAdventureTavernTooltip() {
        Tooltip tt = Tooltip.Create();
        tt.id = "adv_tavern";
        tt.uiItem.enabled = true;
        tt.width = 360;
        tt.height = 90;
        tt.transform.parent = FastMenuButton.GetByAction(FastMenuButton.Action.Squad).transform;
        tt.pivot = Tooltip.Pivot.Bottom;
        tt.anchorPoint = new Vector3(0,2,-.1f);
        tt.arrowAnchor = 0.5f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_adv_tavern");
        tt.autoDismissTime = 20f;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Parented to the tavern scene with the arrow near its left end at 0.1.
    /// </summary>
    public void ShowTavernTooltip() {
        Tooltip tt = Tooltip.Create();
        tt.id = "tavern_dnd";
        tt.uiItem.enabled = true;
        tt.width = 400;
        tt.height = 100;
        tt.transform.parent = SceneTavern.self.transform;
        tt.pivot = Tooltip.Pivot.Top;
        tt.anchorPoint = new Vector3(-7.78f,-6,-7);
        tt.arrowAnchor = .1f;
        tt.Text = LocalLang.findTextWithStringId("tooltip_tavern_dnd");
        tt.autoDismissTime = 20f;
        tt.Refresh();
        tt.Show(Tooltip.Mode.Info);
    }

    /// <summary>
    /// Response handler for the request sent in 06_04; responses that arrive at any other step fall
    /// through the switch and are ignored.
    /// </summary>
    void OnRequestFinishedDependentStep(DBOutput data) {
        Utils.print("OnRequestFinishedDependentStep : " + TutorialManager.Instance.CurrentStep);
        switch (TutorialManager.Instance.CurrentStep) {
            case TutorialStep.State_06_04:
                // Reads the first four squad units, so the squad must hold at least four. Each
                // unit id is passed to NewSeekerManager in its own call, and each skin is
                // collected in order for the presentation.
                string[] skins = new String[4];
                UnitInfoList units = PlayerData.Squad.units;
                for (int i = 0; i < skins.Length; i++) {
                    UnitInfo unit = units[i];
                    NewSeekerManager.Instance.AddSeekerIDs(new string[] { unit.UnitID });
                    skins[i] = unit.Skin;
                }
                // The presentation is placed at the local origin of the overAll camera, and its
                // completion leads to OnSquadPresentationFinished.
                rsa = GameObject.Instantiate(SceneMap.self.squadAnimSample) as ReceiveSquadAnim;
                rsa.transform.parent = CameraManager.self.overAll.transform;
                rsa.transform.localPosition = Vector3.zero;
                rsa.delOnComplete += OnSquadPresentationFinished;
                rsa.Show(skins);
                break;
        }
    }

    /// <summary>
    /// Activates the given object and fades its sprite colour between alpha 0 and 1 in a ping-pong
    /// loop with slow start and end. The object needs a tk2dBaseSprite, and the tween is kept in
    /// glows so that GlowStop can end it.
    /// </summary>
    void Glow(GameObject glow) {
        Utils.print("Glow : " + glow.transform.name + " , " + TutorialManager.Instance.CurrentStep);
        glow.gameObject.SetActive(true);
        Color c1 = new Color(0.91764706f, 0.039215688f, 0.039215688f, 0f);
        Color c2 = c1;
        c2.a = 1f;
        glow.GetComponent<tk2dBaseSprite>().color = c1;
        t1 = Tween.Create(glow.transform, TweenParam.tk2dSpriteColor, glowAnimTime).Range(c1, c2).WrapMode(TweenWrapMode.PingPong).LerpMode(TweenMode.SlowStartEnd);
        glows.Add(t1);
        t1.Start();
    }

    /// <summary>
    /// Hides and stops each tracked tween whose transform still exists, skipping those already
    /// destroyed, then empties the list in all cases.
    /// </summary>
    void GlowStop() {
        for (int i = 0; i < glows.Count; i++) {
            Tween glow = glows[i];
            if (glow != null && glow.transform != null) {
                Utils.print("glow stop : " + glow.transform.name + " , " + TutorialManager.Instance.CurrentStep);
                glow.transform.gameObject.SetActive(false);
                glow.Stop();
                glow = null;
            }
        }
        glows.Clear();
    }


    //INNER TYPES

    enum StepAction {
        GoNextStep,
        SkipToStep,
        PerformGoNextStep,
        PerformSkipNextStep
    }
}
