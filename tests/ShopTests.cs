using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AE;
using Saga.Common;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static GamePrefabs;

// The chambers of the city, entered from the map and left for it, as the player does.
public class ShopTests
{
    // The last call that carried `mode`, as the server received it.
    static JSONClass Sent(RequestMode mode)
    {
        // Calls carry modes as their numbers, so the mode is matched as its number.
        string m = ((int)mode).ToString();
        // A call may list several modes separated by commas; Last throws InvalidOperationException
        // when no call carried the mode.
        return SagaServer.GameServer.Calls.Select(c => c.Value).Last(b => b["mode"].Value.Split(',').Contains(m));
    }

    // The player leaves for the map by the top menu's back button: the chamber's save requests go out with the map's.
    static void Leave()
    {
        // Only calls made after leaving count as the leaving's save.
        int calls = SagaServer.GameServer.Calls.Count;
        GameWorld.Tap(AETopMenu.self.bt_back.GetComponent<tk2dUIItem>());
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Map" && SceneMap.self.Active && SagaServer.GameServer.Calls.Count > calls));
    }

    // JSON written with single quotes.
    static string J(string json)
    {
        return json.Replace('\'', '"');
    }

    static JSONNode Sample(string name)
    {
        // The sample answers are JSON files in ServerData next to the test binaries.
        return JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", name + ".json")));
    }

    // The sample player's units (gnome in front, archer behind) and more out of the squad, each with its three skills.
    static string Units(params string[] more)
    {
        JSONNode doc = Sample("20.PlayerUnits");
        foreach (string unit in more)
            doc["units"].Add(JSON.Parse(J(unit)));
        for (int i = 0; i < doc["units"].Count; i++)
            doc["units"][i]["skills"] = JSON.Parse(J("[{'sid':'base','actions':[{}]},{'sid':'utility','actions':[{}]},{'sid':'special','actions':[{}]}]"));
        return doc.ToString();
    }

    // The sample player past the tutorial, the city's rooms and the mercenaries unlocked, on the Player's own map
    // (`documents`: server answers by mode).
    static void Map(params string[] documents)
    {
        MapTests.PlayersMap(() =>
        {
            // Pairs of mode and answer: an even index is the mode, the next one its answer.
            for (int i = 0; i < documents.Length; i += 2)
                GameWorld.ServerDocument(documents[i], J(documents[i + 1]));
            foreach (AchievementIndex unlock in new[] { AchievementIndex.UnlockBlacksmith, AchievementIndex.UnlockTraining, AchievementIndex.UnlockMercenaries, AchievementIndex.UnlockTemple, AchievementIndex.UnlockVault })
                AchievementsManager.Instance.MarkAsUnlocked(unlock);
        });
    }

    // The player taps a button (the first of type T under `under` that `which` picks) once the screen takes touches.
    static void Tap<T>(Component under, Func<T, bool> which = null) where T : AE.Button
    {
        // With no `which` the first button of the type is tapped.
        GameWorld.Tap(under.GetComponentsInChildren<T>().First(which ?? (b => true)).uiItem);
    }

    // The chamber T, once its entry's data is in.
    static T Entered<T>() where T : Chamber
    {
        Assert.True(GameWorld.RunUntil(() => Chamber.FindByType(typeof(T)).Active));
        return (T)Chamber.FindByType(typeof(T));
    }

    // The player opens a room of the city: the fast menu's city button, the room, Go.
    static T Room<T>(MapCityItemUI.Action room) where T : Chamber
    {
        GameWorld.Tap(FastMenuButton.GetByAction(FastMenuButton.Action.City).uiItem);
        GameWorld.Tap(MapCityItemUI.FindByAction(room).uiItem);
        GameWorld.Tap(MapCityPopupButton.bt_go.uiItem);
        return Entered<T>();
    }

    // What the shop sells (the game keeps its first answer).
    const string ShopItems = "{'items':[{'itemId':'itm_pot_hp_01','type':'Consumable','gems':4},{'itemId':'itm_ess_01_fire','type':'Material','gems':4}]}";

    static ShopItemUI Shop()
    {
        Map("29", ShopItems);
        return Room<SceneShop>(MapCityItemUI.Action.Shop).scrollViewConsumables.scrollViewItemSample.GetComponent<ShopItemUI>();
    }

