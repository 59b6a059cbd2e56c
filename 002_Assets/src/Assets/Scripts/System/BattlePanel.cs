/*
 * Drives the battle HUD. Start wires the buttons and subscribes to BattleHandler events, and
 * OnDestroy removes the same subscriptions. On each turn, setTurn enables or disables the
 * inventory button, the skip button and slot input according to the auto-fight setting, the turn
 * owner and the battle mode. The overrideFlags bitmask lets outside code claim single controls,
 * and the panel's own turn and selection logic then leaves those controls alone. The panel also
 * shows hints and balloon popups. A balloon with an overlay pauses time and lifts its target above
 * the overlay until hideBaloonInfo undoes both; a balloon without an overlay is dismissed by the
 * next click in Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;
using Saga.Database;
using Saga;

// battle control panel
public class BattlePanel : MonoBehaviour {
  public Button buttonChangeTurn;
  public Button buttonInventory;
  public Button buttonMenu;
  public Toggle buttonAutoFight;
  public Button buttonInfo;
  public Button buttonToggleSpeed;
  public TempChargeBar panelChargeBar;
  public SkillInfoBar panelSkillInfoBar;
  public VictoryAnimation animationVictory;
  public VictoryAnimation animationDefeat;
  public GameObject panelPvP;
  public GameObject player;
  public Image overlay;
  public ITouchable2D background;
  /// <summary>
  /// Values index the midPoints array in showBaloonInfo; NONE places the balloon at the target's
  /// own position.
  /// </summary>
  public enum BaloonTargetCorner {
    BALOON_DIR_NONE = -1,
    BALOON_DIR_TOP = 0,
    BALOON_DIR_LEFT = 1,
    BALOON_DIR_BOTTOM = 2,
    BALOON_DIR_RIGHT = 3
  }

  /// <summary>
  /// Values are used as indexes into baloonPrefabs, so the inspector array must list prefabs in
  /// this numeric order (DOWN at 0 through DOWN_RIGHT at 4).
  /// </summary>
  public enum BaloonDirection {
    BALOON_DIR_DOWN = 0,
    BALOON_DIR_RIGHT = 1,
    BALOON_DIR_LEFT = 2,
    BALOON_DIR_UP = 3,
    BALOON_DIR_DOWN_RIGHT = 4,
    BALOON_DIR_NONE = -1
  }

  public enum BaloonIcon {
    BALOON_DIR_NONE = 0,
    BALOON_DIR_HAND = 1,
    BALOON_DIR_INFO = 2
  }

  public enum BaloonOverlay {
    BALOON_OVERLAY_HIDE,
    BALOON_OVERLAY_SHOW
  }

  public event PushedDelegate OnPushedSkip;
  public event PushedBoolDelegate OnPushedAuto;

  public static event OnStateChangedDelegate OnStateChangedEvent;

  public delegate void PushedBoolDelegate(bool value);

  public delegate void PushedDelegate();

  public delegate void OnStateChangedDelegate(Relation turn);

  // callbacks from controls
  public void callPushedSkip() {
    if (OnPushedSkip != null) {
      OnPushedSkip();
    }

    BattleHandler.Instance.callTurnSkipped(Relation.Player);
  }

  /// <summary>
  /// Deselects the current caster before switching modes, so no selection survives the change, then
  /// routes to the handler's activated or deactivated call.
  /// </summary>
  public void callPushedAuto(bool value) {
    if (OnPushedAuto != null) {
      OnPushedAuto(value);
    }

    BattleController.Instance.DeselectCaster();

    if (value) {
      BattleHandler.Instance.callAutoFightActivated();
    }
    else {
      BattleHandler.Instance.callAutoFightDeactivated();
    }
  }

  /// <summary>
  /// Each member is a distinct power of two. Single values name a control in setControlState and
  /// getRectTransformById, and combinations are stored in overrideFlags.
  /// </summary>
  [Flags]
  public enum BattlePanelControls {
    None = 0,
    Battle_Button_Menu = 1,
    Battle_Button_Skip = 2,
    Battle_Button_Inventory = 4,
    Battle_Button_Autofight = 8,
    Battle_Background = 16,
    Battle_Slots = 32,
    Battle_Button_Info = 64,
    Battle_Panel_Skill_Info = 128,
    Battle_Option_Speed = 256,
    Battle_Panel_Charge_Bar = 512,
    All = 511
  }

  /// <summary>
  /// A set bit means setTurn and the selection handler leave that control untouched; the bits are
  /// changed through overrideControl.
  /// </summary>
  [HideInInspector]
  public BattlePanelControls overrideFlags = BattlePanelControls.None;

  /// <summary>
  /// Last turn passed to OnStateChangedEvent, used to raise the event only on real changes.
  /// </summary>
  [HideInInspector]
  public Relation old_turn = Relation.Player;

  public TutorialHandHelper hintHelper;
  public Image overlayImage;
  public GameObject[] baloonPrefabs;
  private float savedTimeScale = 1.0f;
  private GameObject lastBaloon;
  private Transform baloonSavedParent;
  private RectTransform baloonSavedTarget;
  private bool isGamePaused = false;
  /// <summary>
  /// True while an overlay balloon shows the hand icon; OnOverlayClicked ignores clicks in that
  /// state.
  /// </summary>
  private bool isHand = false;
  /// <summary>
  /// True only for balloons shown without an overlay; Update then dismisses the balloon on the next
  /// click or touch.
  /// </summary>
  private bool waitForClick = false;

  private void Start() {
    // Auto-fight is forced off at every battle start, so the toggle begins unchecked. The toggle
    // is set before its listener is added below, so this does not trigger OnAutoFightValueChanged.
    PlayerInfo.sharedInstance.settings.autoFight = false; // from prev ver.
    updateAutoFightValue();
    updateBattleSpeedValue();
    buttonChangeTurn.onClick.AddListener(callPushedSkip);
    buttonAutoFight.onValueChanged.AddListener(delegate { OnAutoFightValueChanged(); });
    buttonMenu.onClick.AddListener(BattleScene.self.OnButtonMenu);
    // Every subscription here must be matched in OnDestroy, or handler events would call into a
    // destroyed panel.
    BattleHandler.Instance.OnTurnStarted += setTurn;
    BattleHandler.Instance.OnButtonUnitInfoPushed += Instance_OnButtonUnitInfoPushed;
    BattleHandler.Instance.OnUnitSelected += Instance_OnUnitSelected;
    BattleHandler.Instance.OnUnitDeselected += Instance_OnUnitDeselected;
    BattleHandler.Instance.OnBattleEnded += Instance_OnBattleEnded;
  }

  private void OnDestroy() {
    // Skips unsubscribing when no handler instance exists.
    if (BattleHandler.Instance != null) {
      BattleHandler.Instance.OnButtonUnitInfoPushed -= Instance_OnButtonUnitInfoPushed;
      BattleHandler.Instance.OnUnitSelected -= Instance_OnUnitSelected;
      BattleHandler.Instance.OnUnitDeselected -= Instance_OnUnitDeselected;
      BattleHandler.Instance.OnBattleEnded -= Instance_OnBattleEnded;
      BattleHandler.Instance.OnTurnStarted -= setTurn;
    }
  }

  private void Instance_OnBattleEnded(Relation turn) {
    // Menu and auto-fight are disabled but left visible (enable false, visible true) once the
    // battle ends.
    setControlState(BattlePanelControls.Battle_Button_Menu, false, true);
    setControlState(BattlePanelControls.Battle_Button_Autofight, false, true);
  }

  private void Instance_OnUnitSelected(BattleSlotBase unit) {
    // Stored in a static so the info dialogs can read the selection.
    BattlePanelUnitInfo.LastSelectedUnit = unit;
    if ((overrideFlags & BattlePanelControls.Battle_Button_Info) == BattlePanelControls.None) {
      enableButtonInfo(true, true);
    }
    if ((overrideFlags & BattlePanelControls.Battle_Panel_Skill_Info) == BattlePanelControls.None) {
      panelSkillInfoBar.wait(unit.ActiveSkill, unit);
    }
  }

  private void Instance_OnUnitDeselected(BattleSlotBase unit) {
    // Deselection hides the info button and cancels the skill bar whatever overrideFlags holds.
    buttonInfo.gameObject.SetActive(false);
    panelSkillInfoBar.cancel();
  }

  private void Instance_OnButtonUnitInfoPushed() {
    showUnitDescription();
  }

  // description control
  public void showUnitDescription() {
    // Unity object truthiness: nothing opens for a null or destroyed unit; enemies get the monster
    // dialog and all others get the unit dialog.
    if (BattlePanelUnitInfo.LastSelectedUnit) {
      if (BattlePanelUnitInfo.LastSelectedUnit.Fraction == Fractions.Enemy)
        PanelManager.main.showDialog("popUpMonsterInfo");
      else
        PanelManager.main.showDialog("popUpUnitInfo");
    }
  }

  public void showUnitDescriptionAtSkill(BattleSlotBase unit) {
    BattlePanelUnitInfo.LastSelectedUnit = unit;
    // Tab 0 makes the dialog open on the skill page; showUnitDescription leaves the last tab index
    // as it was.
    BattlePanelUnitInfo.LastTabIndex = 0; // skill page
    if (BattlePanelUnitInfo.LastSelectedUnit) {
      if (BattlePanelUnitInfo.LastSelectedUnit.Fraction == Fractions.Enemy)
        PanelManager.main.showDialog("popUpMonsterInfo");
      else
        PanelManager.main.showDialog("popUpUnitInfo");
    }
  }

  // autofight control
  public void setAutofightValue(bool on) {
    // A Toggle raises onValueChanged when isOn actually changes, so this runs
    // OnAutoFightValueChanged and its handler calls.
    buttonAutoFight.isOn = on;
  }

  public void toggleAutofightValue() {
    buttonAutoFight.isOn = !buttonAutoFight.isOn;
  }

  public void OnAutoFightValueChanged() {
    // Saves the toggle state, forces autoSkip on, resets the controller UI, then forwards the new
    // value to the handlers.
    PlayerInfo.sharedInstance.settings.autoFight = buttonAutoFight.isOn;
    // autoskip position in persistent info is obsoleted
    if (!PlayerInfo.sharedInstance.settings.autoSkip) {
      PlayerInfo.sharedInstance.settings.autoSkip = true;
    }
    BattleController.Instance.resetUI();
    callPushedAuto(PlayerInfo.sharedInstance.settings.autoFight);
  }

  private void updateAutoFightValue() {
    buttonAutoFight.isOn = PlayerInfo.sharedInstance.settings.autoFight;
  }

  // battle speed control
  private void updateBattleSpeedValue() {
    Time.timeScale = PlayerInfo.sharedInstance.getTimeScale();
  }

  public void setTurn(Relation turn) {
    // The event fires only when the turn differs and someone is subscribed; with no subscriber,
    // old_turn is not updated either.
    if (old_turn != turn && OnStateChangedEvent != null) {
      old_turn = turn;
      OnStateChangedEvent(turn);
    }

    var battle_controller = BattleController.Instance;
    if (battle_controller != null && battle_controller.battle != null) {
      // The two mode branches differ only in auto-fight: BATTLE mode disables player slot input,
      // the other mode disables enemy slot input. The manual branches are the same in both modes.
      if (battle_controller.battle.mode == BattleMode.BATTLE) {
        // standart battle
        if (PlayerInfo.sharedInstance.settings.autoFight) {
          if (((overrideFlags & BattlePanelControls.Battle_Button_Inventory) == BattlePanelControls.None)) {
            buttonInventory.interactable = false;  
          }
          if (((overrideFlags & BattlePanelControls.Battle_Button_Skip) == BattlePanelControls.None)) {
            buttonChangeTurn.interactable = false;
          }
          if ((overrideFlags & BattlePanelControls.Battle_Slots) == BattlePanelControls.None)
          {
            enableInput(Relation.Player, false);
          }
        } else {

          // show input when turns switch
          if (turn == Relation.Player) {
            // battle state
            if ((overrideFlags & BattlePanelControls.Battle_Button_Inventory) == BattlePanelControls.None) {
              buttonInventory.interactable = true;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Button_Skip) == BattlePanelControls.None) {
              buttonChangeTurn.interactable = true;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Slots) == BattlePanelControls.None) {
              enableInput(Relation.Enemy, true);
            }
          } else {
            // hide
            if ((overrideFlags & BattlePanelControls.Battle_Button_Inventory) == BattlePanelControls.None) {
              buttonInventory.interactable = false;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Button_Skip) == BattlePanelControls.None) {
              buttonChangeTurn.interactable = false;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Slots) == BattlePanelControls.None) {
              enableInput(Relation.Enemy, false);
            }
          }
        }
      }
      else // pvp battle, like pvp or boss battle 
      {
        if (PlayerInfo.sharedInstance.settings.autoFight) {
          if (((overrideFlags & BattlePanelControls.Battle_Button_Inventory) == BattlePanelControls.None)) {
            buttonInventory.interactable = false;  
          }
          if (((overrideFlags & BattlePanelControls.Battle_Button_Skip) == BattlePanelControls.None)) {
            buttonChangeTurn.interactable = false;
          }
          if ((overrideFlags & BattlePanelControls.Battle_Slots) == BattlePanelControls.None)
          {
            enableInput(Relation.Enemy, false);
          }
        } else {

          // show input when turns switch
          if (turn == Relation.Player) {
            // battle state
            if ((overrideFlags & BattlePanelControls.Battle_Button_Inventory) == BattlePanelControls.None) {
              buttonInventory.interactable = true;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Button_Skip) == BattlePanelControls.None) {
              buttonChangeTurn.interactable = true;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Slots) == BattlePanelControls.None) {
              enableInput(Relation.Enemy, true);
            }
          } else {
            // hide
            if ((overrideFlags & BattlePanelControls.Battle_Button_Inventory) == BattlePanelControls.None) {
              buttonInventory.interactable = false;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Button_Skip) == BattlePanelControls.None) {
              buttonChangeTurn.interactable = false;
            }
            if ((overrideFlags & BattlePanelControls.Battle_Slots) == BattlePanelControls.None) {
              enableInput(Relation.Enemy, false);
            }
          }
        }        
      }  
    }
  }

  public void showHint(Vector3 position) {
    // Any previous hint is hidden first, so only one hint is on screen.
    hideHint();
    hintHelper.show(position);
  }

  public void showHintHolding(Vector3 position) {
    hideHint();
    hintHelper.showHold(position);
  }

  public void showHintMoving(Vector3 from, Vector3 to) {
    // Unlike show and showHold, this does not hide the previous hint first.
    hintHelper.showMoving(from, to);
  }

  public void hideHint() {
    hintHelper.hide();
  }

  private GameObject getBaloonPrefabByDirection(BaloonDirection baloonDirection) {
    // The enum's numeric value is the array index.
    int iDirection = (int)baloonDirection;
    return baloonPrefabs[iDirection];
  }

  public void showBaloonInfo(Vector2 position, string text, BaloonDirection baloonDirection, BaloonOverlay baloonOverlay, BaloonIcon baloonIcon) {
    
    // Position-based overload: no target and no corner; the canvas is taken from the parent's
    // Canvas component.
    showBaloonInfo(position, text, baloonDirection, baloonOverlay, baloonIcon,
                   BaloonTargetCorner.BALOON_DIR_NONE, null, transform.parent.GetComponent<Canvas>());
  }

  public void showBaloonInfo(RectTransform target, string text, BaloonDirection baloonDirection, BaloonOverlay baloonOverlay, BaloonIcon baloonIcon, BaloonTargetCorner baloonCorner) {

    // Target-based overload: the zero position is ignored because a non-null target decides
    // placement.
    showBaloonInfo(Vector2.zero, text, baloonDirection, baloonOverlay, baloonIcon,
      baloonCorner, target, transform.parent.GetComponent<Canvas>());
  }

  public void showBaloonInfo(Vector2 position, string text, BaloonDirection baloonDirection, BaloonOverlay baloonOverlay, BaloonIcon baloonIcon, 
                             BaloonTargetCorner baloonCorner, RectTransform target, Canvas canvas) {

    // If an earlier overlay balloon lifted a target, it is returned to its old parent before a new
    // balloon is built.
    if (baloonSavedTarget && baloonSavedParent) {
      baloonSavedTarget.SetParent(baloonSavedParent);
      baloonSavedParent = null;
      baloonSavedTarget = null;
    }

    Transform parent = canvas.transform;

    lastBaloon = Instantiate(getBaloonPrefabByDirection(baloonDirection));
    lastBaloon.transform.SetParent(parent);
    lastBaloon.transform.localScale = Vector3.one;
    // Each balloon prefab must carry its own Canvas component, since its sorting layer is set
    // here.
    lastBaloon.GetComponent<Canvas>().sortingLayerName = "UI";

    if (target == null) {
      // Free placement uses the given screen position with z forced to 0.
      lastBaloon.transform.position = new Vector3(position.x, position.y, 0.0f);
    } else {
      // attach target to overlay, so it will be always over it
      if (baloonOverlay == BaloonOverlay.BALOON_OVERLAY_SHOW) {
        // SetParent appends the target as the last child of the overlay's parent, so it draws
        // after, and therefore above, the overlay; the old parent is saved for restoring.
        baloonSavedParent = target.parent;
        baloonSavedTarget = target;
        target.SetParent(overlayImage.transform.parent);
      }

      // position baloon near corner instead of center
      if (baloonCorner != BaloonTargetCorner.BALOON_DIR_NONE) {
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. For corners
        // (0,0),(0,10),(20,10),(20,0) the midpoints are top (10,10), left (0,5), bottom (10,0) and
        // right (20,5).
        Vector3[] corners = new Vector3[4];
        Vector3[] midPoints = new Vector3[4];
        target.GetWorldCorners(corners);
        midPoints[(int)BaloonTargetCorner.BALOON_DIR_TOP] = (corners[1] + corners[2]) / 2;
        midPoints[(int)BaloonTargetCorner.BALOON_DIR_LEFT] = (corners[0] + corners[1]) / 2;
        midPoints[(int)BaloonTargetCorner.BALOON_DIR_BOTTOM] = (corners[0] + corners[3]) / 2;
        midPoints[(int)BaloonTargetCorner.BALOON_DIR_RIGHT] = (corners[2] + corners[3]) / 2;

        lastBaloon.transform.position = midPoints[(int)baloonCorner];
      } else {
        lastBaloon.transform.position = target.position;
      }
    }

    BaloonWidget baloonWidget = lastBaloon.GetComponent<BaloonWidget>();
    baloonWidget.textContent.text = text;
    // The icon value picks which of the hand and info objects is active; NONE hides both.
    switch (baloonIcon) {
      case BaloonIcon.BALOON_DIR_NONE:
        {
          baloonWidget.gameObjectHand.SetActive(false);
          baloonWidget.gameObjectInfo.SetActive(false);          
        } break;
      case BaloonIcon.BALOON_DIR_HAND:
        {
          baloonWidget.gameObjectHand.SetActive(true);
          baloonWidget.gameObjectInfo.SetActive(false);          
        } break;
      case BaloonIcon.BALOON_DIR_INFO:
        {
          baloonWidget.gameObjectHand.SetActive(false);
          baloonWidget.gameObjectInfo.SetActive(true);          
        }
        break;
    }

    // show or hide overlay
    if (baloonOverlay == BaloonOverlay.BALOON_OVERLAY_SHOW) {
      overlayImage.gameObject.SetActive(true);
      isGamePaused = true;
      Time.timeScale = 0.0f;
      isHand = baloonIcon == BaloonIcon.BALOON_DIR_HAND;
      waitForClick = false;
    } else {
      overlayImage.gameObject.SetActive(false);
      isGamePaused = false;
      Time.timeScale = PlayerInfo.sharedInstance.getTimeScale();
      waitForClick = true;
    }
  }

  private void Update() {
    // click a mouse to disable message(show single tutorial balloon)
    if (waitForClick) {
      // Fires on left mouse release or when the first touch begins.
      if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)) {
        hideBaloonInfo();
      }
    }
  }

  public delegate void OverlayClickCallback();
  public event OverlayClickCallback OnOverlayClickedHandler;

  /// <summary>
  /// Hand balloons ignore overlay clicks. Otherwise a registered handler takes over dismissal, and
  /// with no handler the balloon simply closes.
  /// </summary>
  public void OnOverlayClicked() {
    // click overlay to disable tutorial balloon
    if (isHand) {
      return;
    }

    if (OnOverlayClickedHandler != null) {
      OnOverlayClickedHandler();
    } else {
      hideBaloonInfo();
    }
  }

  /// <summary>
  /// Undoes everything showBaloonInfo set up: it returns the lifted target, clears the one-shot
  /// overlay handler, restores the time scale, hides the overlay and destroys the balloon.
  /// </summary>
  public void hideBaloonInfo() {
    waitForClick = false;
    isHand = false;
    if (baloonSavedTarget && baloonSavedParent) {
      baloonSavedTarget.SetParent(baloonSavedParent);
      baloonSavedParent = null;
      baloonSavedTarget = null;
    }
    OnOverlayClickedHandler = null;
    Time.timeScale = PlayerInfo.sharedInstance.getTimeScale();
    overlayImage.gameObject.SetActive(false);
    if (lastBaloon) {
      Destroy(lastBaloon);
      lastBaloon = null;
    }
    isGamePaused = false;
  }

  /// <summary>
  /// Gives balloon targeting a rect for each control; returns null for None, Background, Slots,
  /// Speed and combined flags.
  /// </summary>
  public RectTransform getRectTransformById(BattlePanelControls controlId) {
    switch (controlId) {
      case BattlePanelControls.Battle_Button_Autofight:
        return buttonAutoFight.GetComponent<RectTransform>();
      case BattlePanelControls.Battle_Button_Inventory:
        return buttonInventory.GetComponent<RectTransform>();
      case BattlePanelControls.Battle_Button_Menu:
        return buttonMenu.GetComponent<RectTransform>();
      case BattlePanelControls.Battle_Button_Skip:
        return buttonChangeTurn.GetComponent<RectTransform>();
      case BattlePanelControls.Battle_Button_Info:
        return buttonInfo.GetComponent<RectTransform>();
      case BattlePanelControls.Battle_Panel_Skill_Info:
        return panelSkillInfoBar.GetComponent<RectTransform>();
      case BattlePanelControls.Battle_Panel_Charge_Bar:
          return panelChargeBar.GetComponent<RectTransform>();
    }

    return null;
  }

  /// <summary>
  /// enable sets interactable and visible sets the active state, so a button can be shown but
  /// unusable.
  /// </summary>
  public void enableButtonInfo(bool enable, bool visible) {
    buttonInfo.interactable = enable;
    buttonInfo.gameObject.SetActive(visible);
  }

  public void enableInput(Relation relation, bool value) {
    // Sets input on every slot whose relation matches.
    BattleSlots slots = BattleController.Instance.AllSlots.WithRelation(relation);
    foreach (BattleSlotBase slot in slots) {
      slot.setInput(value);
    }
  }

  public void enableBackgroundInput(bool value) {
    background.enabled = value;
  }

  /// <summary>
  /// Sets or clears bits; e.g. with flags Skip (2), overrideControl(Inventory, true) gives 6, then
  /// overrideControl(Skip, false) gives 4.
  /// </summary>
  public void overrideControl(BattlePanelControls id, bool value) {
    if (value)
      overrideFlags = overrideFlags | id;
    else
      overrideFlags = overrideFlags & (~id);
  }

  /// <summary>
  /// Applies directly and ignores overrideFlags. Background and Slots ignore visible, Slots always
  /// means enemy slots, and ids with no case here do nothing.
  /// </summary>
  public void setControlState(BattlePanelControls id, bool enable, bool visible) {
    switch (id) {
      case BattlePanelControls.Battle_Background: {
          enableBackgroundInput(enable);
        } break;
      case BattlePanelControls.Battle_Slots: {
          enableInput(Relation.Enemy, enable);
        } break;
      case BattlePanelControls.Battle_Button_Autofight: {
          buttonAutoFight.interactable = enable;
          buttonAutoFight.gameObject.SetActive(visible);
        } break;
      case BattlePanelControls.Battle_Button_Menu: {
          buttonMenu.interactable = enable;
          buttonMenu.gameObject.SetActive(visible);
        } break;
      case BattlePanelControls.Battle_Button_Skip: {
          buttonChangeTurn.interactable = enable;
          buttonChangeTurn.gameObject.SetActive(visible);
        } break;
      case BattlePanelControls.Battle_Button_Inventory: {
          buttonInventory.interactable = enable;
          buttonInventory.gameObject.SetActive(visible);
        } break;
      case BattlePanelControls.Battle_Button_Info: {
          enableButtonInfo(enable, visible);
        } break;
    }
  }

  // win
  public void showVictory(BattleCallback callback) {
    // The callback is passed to the animation unchanged.
    animationVictory.show(callback);
  }

  // lose
  public void showDefeat(BattleCallback callback) {
    animationDefeat.show(callback);
  }
}
