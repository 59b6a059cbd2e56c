/*
 * Runs the squad scene. Enter fetches inventory and party, splits the inventory into consumables
 * and equipment, equips the party units and computes their battle slots, then fills the unit slots
 * and the effects scroll. A splash toggles between the squad view and the shared AEUnitInfo unit
 * view, and showSquadOrUnitInfo tracks which one is up. Items used here are tallied in usedItems
 * and hasUsedItem, and a UseItems request reports them when the player leaves.
 */
using UnityEngine;
using System.Collections.Generic;
using AE;
using System;
using Saga.Common;
using Saga.Database.Entities;
using TMPro;

public class SceneSquad : Chamber 
{
    public static SceneSquad self;

    public GameObject squadNode;
    public SquadSlotUI[] unitSlots;
    public AEScrollViewHandler scrollEffects;
    public SquadEffectInfo sEffectInfo;
    public TextMeshPro lb_player_name;
    public TextMeshPro lb_player_level;
    public GameObject[] potion_effects;
    public Color c_lvl;

    public BattleStatsCalculator battleStatsCalc;

    [HideInInspector]
    public Dictionary<string, int> usedItems = new Dictionary<string, int>();
    InventoryItemInfoList itemsEquipment = new InventoryItemInfoList();
    public InventoryItemInfoList itemsConsumables = new InventoryItemInfoList();

    [HideInInspector]
    public BattleSlots battleSlots;
    PersistentActionList effects;
    [HideInInspector]
    public bool hasUsedItem = false;

    RequestPlayerParty.PlayerPartyResult party;
    
    //split scenes
    bool showSquadOrUnitInfo = true;
    /// <summary>
    /// The unit whose info the next toggle shows. It is null when toggling back to the squad.
    /// </summary>
    BattleSlotBase unitSplash;

    protected override void Awake() 
    {
        base.Awake();
        self = this;
    }

    protected override void OnDestroy() 
    {
        base.OnDestroy();
        self = null;
    }

    protected override void Enter() 
    {
        hasUsedItem = false;

        usedItems = new Dictionary<string, int>();
        showSquadOrUnitInfo = true;

        itemsEquipment = new InventoryItemInfoList();
        itemsConsumables = new InventoryItemInfoList();

        squadNode.SetActive(true);
        scrollEffects.del_ItemsCount = EffectsItemsCount;
        scrollEffects.del_SetItemAtRow = EffectsSetItemAtRow;

        // Top-menu back returns from the unit view to the squad. Otherwise it leaves, reporting
        // used items first if there are any.
        AETopMenu.OnLeaveSceneDelegated = delegate {
            if(showSquadOrUnitInfo) {
                ToogleScreen();
            }
            else if(hasUsedItem) {
                SendUsedItems();
                Utils.LoadLastLevel();
            }
            else {
                Utils.LoadLastLevel();
            }
        };

        AETopMenu.self.RequestData(delegate(voidEmpty finilize) 
        {
            UnifiedRequest.Instance.AppendRequest(RequestMode.PlayerInventory, RequestMode.PlayerParty);
            
            UnifiedRequest.Instance.Send(delegate(DBOutput data) 
            {
                RequestPlayerInventory.PlayerInventoryResult inventory = UnifiedRequest.Data.Inventory;
                // Only ITEM and EQUIPMENT entries are kept; other reward types are dropped.
                foreach(InventoryItemInfo iii in inventory.items) {
                    if (iii.itemType == Saga.Common.RewardItemType.ITEM) 
                    {
                        itemsConsumables.Add(iii);
                    } 
                    else if (iii.itemType == Saga.Common.RewardItemType.EQUIPMENT)	
                    {
                        itemsEquipment.Add(iii);
                    }
                }
                
                //init equipment
                AEUnitInfo.self.SetEquipItems(itemsEquipment);
                
                //sets up effects scroll
                party = UnifiedRequest.Data.Squad;
                // Equips the party units from the full inventory before their stats are computed.
                Utils.SetUnitsEquipment(party.units, inventory.items);
                
                sEffectInfo.gameObject.SetActive(false);
                scrollEffects.gameObject.SetActive(true);
                
                battleStatsCalc = BattleStatsCalculator.FindInSceneOrAdd(null, party.units);
                battleSlots = battleStatsCalc.calcStats(party.units, party.Actions);

                // base.Enter waits for the data, so the scene opens with slots and effects already
                // filled.
                base.Enter();
                
                RefreshSquad();
                RefreshEffects();
                
                squadNode.SetActive(true);
                // Marks the squad view as the one shown, now that loading is done.
                showSquadOrUnitInfo = false;
                
                finilize();
                
                lb_player_name.text = (string) AETopMenu.self.Info.name;
                // Wraps the localized level label in a colour tag built from c_lvl, followed by
                // the level number.
                lb_player_level.text = "<"+Utils.ColorToHex(c_lvl)+">" + LocalLang.findTextWithStringId("squad_lvl") + "</color> " + AETopMenu.self.Info.level.ToString();
            });
        });
    }
    