    [Fact]
    public void ShopSellsPotionsForGemsAndSavesTheBoughtItemsOnLeaving()
    {
        ShopItemUI row = Shop();
        Assert.Equal("2", SceneShop.self.lb_ess_count[0].text);      // the player's fire essences
        // One add takes the count from 1 to 2: two potions at 4 gems cost 8.
        Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.CountAdd);
        Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.Buy);
        Assert.Equal("8", ShopBuyItemPopup.self.lb_price.text);
        Tap<ShopButton>(ShopBuyItemPopup.self);
        // 50 gems less 8 leaves 42.
        Assert.Equal(42, AETopMenuGems.self.Gems);

        Leave();
        // The count and the vault flag are sent as text.
        Assert.Equal(J("[{'id':'itm_pot_hp_01','cnt':'2','vlt':'False'}]"), Sent(RequestMode.ShopSave)["bitems"].ToString());
    }

    [Fact]
    public void ShopRefusesWhatCostsMoreGemsThanThePlayerHas()
    {
        ShopItemUI row = Shop();
        // Twelve adds take the count to 13: 13 potions at 4 gems are 52, more than the player's
        // 50.
        for (int i = 0; i < 12; i++)
            Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.CountAdd);
        Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.Buy);
        Assert.True(AENoFunds.self.GetComponent<AEPopup>().Visible);
        Assert.False(ShopBuyItemPopup.self.pop.Visible);
        // A refused purchase takes no gems.
        Assert.Equal(50, AETopMenuGems.self.Gems);
    }

    [Fact]
    public void PremiumStoreAddsGemsOnlyForAPurchasePaidInTheStoreAndValidatedByTheServer()
    {
        // The store runs on Android; the platform is put back even if an assert fails.
        Application.platform = RuntimePlatform.Android;
        try
        {
            // The store's purchases and flags from earlier tests are cleared.
            OnePF.OpenIAB.Reset();
            Map("39", "{'packs':[{'sku':'gems01','gems':100,'cost':0.99,'currency':'USD'}],'inapr1':true}", "40", "{'valid':true}");
            Tap<AETopMenuButton>(AETopMenu.self, b => b.action == AETopMenuButton.Action.ShowPopupPremiumCurrency);
            BuyPremiumPopUp store = BuyPremiumPopUp.Instance;
            Assert.True(GameWorld.RunUntil(() => store.Popup.Visible));
            BuyPremiumPopupItem pack = store.scrollView.scrollViewItemSample.GetComponent<BuyPremiumPopupItem>();
            Assert.Equal("100", pack.lb_gems.text);

            GameWorld.Tap(pack.bt_buy.uiItem);
            GameWorld.Tap(PurchaseConfirmPopupButton.bt_confirm.uiItem);
            // A purchase left unpaid adds no gems and is never sent for validation ("40").
            Engine.Run(30);
            Assert.Equal(50, AETopMenuGems.self.Gems);
            Assert.DoesNotContain(SagaServer.GameServer.Calls, c => c.Value["mode"].Value == "40");

            // Only the next purchase is paid.
            OnePF.OpenIAB.PayNextPurchase = true;
            GameWorld.Tap(pack.bt_buy.uiItem);
            GameWorld.Tap(PurchaseConfirmPopupButton.bt_confirm.uiItem);
            // 50 gems and the pack's 100 make 150.
            Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 150));
            Assert.Contains("gems01", Sent(RequestMode.GemPackValidate)["pf1"].Value);
            // The validated purchase is consumed: the store keeps none owned.
            Assert.Empty(OnePF.OpenIAB.OwnedPurchases);
            Assert.True(AEPopup.GetPopUpByID("thx_purchase").Visible);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    // The blacksmith, opened from the city, for a player with two fire essences and a sword's schematic that takes `fire`
    // of them; its Craft button tapped.
    static SceneBlacksmith Craft(int fire, params string[] documents)
    {
        // The schematic costs 10 gems and `fire` essences, against the 2 the player holds.
        Map(new[] { "3", "{'items':[{'id':'inv-2','itemId':'itm_ess_01_fire','count':2,'type':'Material'},{'id':'sch-1','itemId':'itm_sch_sword',"
            + "'count':1,'type':'MegaEquipment','craft':10,'items':[{'id':'itm_ess_01_fire','ccount':" + fire + ",'type':'Material'}]}],'size':30}" }.Concat(documents).ToArray());
        SceneBlacksmith smith = Room<SceneBlacksmith>(MapCityItemUI.Action.Blacksmith);
        Assert.Equal("2", smith.lb_ess_count[0].text);
        GameWorld.Tap(smith.scrollViewLearnedSchematics.scrollViewItemSample.GetComponent<BlacksmithCollectionUI>().bt_craft.uiItem);
        return smith;
    }

    [Fact]
    public void BlacksmithCraftsFromASchematicAndItsEssencesForGems()
    {
        SceneBlacksmith smith = Craft(2, "17", "{'citems':[{'id':'eq-1','itemId':'itm_sword','count':1,'type':'Equipment'}]}");
        Assert.True(GameWorld.RunUntil(() => BlacksmithPopupCraft.self.pop.Visible));
        Tap<BlacksmithButton>(BlacksmithPopupCraft.self);
        Assert.True(GameWorld.RunUntil(() => AEPopup.GetPopUpByID("receive_item").Visible));
        // The schematic goes by its inventory id, not its item id.
        Assert.Equal("sch-1", Sent(RequestMode.BlacksmithCraft)["ciid"].Value);
        // 50 gems less the schematic's 10 leaves 40.
        Assert.Equal(40, AETopMenuGems.self.Gems);
        // Both essences are used up: 2 less 2 leaves 0.
        Assert.Equal("0", smith.lb_ess_count[0].text);
        Assert.Contains(PlayerData.Inventory.items, i => i.itemID == "itm_sword");
        Assert.DoesNotContain(PlayerData.Inventory.items, i => i.itemID == "itm_sch_sword");
    }

    [Fact]
    public void BlacksmithSendsAPlayerLackingEssencesToTheShopsEssences()
    {
        // Three essences are needed and the player holds two.
        Craft(3, "29", ShopItems);
        Assert.True(GameWorld.RunUntil(() => BlacksmithPopupNoEssences.self.GetComponent<AEPopup>().Visible));
        Tap<BlacksmithPopupNoEssencesButton>(BlacksmithPopupNoEssences.self, b => b.action == BlacksmithPopupNoEssencesButton.Action.GoShop);
        SceneShop shop = Entered<SceneShop>();
        Tap<ShopItemUIButton>(shop.scrollViewConsumables, b => b.action == ShopItemUIButton.Action.Buy);
        Tap<ShopButton>(ShopBuyItemPopup.self);
        // One essence bought brings the count from 2 to 3.
        Assert.Equal("3", shop.lb_ess_count[0].text);
    }

    [Fact]
    public void MercenariesHireAUnitForGemsAndTheServerGivesItsIdOnLeaving()
    {
        // The knight costs 20 gems.
        Map("33", "{'units':[{'uid':'merc-1','cid':'char_t1_knight','skin':'T011M-Knight','tier':'MERCENARY_1','price':20,'price_max':40}],'tl':60000}",
            "34", "[{'cid':'char_t1_knight','uid':'unit-9'}]");
        Tap<AETopMenuNotifyItemUI>(AETopMenu.self, b => b.icon.CurrentSprite.name == "a211");       // the mercenaries' notice
        SceneMercenaries scene = Entered<SceneMercenaries>();
        MercenariesUIItem row = scene.scrollView.scrollViewItemSample.GetComponent<MercenariesUIItem>();
        Assert.Equal("20", row.unitPrice.text);

        Tap<MercenariesUIItemButton>(row, b => b.action == MercenariesUIItemButton.Action.Hire);
        Tap<MercenariesButton>(AEPopup.GetPopUpByID("buy_unit"));
        // 50 gems less the knight's 20 leaves 30.
        Assert.Equal(30, AETopMenuGems.self.Gems);
        UnitInfo hired = PlayerData.PlayerUnits.units.Last();
        Assert.Equal("char_t1_knight", hired.CharacterID);

        Leave();
        Assert.Equal("merc-1", Sent(RequestMode.MercenariesSave)["bunits"][0]["id"].Value);
        // The hired unit takes the server's id only once the save on leaving is answered.
        Assert.Equal("unit-9", hired.UnitID);
    }

    [Fact]
    public void TavernPutsARosterUnitInTheSelectedSquadPlaceAndSavesTheSlotsOnLeaving()
    {
        // A monk outside the squad, beside the gnome and the archer.
        Map("20", Units("{'uid':'unit-0003','cid':'char_t1_monk','skin':'T012M-Monk','class':'Fighter','race':'Human','fract':'Unit','tier':'Tier1','lvl':2,'alive':true}"));
        GameWorld.Tap(FastMenuButton.GetByAction(FastMenuButton.Action.Squad).uiItem);
        SceneTavern tavern = Entered<SceneTavern>();
        TavernUnitUI card = tavern.scrollUnits.scrollViewItemSample.GetComponent<TavernUnitUI>();
        Assert.Equal("unit-0003", card.unit.UnitID);
        Assert.Equal(1, TavernUnitUI.Selected);     // the squad's first place

        Tap<TavernUnitUIButton>(card);
        // The monk takes the squad's first place and the gnome it replaced goes back to the roster
        // card.
        Assert.Equal("unit-0003", tavern.squadUI[0].unit.UnitID);
        Assert.Equal("unit-0001", card.unit.UnitID);

        Leave();
        JSONNode slots = Sent(RequestMode.TavernUpdateParty)["uslots"];
        // Slots in squad order: the monk where the gnome was, then unit-0002.
        Assert.Equal(new[] { "unit-0003", "unit-0002" }, Enumerable.Range(0, slots.Count).Select(i => slots[i]["unitId"].Value));
    }

    [Fact]
    public void SquadShowsItsUnitsAndLeavingTheUnitInfoGoesBackToTheSquad()
    {
        Map("20", Units(), "4", "{'units':" + JSON.Parse(Units())["units"] + ",'pal':[]}");
        GameWorld.Tap(MapButton.FindByAction(MapButton.Action.Squad).uiItem);
        SceneSquad squad = Entered<SceneSquad>();
        Assert.Contains("Elf", squad.unitSlots[1].unitRace.text);
        // With two units the third slot is hidden.
        Assert.False(squad.unitSlots[2].gameObject.activeSelf);

        GameWorld.Tap(squad.unitSlots[1].GetComponent<SquadSlotUIButton>().uiItem);
        // The unit info replaces the squad's view.
        Assert.True(GameWorld.RunUntil(() => AEUnitInfo.self.gameObject.activeSelf && !squad.squadNode.activeSelf));
        GameWorld.Tap(AETopMenu.self.bt_back.GetComponent<tk2dUIItem>());
        // The back button returns to the squad, not the map.
        Assert.True(GameWorld.RunUntil(() => squad.squadNode.activeSelf));
        Assert.Equal("Squad", Chamber.CurrentChamberID);
        Leave();
    }

    [Fact]
    public void TrainingLevelsAUnitUpForGemsUpToThePlayersLevelAndSavesItOnLeaving()
    {
        JSONNode status = Sample("1.StatusBarInfo");
        // A player at level 2, so training can take a unit to level 2.
        status["level"] = "2";
        Map("1", status.ToString(), "20", Units(), "31", "{'costCoins':[{'ul':1,'e':10},{'ul':2,'e':20}],'costExp':[{'ul':1,'e':100},{'ul':2,'e':250},{'ul':3,'e':450}]}");
        SceneTraining training = Room<SceneTraining>(MapCityItemUI.Action.Training);
        TrainingItemUI row = training.scrollView.scrollViewItemSample.GetComponent<TrainingItemUI>();
        // A level 1 unit's level-up costs the 10 that costCoins lists for ul 1.
        Assert.Equal("10", row.lb_cost.text);

        Tap<TrainingItemUIButton>(row);
        Tap<TrainingButton>(AEPopup.GetPopUpByID("level_up"));
        Assert.True(GameWorld.RunUntil(() => row.unit.Level == 2));
        // 50 gems less 10 leaves 40.
        Assert.Equal(40, AETopMenuGems.self.Gems);
        Engine.Run(5);
        Assert.False(row.block_buy.activeSelf);

        Leave();
        JSONClass sent = Sent(RequestMode.TrainingSaveUnitsLevelUp);
        // The unit goes up a level with its experience at 0.
        Assert.Equal(J("[{'id':'unit-0001','lvl':'2','exp':'0'}]"), sent["tdata"].ToString());
        Assert.Equal(10, sent["spentGems"].AsInt);
    }

    // The vault, the player's bag holding one potion.
    static SceneVault Vault(string vault)
    {
        Map("3", "{'items':[{'id':'inv-1','itemId':'itm_pot_hp_01','count':1,'type':'Consumable','gems':2,'items':[{'id':'itm_ess_01_fire','count':1}]}],'size':30}", "24", vault);
        return Room<SceneVault>(MapCityItemUI.Action.Vault);
    }

    [Fact]
    public void VaultTakesAnItemDoubleClickedInTheBagAndSavesBothOnLeaving()
    {
        Vault("{'vcost':20,'vsize':10,'items':[]}");
        VaultItemUI potion = VaultItemUI.FindByIndex(0);
        // The tap selects the potion; the click after it makes the double click.
        GameWorld.Tap(potion.uiItem);
        tk2dUIManager.Instance.Click(potion.uiItem);
        // Items in the vault over its size.
        Assert.Equal("1/10", VaultItemsAssambler.self.lb_slots.text);
        Assert.Equal("itm_pot_hp_01", VaultItemUI.FindVaultByIndex(0).Item.itemID);

        Leave();
        JSONClass sent = Sent(RequestMode.VaultUpdate);
        // The potion leaves the bag at count 0 and is in the vault at count 1.
        Assert.Equal(J("[{'id':'inv-1','cnt':'0','vlt':'False'}]"), sent["pitems"].ToString());
        Assert.Equal("1", sent["vitems"][0]["cnt"].Value);
    }

    [Fact]
    public void VaultTakesAnItemIntoItsLastFreeSlot()
    {
        // A vault of one slot, empty, takes the potion in its last free slot.
        Vault("{'vcost':20,'vsize':1,'items':[]}");
        VaultItemUI potion = VaultItemUI.FindByIndex(0);
        GameWorld.Tap(potion.uiItem);
        tk2dUIManager.Instance.Click(potion.uiItem);
        Assert.Equal("1/1", VaultItemsAssambler.self.lb_slots.text);
    }

    [Fact]
    public void VaultExpandsForItsCostInGemsOnlyWhileThePlayerHasThem()
    {
        Vault("{'vcost':30,'vsize':10,'items':[]}");
        // The expansion's answer brings the size to 15.
        GameWorld.ServerDocument("25", J("{'sc':15}"));
        GameWorld.Tap(VaultButton.GetByAction(VaultButton.Action.Expand).uiItem);
        GameWorld.Tap(VaultButton.GetByAction(VaultButton.Action.DoExpand).uiItem);
        // 50 gems less the 30 it costs leaves 20.
        Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 20));
        Assert.Equal("0/15", VaultItemsAssambler.self.lb_slots.text);

        GameWorld.Tap(VaultButton.GetByAction(VaultButton.Action.Expand).uiItem);
        GameWorld.Tap(VaultButton.GetByAction(VaultButton.Action.DoExpand).uiItem);
        // 20 gems do not cover another 30: no funds, and no expansion request is queued.
        Assert.True(AENoFunds.self.GetComponent<AEPopup>().Visible);
        Assert.False(UnifiedRequest.Instance.ContainsRequest(RequestMode.VaultAddSlots));
    }

    [Fact]
    public void VaultSendsTheItemsBrokenThereOnLeaving()
    {
        Vault("{'vcost':20,'vsize':10,'items':[]}");
        GameWorld.Tap(VaultItemUI.FindByIndex(0).uiItem);
        GameWorld.Tap(VaultButton.GetByAction(VaultButton.Action.ItemBreak).uiItem);
        GameWorld.Tap(PopupButton<InventoryBreakPopUpButton>(InventoryBreakPopUp.self, b => b.action == InventoryBreakPopUp.Action.Ok));

        Leave();
        Assert.Equal("inv-1", Sent(RequestMode.BreakItems)["breakItems"][0]["id"].Value);
    }

    // The button of a popup's content that `which` picks, once the popup shows.
    static tk2dUIItem PopupButton<T>(Component popup, Func<T, bool> which) where T : AE.Button
    {
        // The popup's buttons are looked up only once it shows.
        Assert.True(GameWorld.RunUntil(() => popup.GetComponent<AEPopup>().Visible));
        return popup.GetComponentsInChildren<T>().First(which).uiItem;
    }

    [Fact]
    public void TempleHealsTheSquadForItsPriceInGemsAndSavesTheServiceOnLeaving()
    {
        Map("22", "{'free':false,'skills_low':[],'skills_high':[],'temple_prices':[{'id':'team_ressurect','gems':15}]}", "20", Units());
        SceneTemple temple = Room<SceneTemple>(MapCityItemUI.Action.Temple);
        // The temple shows four services.
        Assert.Equal(4, temple.items.Count);
        Assert.Equal("15", temple.items[0].lb_price.text);

        GameWorld.Tap(temple.items[0].bt_apply.uiItem);
        GameWorld.Tap(PopupButton<PurchaseConfirmPopupButton>(PurchaseConfirmPopup.self, b => b.action == PurchaseConfirmPopupButton.Action.Confirm));
        GameWorld.Tap(PopupButton<TemplePopupEffectAppliedButton>(TemplePopupEffectApplied.self, b => true));
        // 50 gems less the 15 for the resurrection leaves 35.
        Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 35));

        Leave();
        JSONClass sent = Sent(RequestMode.TempleUpdateUnits);
        Assert.Equal("team_ressurect", sent["tserv"].Value);
        // Both units of the squad are sent.
        Assert.Equal(2, sent["tunits"].Count);
    }

    [Fact]
    public void LotteryOpensAChestForItsKeyAndTheLootGoesToTheBagAndShowsInItsPopup()
    {
        MapTests.PlayersMap(() =>
        {
            AchievementsManager.Instance.MarkAsUnlocked(AchievementIndex.UnlockLottery);
            GameWorld.ServerDocument("49", J("{'chests':[{'ktype':'Bronze','price':1}],'keys':[{'id':'k1','itemId':'itm_key_b','count':2,'type':'Misc','misc':{'mia':0}}]}"));
            GameWorld.ServerDocument("50", J("{'items':[{'id':'l1','itemId':'itm_ess_02_wind','count':3,'type':'Material'}]}"));
        });
        GameWorld.Tap(AETopMenu.self.notifyHandler.items[1].uiItem);      // the top menu's lottery notice
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Lottery" && SceneLottery.self.Active));
        SceneLottery lottery = SceneLottery.self;
        // The bronze chest takes one key.
        Assert.Equal("x1", lottery.items[0].bt_txt_count.text);

        GameWorld.Tap(lottery.items[0].bt_apply.uiItem);
        GameWorld.Tap(PopupButton<LotteryButton>(AEPopup.GetPopUpByID("lottery_open_chest"), b => b.action == LotteryButton.Action.OpenChest));
        // Two keys less the one spent leaves one.
        Assert.True(GameWorld.RunUntil(() => lottery.KeysCount(MiscItemKeyType.Bronze) == 1));
        Assert.Equal("0", Sent(RequestMode.LotteryOpenChest)["ckt"].Value);
        // The loot is in the bag before its popup is shown.
        Assert.Equal(3, PlayerData.Inventory.items.Find(i => i.itemID == "itm_ess_02_wind").itemCount);

        GameWorld.Tap(LotteryChestAnimHandler.Instance.uiItem);     // the chest, tapped, opens
        Assert.True(GameWorld.RunUntil(() => LotteryPopupLoot.Instance.Pop.Visible && LotteryPopupLootItemUI.items.Any(r => r.lb_count.text == "3")));
    }

    // The inventory opened by the fast menu: the bag holds a sword (made of two fire essences) and a bow, and `bag`'s
    // items; the gnome, 50 short of 100 health, wields the item of id `wields`; each unit has six equipment slots (a melee
    // weapon's, an armour's, four unused).
    static SceneInventory Inventory(string wields = "", string bag = "")
    {
        JSONNode units = JSON.Parse(Units());
        for (int u = 0; u < 2; u++)
            units["units"][u]["eq_items"] = JSON.Parse(J("[" + string.Join(",", new[] { "WeaponMelee", "ArmorMetal", "NA", "NA", "NA", "NA" }
                .Select((t, i) => "{'slot':'" + (EquippmentSlot)(i + 1) + "','etype':'" + t + "','iid':'" + (u + i == 0 ? wields : "") + "'}")) + "]"));
        units["units"][0]["vit"] = "50";
        // Vitality 50 with an HP stat of -50 puts the gnome at 50 of 100 health.
        units["units"][0]["stats"] = JSON.Parse(J("[{'sta':'HP','val':-50}]"));
        Map("20", units.ToString(), "3", "{'items':[{'id':'eq-1','itemId':'itm_sword','count':1,'type':'Equipment','coins':30,'equippment':{'etype':'WeaponMelee'},"
            + "'items':[{'itemId':'itm_ess_01_fire','count':2,'type':'Material'}]},{'id':'eq-2','itemId':'itm_bow','count':1,'type':'Equipment','coins':25,"
            + "'equippment':{'etype':'WeaponRanged'}}" + bag + "],'size':30}");
        // Entering the inventory must raise no exception.
        Assert.Empty(GameWorld.Exceptions(() =>
        {
            GameWorld.Tap(FastMenuButton.GetByAction(FastMenuButton.Action.Inventory).uiItem);
            // The chamber's entry is complete once the bag's first row holds its item.
            Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Inventory" && SceneInventory.self.Active && InventoryItemUI.FindByIndex(0)?.Item != null));
        }));
        Assert.True(SceneInventory.self.unitInfoBox.Visible);     // the current unit's info, shown on entry
        return SceneInventory.self;
    }

    [Fact]
    public void InventoryEquipsAnItemDoubleClickedInTheBagAndSavesTheSlotsOnLeaving()
    {
        Inventory();
        InventoryItemUI sword = InventoryItemUI.FindByIndex(0);
        Assert.Equal("itm_sword", sword.Item.itemID);
        GameWorld.Tap(sword.uiItem);
        tk2dUIManager.Instance.Click(sword.uiItem);
        // The sword leaves the bag, so the bow moves up to the first row.
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(0).Item.itemID);
        Assert.Equal("itm_sword", InventoryUnitUI.FindByIndex(0).slotLeft0.item.itemID);

        Leave();
        JSONNode equiped = Sent(RequestMode.ToogleItemsEquiped)["equipedItems"];
        Assert.Equal(1, equiped.Count);
        Assert.Equal("eq-1", equiped[0]["itemID"].Value);
        // The sword goes in the first melee slot of the unit in front, the gnome.
        Assert.Equal(EquippmentSlot.Row0Left, Enum.Parse<EquippmentSlot>(equiped[0]["eslot"].Value));
        Assert.Equal(Slots.Front, Enum.Parse<Slots>(equiped[0]["uslot"].Value));
    }

    [Fact]
    public void InventoryRefusesAnItemDroppedOnASlotOfAnotherKind()
    {
        SceneInventory inventory = Inventory();
        InventoryUnitSlot melee = InventoryUnitUI.FindByIndex(0).slotLeft0;
        // A ranged weapon on a melee slot is refused.
        inventory.EquipItem(InventoryItemUI.FindByIndex(1), melee);     // the drop's own call
        Assert.False(melee.HasItem);
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(1).Item.itemID);
        Leave();
        // No equip call is sent, so Sent finds none and throws.
        Assert.Throws<InvalidOperationException>(() => Sent(RequestMode.ToogleItemsEquiped));
    }

    [Fact]
    public void InventorySellsAnItemForItsCoinsAndSendsItOnLeaving()
    {
        SceneInventory inventory = Inventory();
        GameWorld.Tap(InventoryItemUI.FindByIndex(0).uiItem);
        GameWorld.Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.SellItem).uiItem);
        GameWorld.Tap(PopupButton<InventorySellPopupButton>(InventorySellPopUp.self, b => b.action == InventorySellPopUp.Action.Ok));
        // The sword sells for its 30 coins.
        Assert.Equal(30, AETopMenuGold.self.Gold);
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(0).Item.itemID);
        Assert.True(GameWorld.RunUntil(() => !inventory.itemInfoBox.foreground.activeSelf));

        Leave();
        Assert.Equal(J("[{'id':'eq-1','cnt':'1','vlt':'False'}]"), Sent(RequestMode.SellItems)["sitems"].ToString());
    }

    [Fact]
    public void InventoryUnequipsAnItemDoubleClickedOnItsSlotAndSendsItOnLeaving()
    {
        Inventory("eq-1");
        InventoryUnitSlot melee = InventoryUnitUI.FindByIndex(0).slotLeft0;
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(0).Item.itemID);
        GameWorld.Tap(melee.uiItem);
        tk2dUIManager.Instance.Click(melee.uiItem);
        Assert.False(melee.HasItem);
        Assert.Equal("itm_sword", InventoryItemUI.FindByIndex(0).Item.itemID);

        Leave();
        // An unequipped slot goes with an empty item id.
        Assert.Equal(J("[{'eslot':'Row0Left','itemID':'','uslot':'" + Slots.Front + "'}]"), Sent(RequestMode.ToogleItemsEquiped)["unequipedItems"].ToString());
    }

    [Fact]
    public void InventoryBreaksAnItemIntoItsEssencesAndSendsItOnLeavingTheEssencesTakingTheirNewIds()
    {
        Inventory();
        // The answer gives the essences made by breaking their new id.
        GameWorld.ServerDocument("28", J("[{'cid':'itm_ess_01_fire','uid':'ess-9'}]"));
        GameWorld.Tap(InventoryItemUI.FindByIndex(0).uiItem);
        GameWorld.Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.BreakItem).uiItem);
        GameWorld.Tap(PopupButton<InventoryBreakPopUpButton>(InventoryBreakPopUp.self, b => b.action == InventoryBreakPopUp.Action.Ok));
        Assert.True(GameWorld.RunUntil(() => LootPopup.self.Pop.Visible));
        Tap<LootPopupButton>(LootPopup.self);
        // The sword's recipe gives back its two fire essences.
        Assert.True(GameWorld.RunUntil(() => InventoryItemAssambler.self.FindItemByItemID("itm_ess_01_fire")?.itemCount == 2));
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(0).Item.itemID);

        Leave();
        Assert.Equal("eq-1", Sent(RequestMode.BreakItems)["breakItems"][0]["id"].Value);
        // After the save the essences carry the server's id.
        Assert.True(GameWorld.RunUntil(() => PlayerData.Inventory.items.Find(i => i.itemID == "itm_ess_01_fire").Id == "ess-9"));
    }

    [Fact]
    public void InventoryUsesAPotionOnTheUnitShown()
    {
        Inventory("", ",{'id':'pot-1','itemId':'itm_pot_hp_01','count':2,'type':'Consumable','skill':{'rate':'UNDEFINED',"
            + "'actions':[{'type':'Skill','eff':'Restore','sta':'HP','rate':'UNDEFINED','target':'AnySelected','relation':'Friendly','power':{'fix':true,'val':30}}]}}");
        BattleSlotBase gnome = BattleHandlerGenerator.self.BattleCalc.Slots.AtSlot(Slots.Front);
        Assert.Equal(50f, gnome.ActiveHealth);
        GameWorld.Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.ShowItemsCategory2).uiItem);
        GameWorld.Tap(InventoryItemUI.FindByIndex(0).uiItem);
        GameWorld.Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.UseItem).uiItem);
        GameWorld.Tap(PopupButton<InventoryUsePopUpButton>(InventoryUsePopUp.self, b => b.action == InventoryUsePopUp.Action.Ok));
        // The potion restores a fixed 30 health: 50 + 30 = 80.
        Assert.Equal(80f, gnome.ActiveHealth);
        // One of the two potions is used.
        Assert.Equal(1, InventoryItemUI.FindByIndex(0).Item.itemCount);

        Leave();     // the potion used goes to the server with the units' health
        JSONNode used = Sent(RequestMode.UseItems)["notifyBattle"];
        Assert.Equal("pot-1", used["itemsUsed"][0]["itemId"].Value);
        Assert.Equal(1, used["itemsUsed"][0]["count"].AsInt);
        // The HP stat goes with the restored health: -50 + 30 = -20.
        Assert.Equal(-20, used["units"][0]["stats"][0]["val"].AsInt);
    }
}
