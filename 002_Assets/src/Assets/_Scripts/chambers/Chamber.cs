/*
 * Runs the switching between in-game screens ("chambers"), each a MonoBehaviour subclass that
 * registers itself in a static list on Awake and hides itself on Start. Callers pick a screen by
 * string ID through EnterChamber, or EnterMap picks one from saved state. FindByType then finds
 * the live instance and Enter exits the previous chamber before taking over the shared menus,
 * music and background. The static CurrentChamber and GoingToChamberID record which screen is
 * showing and which one is being entered. StringToType and TypeToString map each ID to its screen
 * type and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Chamber : MonoBehaviour
{
    /// <summary>
    /// Registry of every live chamber: filled in Awake and emptied in OnDestroy, so FindByType only
    /// ever sees chambers that still exist.
    /// </summary>
    private static List<Chamber> chambers = new List<Chamber>();
    private static string[] MergedScenes = new[] { "Map", "Adventures", "Squad", "Inventory", "Blacksmith", "Shop","ShopUnits","Tavern", "Temple", "Training", "Vault", "Lottery","Tournament"  };

    public bool Active { get; protected set; }

    protected virtual void Awake()
    {
        // Registration happens in Awake, which runs before Start deactivates the object, so even
        // hidden chambers can be found.
        chambers.Add(this);
        Active = false;
    }

    protected virtual void Start()
    {
        gameObject.SetActive(false);
    }

    protected virtual void OnDestroy()
    {
        chambers.Remove(this);
    }

    protected virtual void Update() { }

    protected virtual void OnApplicationQuit() { }

    protected virtual void Enter() {
        // GoingToChamberID must already be set when this runs, as EnterChamber and doEnter both
        // do; it is cleared at the end of Enter.
        GoogleAnaliticsComponent.Instance.LogScreen("screen_" + GoingToChamberID.ToLower());
        // CurrentChamber still names the previous screen here, so the previous chamber is exited
        // before it is overwritten below. Sprite managers are destroyed only when switching away
        // from an existing chamber.
        if (CurrentChamber != null) {
            Chamber.FindByType(CurrentChamber).Exit();
            if(SpriteManager.loadedManagers!=null){
                for(int i = 0; i < SpriteManager.loadedManagers.Count; i++){
                    var sprM = SpriteManager.loadedManagers[i];
                    if(sprM != null){
                        Destroy(sprM.gameObject);
                    }
                }
            }
        }
        CurrentChamber = GetType();
        // The music track is restarted only when neither this chamber's ID nor
        // AE.Utils.BackScene() is "Adventures", or when the ID is "Battle".
        if((!CurrentChamberID.Equals("Adventures") && !AE.Utils.BackScene().Equals("Adventures")) || CurrentChamberID.Equals("Battle"))
            AESoundManager.Instance.PlayMusic(Chamber.CurrentChamberMusic, true);
        AEUnitInfo.self.CalibratePosition();
        SceneBackgroundController.self.CalibratePosition();
        Active = true;
        gameObject.SetActive(true);
        // The fast menu buttons are reset only for the map, and the menu stays visible only on the
        // map and adventures screens.
        if(CurrentChamber == typeof(SceneMap))
            FastMenu.self.SetButtons(new FastMenuButton.Action[]{FastMenuButton.Action.Squad,FastMenuButton.Action.Inventory,FastMenuButton.Action.City,FastMenuButton.Action.Settings});
        FastMenu.self.gameObject.SetActive(GetType()==typeof(SceneMap) || GetType()==typeof(SceneAdventures));
        // The top menu shows stamina on Map and Adventures and gems on Tournament. Every other ID,
        // including null, gets the plain back mode.
        switch(CurrentChamberID){
        case "Map":
        case "Adventures":
            AETopMenu.self.SetMode(AETopMenu.Mode.StaminaMode);
            break;
        case "Tournament":
            AETopMenu.self.SetMode(AETopMenu.Mode.BackModeGems);
            break;
        default:
            AETopMenu.self.SetMode(AETopMenu.Mode.BackMode);
            break;
        }
        GoingToChamberID = null;
        AE.Utils.print("<color='green'> ===========>>>>>>>> ENTER CHAMBER : " + GetType() + "</color>");
    }

    protected virtual void Exit() {
        Active = false;
        gameObject.SetActive(false);
        if( GetType()==typeof(SceneAdventures) ||
            GetType()==typeof(SceneMercenaries)
        ){
            ReceiveUnitAnimationControler.Destroy();    
        }
        AE.Utils.print("<color='green'> ===========>>>>>>>> EXIT CHAMBER : " + GetType() + "</color>");
    }

    public static string GoingToChamberID             { get; private set; }
    public static Type   CurrentChamber               { get; private set; }
    public static string CurrentChamberID{
        get{
            return TypeToString(Chamber.CurrentChamber);
        }
    }

    /// <summary>
    /// Maps the current ID to a music track index. For example "Shop" gives 3, and any unlisted or
    /// null ID falls through to 0, the same as "Map".
    /// </summary>
    public static int CurrentChamberMusic{
        get{
            switch (CurrentChamberID) {
                case "Map":          return 0;
                case "ShopUnits":    return 2;
                case "Shop":         return 3;
                case "Temple":       return 4;
                case "Vault":        return 5;
                case "Blacksmith":   return 6;
                case "Lottery":      return 14;
                default:             return 0;
            }
        }
    }
        
    /// <summary>
    /// An ID that StringToType does not know yields a null type, so no chamber will match it.
    /// </summary>
    public static void EnterChamber(string chamberID) {
        GoingToChamberID = chamberID;
        Chamber.FindByType(StringToType(chamberID)).Enter();
    }

    public static void EnterMap() {
        AETopMenu.self.gameObject.SetActive(true);
        // Battle results
        if (R.lastBattleResult != null) {
            switch (R.lastBattleResult.battleCompletionState) {
            case BattleCompletionState.Won:
                break;
            case BattleCompletionState.Lost:
                GoogleAnaliticsComponent.Instance.LogEvent(SceneAdventures.gaQuestEventCategory,"lose",SceneAdventures.gaMonsterLevel != 0 ? SceneAdventures.gaMonsterLevel.ToString() : SceneAdventures.gaQuestID,0);
                break;
            case BattleCompletionState.Left:
                GoogleAnaliticsComponent.Instance.LogEvent(SceneAdventures.gaQuestEventCategory,"quit",SceneAdventures.gaMonsterLevel != 0 ? SceneAdventures.gaMonsterLevel.ToString() : SceneAdventures.gaQuestID,0);
                break;
            }
            R.lastBattleResult = null;
        }

        // Dirty fix for faster play music
        AESoundManager sm = AESoundManager.Instance;

        // Enter chamber
        Chamber.CurrentChamber = null;
        // At tutorial step State_06_00, if the player has not yet been reset to default, the
        // server request runs first. Its callback sets the flag and reloads level 0, so on the
        // next pass this branch is skipped and doEnter runs.
        if (TutorialManager.Instance.CurrentStep == TutorialStep.State_06_00 && !UserPrefs.GetBoolWithKey(UserPrefsKey.key_player_as_default)) {
            UserPrefs.RemoveKey(UserPrefsKey.key_started_quest_id);
            AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.PlayerBossToDefault);
            AE.UnifiedRequest.Instance.Send((data)=>{
                UserPrefs.SetBoolWithKey(UserPrefsKey.key_player_as_default, true);
                Application.LoadLevel(0);
                return;
            });
        }
        else {
            doEnter();
        }
    }

    private static void doEnter(){
        if (TutorialManager.Instance.CurrentStep == TutorialStep.State_02_00) {
            UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, "t01_tutor_01");
        }

        // Later checks override earlier ones: a started quest beats a pending tournament, which
        // beats the default map. For example, at tutorial step State_02_00 the quest key is
        // written above, so the chosen ID is "Adventures".
        String sceneID = "Map";
            
        if ( SceneTournament.self.NeedGoTournamentScene) {
            sceneID = "Tournament";
        }
        if( UserPrefs.HasKey(UserPrefsKey.key_started_quest_id) ){
            sceneID = "Adventures";
        }
        
        // The ID is set at once, but the chamber is entered half a second later through the tween
        // engine.
        GoingToChamberID = sceneID;
        AE.TweenEngine.Instance.InvokeDelayed(()=>{
            Chamber.FindByType(StringToType(sceneID)).Enter();
            return false; }, 0.5f);
    }

    public static void ExitMap() {
        // Every step here is guarded against null, so the map can be left even when no chamber or
        // menu is present.
        Chamber chamber = Chamber.FindByType(Chamber.CurrentChamber);
        if (chamber != null) chamber.Exit();
        CurrentChamber = null;
        if (SceneBackgroundController.self != null) SceneBackgroundController.self.CalibratePosition();
        if (AETopMenu.self != null) AETopMenu.self.gameObject.SetActive(false);
    }

    public static bool SceneMerged(string name) {
        // Array.Find returns null for a string array when nothing matches. The comparison is exact
        // and case-sensitive.
        return Array.Find(MergedScenes, (obj)=>obj.Equals(name)) != null;
    }

    #region Chambers
    /// <summary>
    /// Inverse of TypeToString. Note that the ID "ShopUnits" maps to SceneMercenaries.
    /// </summary>
    private static Type StringToType(string id) {
        switch (id) {
        case "Map":          return typeof(SceneMap);
        case "Adventures":   return typeof(SceneAdventures);
        case "Squad":        return typeof(SceneSquad);
        case "Inventory":    return typeof(SceneInventory);
        case "Blacksmith":   return typeof(SceneBlacksmith);
        case "Shop":         return typeof(SceneShop);
        case "ShopUnits":    return typeof(SceneMercenaries);
        case "Tavern":       return typeof(SceneTavern);
        case "Temple":       return typeof(SceneTemple);
        case "Training":     return typeof(SceneTraining);
        case "Vault":        return typeof(SceneVault);
        case "Lottery":      return typeof(SceneLottery);
        case "Tournament":   return typeof(SceneTournament);
        default:             return null;
        }
    }

    /// <summary>
    /// Returns null for a null or unlisted type, which CurrentChamberID then passes on.
    /// </summary>
    private static string TypeToString(Type type) {
        if (type == typeof(SceneMap))         return "Map";
        if (type == typeof(SceneAdventures))  return "Adventures";
        if (type == typeof(SceneSquad))       return "Squad";
        if (type == typeof(SceneInventory))   return "Inventory";
        if (type == typeof(SceneBlacksmith))  return "Blacksmith";
        if (type == typeof(SceneShop))        return "Shop";
        if (type == typeof(SceneMercenaries)) return "ShopUnits";
         if (type == typeof(SceneTavern))     return "Tavern";
        if (type == typeof(SceneTemple))      return "Temple";
        if (type == typeof(SceneTraining))    return "Training";
        if (type == typeof(SceneVault))       return "Vault";
        if (type == typeof(SceneLottery))     return "Lottery";
        if (type == typeof(SceneTournament))  return "Tournament";
        return null;
    }
    # endregion

    /// <summary>
    /// Linear search by exact runtime type, so subclasses do not match. If two instances share a
    /// type, the first registered one is returned; if none do, the result is null.
    /// </summary>
    public static Chamber FindByType(Type type) {
        for (int i = 0; i < chambers.Count; i++) {
            if (chambers[i].GetType() == type) return chambers[i];
        }
        return null;
    }
}