    protected override void Exit()
    {
        base.Exit();
    }
    
    public void RefreshEffects()
    {
        effects = party.Actions;
        
        print("effects.Count : "+effects.Count);
        
        scrollEffects.ReloadData();
    }
    
    
    public void ToogleScreen(BattleSlotBase unit=null)
    {
        unitSplash = unit;

        // splash_scree_toogle removes itself after it runs, so this subscription lasts for one
        // splash.
        SplashOverlay.self.OnSplashFull += splash_scree_toogle;
        SplashOverlay.self.Splash(0.5f);
    }

    public void ButtonClick(SquadButton.Action action)
    {
        switch(action) {
            case SquadButton.Action.LeaveScene:
                if(hasUsedItem) {
                    SendUsedItems();
                }
                Utils.LoadLastLevel();
                break;
            case SquadButton.Action.EffectShow:
                scrollEffects.gameObject.SetActive(false);
                sEffectInfo.gameObject.SetActive(true);
                break;
            
            case SquadButton.Action.EffectHide:
                scrollEffects.gameObject.SetActive(true);
                sEffectInfo.gameObject.SetActive(false);
                break;

            case SquadButton.Action.GoPlayerInfo:
                PlayerProfilePopup.self.Show();
                break;
        }
    }

    public void RefreshSquad()
    {
        for(int i=0; i<unitSlots.Length; i++)
        {
            // Slots beyond the party size are hidden. For example, 5 slot UIs with 3 battle slots
            // show slots 0 to 2 and hide slots 3 and 4.
            if(i < battleSlots.Count)
            {
                unitSlots[i].gameObject.SetActive(true);
                unitSlots[i].SetUnit(battleSlots[i]);
            }
            else
            {
                unitSlots[i].gameObject.SetActive(false);
            }
        }
    }

    private void SendUsedItems()
    {
        //since items where used, we have to send back to server to remove from DB and sync
        NotifyBattleData model = new NotifyBattleData();
        model.PlayerId = PlayerInfo.sharedInstance.playerId.ToString();
        // Current unit stats from battleSlots are sent along with the item counts.
        model.Units = RequestTempleUpdateUnitStats.CreateNotifyBattleUnitDataList(battleSlots);

        ItemRefList itemRefList = new ItemRefList();

        foreach (KeyValuePair<string, int> pair in usedItems)
        {
            itemRefList.Add(new ItemRef(pair.Key, pair.Value));
            GoogleAnaliticsComponent.Instance.LogEvent("consumable_use", "party", pair.Key, pair.Value);
        }

        model.ItemsUsed = itemRefList;

        // The request is only appended here; both callers then load the last level.
        UnifiedRequest.Instance.AppendRequest (RequestMode.UseItems);
        UnifiedRequest.Instance.AppendInputField(InputParam.NotifyBattleData, model);
    }

    int EffectsItemsCount()
    {
        // Returns zero until RefreshEffects sets effects, so the scroll can reload before the data
        // arrives.
        return (effects == null ? 0 : effects.Count);
    }
    
    void EffectsSetItemAtRow(GameObject obj, int index)
    {
        obj.transform.GetComponent<SquadEffectInfo>().SetIEffectItem(effects[index]);
    }

    void splash_scree_toogle()
    {
        if(showSquadOrUnitInfo) {
            AEUnitInfo.self.gameObject.SetActive(false);
            squadNode.SetActive(true);
        }
        else {
            AEUnitInfo.self.gameObject.SetActive(true);
            // Finds the chosen unit's position, so AEUnitInfo opens on that unit with the whole
            // party available.
            int index = battleSlots.IndexOf(unitSplash);
            AEUnitInfo.self.SetUnitsInfo(battleSlots, index);
            squadNode.SetActive(false);
        }

        showSquadOrUnitInfo = !showSquadOrUnitInfo;

        SplashOverlay.self.OnSplashFull -= splash_scree_toogle;
    }
}
