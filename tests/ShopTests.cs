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

// Issue 10: the chambers of the city (jobs E1-E11), entered from the map and left for it, as the player does.
public class ShopTests
{
    // A screen in its plainest form: its scripts, one child object per object they point at, woken once built.
    static T View<T>(string name, Action<GameObject> build = null, params Type[] with) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        foreach (Type t in with)
            go.AddComponent(t);
        Engine.AddViewChildren(go, 0);
        if (build != null) build(go);
        Dress(go);
        go.SetActive(true);
        return c;
    }

    // A popup found by its id.
    static T Pop<T>(string id, Action<GameObject> build = null) where T : Component
    {
        return View<T>(id, go => { go.GetComponent<AEPopup>().id = id; if (build != null) build(go); },
            typeof(T) == typeof(AEPopup) ? new Type[0] : new[] { typeof(AEPopup) });
    }

    // A part of a screen at `path` under `parent` (before the screen wakes).
    static T Part<T>(GameObject parent, string path) where T : Component
    {
        GameObject go = path == null ? parent : Child(parent, path);
        T c = go.AddComponent<T>();
        Engine.AddViewChildren(go, 0);
        Dress(go);
        return c;
    }

    // Labels with an icon under each (the essence counters).
    static TMPro.TextMeshPro[] Labels(GameObject parent, string name, int count)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            Child(parent, name + i + "/icon").AddComponent<SpriteRenderer>();
            return Child(parent, name + i).AddComponent<TMPro.TextMeshPro>();
        }).ToArray();
    }

    static void Buttons<TButton, TAction>(GameObject parent, Action<TButton, TAction> set) where TButton : Component
    {
        foreach (TAction a in Enum.GetValues(typeof(TAction)))
            set(Child(parent, "bt_" + a).AddComponent<TButton>(), a);
    }

    // The sample player signed in, loaded and on the map, whose scene holds the shell the chambers use (top menu,
    // fast menu, unit info, popups, the battle stats). `documents`: server answers by mode.
    static void City(params string[] documents)
    {
        GameWorld.Reset();
        for (int i = 0; i < documents.Length; i += 2)
            GameWorld.ServerDocument(documents[i], J(documents[i + 1]));
        Engine.AddScene("Map", () => { });
        Engine.LoadScene(0);
        Utils.sceneBackStack.Clear();
        GameWorld.Scene();
        GameObject store = Resources.Load<GameObject>("OpenIABEventManager");
        Row<BuyPremiumPopupItem>(store.GetComponent<BuyPremiumPopUp>().scrollView);
        store.GetComponent<BuyPremiumPopUp>().scrollView.gameObject.AddComponent<AEFitScreenLayoutAddon>();
        PlayerInfo.sharedInstance.playerId = "p1";
        UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, (int)TutorialStep.State_Finished);
        View<AETopMenu>("top", go =>
        {
            go.GetComponent<AETopMenu>().notifyHandler.items.Add(Part<AETopMenuNotifyItemUI>(go, "notifyHandler/item"));
            go.GetComponentInChildren<AETopMenuNotifyItemUI>(true).gameObject.AddComponent<GCBehaviour>();
            Part<AETopMenuButton>(go, "bt_back").action = AETopMenuButton.Action.Back;
        });
        View<AETopMenuGems>("gems");
        View<AETopMenuLevel>("level");
        View<AETopMenuStamina>("stamina");
        View<SceneBackgroundController>("background");
        View<FastMenu>("fast", go =>
        {
            GameObject bt = Row<FastMenuButton>(go.GetComponent<FastMenu>().scrollView).gameObject;
            Child(bt, "icon").AddComponent<tk2dSprite>();
            Child(bt, "txt").AddComponent<TMPro.TextMeshPro>();
        });
        View<AEUnitInfo>("unit_info", go => Buttons<AEUnitInfoButton, AEUnitInfoButton.Action>(go, (b, a) => b.action = a));
        View<CameraManager>("cameras");
        View<SceneBattle>("battle");
        View<UnlockHanlder>("unlock", null, typeof(AEPopup));
        View<SceneAdventures>("Adventures");
        View<LootPopup>("loot", go => Row<LootPopupItemUI>(go.GetComponent<LootPopup>().scroll), typeof(AEPopup));
        View<SplashOverlay>("splash");
        View<SceneTournament>("Tournament");
        View<BattleHandlerGenerator>("battle_calc");
        View<SceneMap>("Map");
        View<MapCityPopup>("city", null, typeof(AEPopup));
        UILoadPanel.CreateSelf();
        PlayerData.Init();
        Assert.True(GameWorld.RunUntil(() => PlayerData.Initialized));
        Chamber.EnterMap();
        Assert.True(GameWorld.RunUntil(() => SceneMap.self.Active));
    }

    // The last call that carried `mode`, as the server received it.
    static JSONClass Sent(RequestMode mode)
    {
        string m = ((int)mode).ToString();
        return SagaServer.GameServer.Calls.Select(c => c.Value).Last(b => b["mode"].Value.Split(',').Contains(m));
    }

    // The player opens a chamber from the map, as the city's rooms do.
    static T Go<T>(string id) where T : Chamber
    {
        Utils.LoadLevelAsync(id);
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == id && Chamber.FindByType(typeof(T)).Active));
        return (T)Chamber.FindByType(typeof(T));
    }

    // The player leaves for the map by the top menu's back button: the chamber's save requests go out with the map's.
    static void Leave()
    {
        int calls = SagaServer.GameServer.Calls.Count;
        Tap(AETopMenu.self.bt_back.GetComponent<tk2dUIItem>());
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Map" && SceneMap.self.Active && SagaServer.GameServer.Calls.Count > calls));
    }

    // The player taps `item` once the screen takes touches again.
    static void Tap(tk2dUIItem item)
    {
        Assert.True(GameWorld.RunUntil(() => tk2dUIManager.Instance.InputEnabled));
        tk2dUIManager.Instance.Click(item);
    }

    // JSON written with single quotes.
    static string J(string json)
    {
        return json.Replace('\'', '"');
    }

    static JSONNode Sample(string name)
    {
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
            for (int i = 0; i < documents.Length; i += 2)
                GameWorld.ServerDocument(documents[i], J(documents[i + 1]));
            foreach (AchievementIndex unlock in new[] { AchievementIndex.UnlockBlacksmith, AchievementIndex.UnlockTraining, AchievementIndex.UnlockMercenaries })
                AchievementsManager.Instance.MarkAsUnlocked(unlock);
        });
    }

    // The player taps a button (the first of type T under `under` that `which` picks) once the screen takes touches.
    static void Tap<T>(Component under, Func<T, bool> which = null) where T : AE.Button
    {
        Tap(under.GetComponentsInChildren<T>().First(which ?? (b => true)).uiItem);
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
        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.City).uiItem);
        Tap(MapCityItemUI.FindByAction(room).uiItem);
        Tap(MapCityPopupButton.bt_go.uiItem);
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
        Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.CountAdd);
        Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.Buy);
        Assert.Equal("8", ShopBuyItemPopup.self.lb_price.text);
        Tap<ShopButton>(ShopBuyItemPopup.self);
        Assert.Equal(42, AETopMenuGems.self.Gems);

        Leave();
        Assert.Equal(J("[{'id':'itm_pot_hp_01','cnt':'2','vlt':'False'}]"), Sent(RequestMode.ShopSave)["bitems"].ToString());
    }

    [Fact]
    public void ShopRefusesWhatCostsMoreGemsThanThePlayerHas()
    {
        ShopItemUI row = Shop();
        for (int i = 0; i < 12; i++)
            Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.CountAdd);
        Tap<ShopItemUIButton>(row, b => b.action == ShopItemUIButton.Action.Buy);
        Assert.True(AENoFunds.self.GetComponent<AEPopup>().Visible);
        Assert.False(ShopBuyItemPopup.self.pop.Visible);
        Assert.Equal(50, AETopMenuGems.self.Gems);
    }

    [Fact]
    public void PremiumStoreAddsGemsOnlyForAPurchasePaidInTheStoreAndValidatedByTheServer()
    {
        Application.platform = RuntimePlatform.Android;
        try
        {
            OnePF.OpenIAB.Reset();
            Map("39", "{'packs':[{'sku':'gems01','gems':100,'cost':0.99,'currency':'USD'}],'inapr1':true}", "40", "{'valid':true}");
            Tap<AETopMenuButton>(AETopMenu.self, b => b.action == AETopMenuButton.Action.ShowPopupPremiumCurrency);
            BuyPremiumPopUp store = BuyPremiumPopUp.Instance;
            Assert.True(GameWorld.RunUntil(() => store.Popup.Visible));
            BuyPremiumPopupItem pack = store.scrollView.scrollViewItemSample.GetComponent<BuyPremiumPopupItem>();
            Assert.Equal("100", pack.lb_gems.text);

            Tap(pack.bt_buy.uiItem);
            Tap(PurchaseConfirmPopupButton.bt_confirm.uiItem);
            Engine.Run(30);
            Assert.Equal(50, AETopMenuGems.self.Gems);
            Assert.DoesNotContain(SagaServer.GameServer.Calls, c => c.Value["mode"].Value == "40");

            OnePF.OpenIAB.PayNextPurchase = true;
            Tap(pack.bt_buy.uiItem);
            Tap(PurchaseConfirmPopupButton.bt_confirm.uiItem);
            Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 150));
            Assert.Contains("gems01", Sent(RequestMode.GemPackValidate)["pf1"].Value);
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
        Map(new[] { "3", "{'items':[{'id':'inv-2','itemId':'itm_ess_01_fire','count':2,'type':'Material'},{'id':'sch-1','itemId':'itm_sch_sword',"
            + "'count':1,'type':'MegaEquipment','craft':10,'items':[{'id':'itm_ess_01_fire','ccount':" + fire + ",'type':'Material'}]}],'size':30}" }.Concat(documents).ToArray());
        SceneBlacksmith smith = Room<SceneBlacksmith>(MapCityItemUI.Action.Blacksmith);
        Assert.Equal("2", smith.lb_ess_count[0].text);
        Tap(smith.scrollViewLearnedSchematics.scrollViewItemSample.GetComponent<BlacksmithCollectionUI>().bt_craft.uiItem);
        return smith;
    }

    [Fact]
    public void BlacksmithCraftsFromASchematicAndItsEssencesForGems()
    {
        SceneBlacksmith smith = Craft(2, "17", "{'citems':[{'id':'eq-1','itemId':'itm_sword','count':1,'type':'Equipment'}]}");
        Assert.True(GameWorld.RunUntil(() => BlacksmithPopupCraft.self.pop.Visible));
        Tap<BlacksmithButton>(BlacksmithPopupCraft.self);
        Assert.True(GameWorld.RunUntil(() => AEPopup.GetPopUpByID("receive_item").Visible));
        Assert.Equal("sch-1", Sent(RequestMode.BlacksmithCraft)["ciid"].Value);
        Assert.Equal(40, AETopMenuGems.self.Gems);
        Assert.Equal("0", smith.lb_ess_count[0].text);
        Assert.Contains(PlayerData.Inventory.items, i => i.itemID == "itm_sword");
        Assert.DoesNotContain(PlayerData.Inventory.items, i => i.itemID == "itm_sch_sword");
    }

    [Fact]
    public void BlacksmithSendsAPlayerLackingEssencesToTheShopsEssences()
    {
        Craft(3, "29", ShopItems);
        Assert.True(GameWorld.RunUntil(() => BlacksmithPopupNoEssences.self.GetComponent<AEPopup>().Visible));
        Tap<BlacksmithPopupNoEssencesButton>(BlacksmithPopupNoEssences.self, b => b.action == BlacksmithPopupNoEssencesButton.Action.GoShop);
        SceneShop shop = Entered<SceneShop>();
        Tap<ShopItemUIButton>(shop.scrollViewConsumables, b => b.action == ShopItemUIButton.Action.Buy);
        Tap<ShopButton>(ShopBuyItemPopup.self);
        Assert.Equal("3", shop.lb_ess_count[0].text);
    }

    [Fact]
    public void MercenariesHireAUnitForGemsAndTheServerGivesItsIdOnLeaving()
    {
        Map("33", "{'units':[{'uid':'merc-1','cid':'char_t1_knight','skin':'T011M-Knight','tier':'MERCENARY_1','price':20,'price_max':40}],'tl':60000}",
            "34", "[{'cid':'char_t1_knight','uid':'unit-9'}]");
        Tap<AETopMenuNotifyItemUI>(AETopMenu.self, b => b.icon.CurrentSprite.name == "a211");       // the mercenaries' notice
        SceneMercenaries scene = Entered<SceneMercenaries>();
        MercenariesUIItem row = scene.scrollView.scrollViewItemSample.GetComponent<MercenariesUIItem>();
        Assert.Equal("20", row.unitPrice.text);

        Tap<MercenariesUIItemButton>(row, b => b.action == MercenariesUIItemButton.Action.Hire);
        Tap<MercenariesButton>(AEPopup.GetPopUpByID("buy_unit"));
        Assert.Equal(30, AETopMenuGems.self.Gems);
        UnitInfo hired = PlayerData.PlayerUnits.units.Last();
        Assert.Equal("char_t1_knight", hired.CharacterID);

        Leave();
        Assert.Equal("merc-1", Sent(RequestMode.MercenariesSave)["bunits"][0]["id"].Value);
        Assert.Equal("unit-9", hired.UnitID);
    }

    [Fact]
    public void TavernPutsARosterUnitInTheSelectedSquadPlaceAndSavesTheSlotsOnLeaving()
    {
        Map("20", Units("{'uid':'unit-0003','cid':'char_t1_monk','skin':'T012M-Monk','class':'Fighter','race':'Human','fract':'Unit','tier':'Tier1','lvl':2,'alive':true}"));
        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.Squad).uiItem);
        SceneTavern tavern = Entered<SceneTavern>();
        TavernUnitUI card = tavern.scrollUnits.scrollViewItemSample.GetComponent<TavernUnitUI>();
        Assert.Equal("unit-0003", card.unit.UnitID);
        Assert.Equal(1, TavernUnitUI.Selected);     // the squad's first place

        Tap<TavernUnitUIButton>(card);
        Assert.Equal("unit-0003", tavern.squadUI[0].unit.UnitID);
        Assert.Equal("unit-0001", card.unit.UnitID);

        Leave();
        JSONNode slots = Sent(RequestMode.TavernUpdateParty)["uslots"];
        Assert.Equal(new[] { "unit-0003", "unit-0002" }, Enumerable.Range(0, slots.Count).Select(i => slots[i]["unitId"].Value));
    }

    [Fact]
    public void SquadShowsItsUnitsAndLeavingTheUnitInfoGoesBackToTheSquad()
    {
        Map("20", Units(), "4", "{'units':" + JSON.Parse(Units())["units"] + ",'pal':[]}");
        Tap(MapButton.FindByAction(MapButton.Action.Squad).uiItem);
        SceneSquad squad = Entered<SceneSquad>();
        Assert.Contains("Elf", squad.unitSlots[1].unitRace.text);
        Assert.False(squad.unitSlots[2].gameObject.activeSelf);

        Tap(squad.unitSlots[1].GetComponent<SquadSlotUIButton>().uiItem);
        Assert.True(GameWorld.RunUntil(() => AEUnitInfo.self.gameObject.activeSelf && !squad.squadNode.activeSelf));
        Tap(AETopMenu.self.bt_back.GetComponent<tk2dUIItem>());
        Assert.True(GameWorld.RunUntil(() => squad.squadNode.activeSelf));
        Assert.Equal("Squad", Chamber.CurrentChamberID);
        Leave();
    }

    [Fact]
    public void TrainingLevelsAUnitUpForGemsUpToThePlayersLevelAndSavesItOnLeaving()
    {
        JSONNode status = Sample("1.StatusBarInfo");
        status["level"] = "2";
        Map("1", status.ToString(), "20", Units(), "31", "{'costCoins':[{'ul':1,'e':10},{'ul':2,'e':20}],'costExp':[{'ul':1,'e':100},{'ul':2,'e':250},{'ul':3,'e':450}]}");
        SceneTraining training = Room<SceneTraining>(MapCityItemUI.Action.Training);
        TrainingItemUI row = training.scrollView.scrollViewItemSample.GetComponent<TrainingItemUI>();
        Assert.Equal("10", row.lb_cost.text);

        Tap<TrainingItemUIButton>(row);
        Tap<TrainingButton>(AEPopup.GetPopUpByID("level_up"));
        Assert.True(GameWorld.RunUntil(() => row.unit.Level == 2));
        Assert.Equal(40, AETopMenuGems.self.Gems);
        Engine.Run(5);
        Assert.False(row.block_buy.activeSelf);

        Leave();
        JSONClass sent = Sent(RequestMode.TrainingSaveUnitsLevelUp);
        Assert.Equal(J("[{'id':'unit-0001','lvl':'2','exp':'0'}]"), sent["tdata"].ToString());
        Assert.Equal(10, sent["spentGems"].AsInt);
    }

    // The vault with its two grids (bag and vault) of five items a row, the player's bag holding one potion.
    static SceneVault Vault(string vault)
    {
        City("3", "{'items':[{'id':'inv-1','itemId':'itm_pot_hp_01','count':1,'type':'Consumable','gems':2,'items':[{'id':'itm_ess_01_fire','count':1}]}],'size':30}", "24", vault);
        View<AENoFunds>("no_funds", null, typeof(AEPopup));
        View<InventoryBreakPopUp>("break", null, typeof(AEPopup));
        Pop<AEPopup>("add_vault_slots");
        View<SceneVault>("Vault", go =>
        {
            Buttons<VaultButton, VaultButton.Action>(go, (b, a) => b.action = a);
            go.GetComponent<SceneVault>().itemInfoBox.lb_desc = Labels(go, "desc", 3);
            foreach (Type t in new[] { typeof(VaultPlayerItemsAssambler), typeof(VaultItemsAssambler) })
            {
                GameObject grid = Child(go, t.Name);
                grid.AddComponent(t);
                Engine.AddViewChildren(grid, 0);
                GameObject row = grid.GetComponentInChildren<AEScrollViewHandler>(true).scrollViewItemSample;
                for (int i = 0; i < 5; i++)
                    Part<VaultItemUI>(row, "item" + i).isVault = t == typeof(VaultItemsAssambler);
            }
        });
        return Go<SceneVault>("Vault");
    }

    [Fact]
    public void VaultTakesAnItemDoubleClickedInTheBagAndSavesBothOnLeaving()
    {
        Vault("{'vcost':20,'vsize':10,'items':[]}");
        VaultItemUI potion = VaultItemUI.FindByIndex(0);
        potion.allowDoubleClick = true;
        tk2dUIManager.Instance.Click(potion.uiItem);
        tk2dUIManager.Instance.Click(potion.uiItem);
        Assert.Equal("1/10", VaultItemsAssambler.self.lb_slots.text);
        Assert.Equal("itm_pot_hp_01", VaultItemUI.FindVaultByIndex(0).Item.itemID);

        Leave();
        JSONClass sent = Sent(RequestMode.VaultUpdate);
        Assert.Equal(J("[{'id':'inv-1','cnt':'0','vlt':'False'}]"), sent["pitems"].ToString());
        Assert.Equal("1", sent["vitems"][0]["cnt"].Value);
    }

    [Fact]
    public void VaultExpandsForItsCostInGemsOnlyWhenThePlayerHasThem()
    {
        SceneVault vault = Vault("{'vcost':60,'vsize':10,'items':[]}");
        vault.ButtonClick(VaultButton.Action.DoExpand);
        Assert.True(AENoFunds.self.GetComponent<AEPopup>().Visible);
        Assert.False(UnifiedRequest.Instance.ContainsRequest(RequestMode.VaultAddSlots));

        GameWorld.ServerDocument("25", J("{'sc':15}"));
        AETopMenuGems.self.AddGems(10);
        vault.ButtonClick(VaultButton.Action.DoExpand);
        Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 0));
        Assert.Equal("0/15", VaultItemsAssambler.self.lb_slots.text);
    }

    [Fact]
    public void VaultSendsTheItemsBrokenThereOnLeaving()
    {
        SceneVault vault = Vault("{'vcost':20,'vsize':10,'items':[]}");
        tk2dUIManager.Instance.Click(VaultItemUI.FindByIndex(0).uiItem);
        vault.ButtonClick(VaultButton.Action.ItemBreak);
        InventoryBreakPopUp.self.ButtonClick(InventoryBreakPopUp.Action.Ok);

        Leave();
        Assert.Equal("inv-1", Sent(RequestMode.BreakItems)["breakItems"][0]["id"].Value);
    }

    [Fact]
    public void TempleHealsTheSquadForItsPriceInGemsAndSavesTheServiceOnLeaving()
    {
        City("22", "{'free':false,'skills_low':[],'skills_high':[],'temple_prices':[{'id':'team_ressurect','gems':15}]}", "20", Units());
        View<PurchaseConfirmPopup>("confirm", null, typeof(AEPopup));
        View<TemplePopupEffectApplied>("effect_applied", null, typeof(AEPopup));
        View<SceneTemple>("Temple", go => go.GetComponent<SceneTemple>().items.Add(Part<TempleItemUI>(go, "item0")));
        SceneTemple temple = Go<SceneTemple>("Temple");
        Assert.Equal("15", temple.items[0].lb_price.text);

        temple.items[0].ButtonClick(TempleItemUIButton.Action.Apply);
        PurchaseConfirmPopup.self.ButtonClick(PurchaseConfirmPopupButton.Action.Confirm);
        Assert.True(GameWorld.RunUntil(() => TemplePopupEffectApplied.self.Popup.Visible));
        temple.ButtonClick(TempleButton.Action.DismissAppliedPopup);
        Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 35));

        Leave();
        JSONClass sent = Sent(RequestMode.TempleUpdateUnits);
        Assert.Equal("team_ressurect", sent["tserv"].Value);
        Assert.Equal(2, sent["tunits"].Count);
    }

    [Fact]
    public void LotteryOpensAChestForItsKeyAndTheLootGoesToTheBagAndShowsInItsPopup()
    {
        City("49", "{'chests':[{'ktype':'Bronze','price':1}],'keys':[{'id':'k1','itemId':'itm_key_b','count':2,'type':'Misc','misc':{'mia':0}}]}",
            "50", "{'items':[{'id':'l1','itemId':'itm_ess_02_wind','count':3,'type':'Material'}]}");
        Pop<AEPopup>("lottery_open_chest");
        View<SceneLottery>("Lottery", go => go.GetComponent<SceneLottery>().items.Add(Part<LotteryItemUI>(go, "chest0")));
        SceneLottery lottery = Go<SceneLottery>("Lottery");
        Assert.Equal("x1", lottery.items[0].bt_txt_count.text);

        lottery.items[0].ButtonClick(LotteryItemUIButton.Action.OpenChest);
        lottery.ButtonClick(LotteryButton.Action.OpenChest);
        Assert.True(GameWorld.RunUntil(() => lottery.KeysCount(MiscItemKeyType.Bronze) == 1));
        Assert.Equal("0", Sent(RequestMode.LotteryOpenChest)["ckt"].Value);
        Assert.Equal(3, PlayerData.Inventory.items.Find(i => i.itemID == "itm_ess_02_wind").itemCount);

        Tap(LotteryChestAnimHandler.Instance.uiItem);     // the chest, tapped, opens
        Assert.True(GameWorld.RunUntil(() => LotteryPopupLoot.Instance.Pop.Visible && LotteryPopupLootItemUI.items.Any(r => r.lb_count.text == "3")));
    }

    // The inventory: its grid of items (rows of five), its carousel of units (each with its six equipment slots: a melee
    // weapon's, an armour's, four unused), the info boxes, its buttons and its popups; the bag holds a sword (made of two
    // fire essences) and a bow, and `bag`'s items; the gnome, 50 short of 100 health, wields the item of id `wields`.
    static SceneInventory Inventory(string wields = "", string bag = "")
    {
        JSONNode units = JSON.Parse(Units());
        for (int u = 0; u < 2; u++)
            units["units"][u]["eq_items"] = JSON.Parse(J("[" + string.Join(",", new[] { "WeaponMelee", "ArmorMetal", "NA", "NA", "NA", "NA" }
                .Select((t, i) => "{'slot':'" + (EquippmentSlot)(i + 1) + "','etype':'" + t + "','iid':'" + (u + i == 0 ? wields : "") + "'}")) + "]"));
        units["units"][0]["vit"] = "50";
        units["units"][0]["stats"] = JSON.Parse(J("[{'sta':'HP','val':-50}]"));
        City("20", units.ToString(), "3", J("{'items':[{'id':'eq-1','itemId':'itm_sword','count':1,'type':'Equipment','coins':30,'equippment':{'etype':'WeaponMelee'},"
            + "'items':[{'itemId':'itm_ess_01_fire','count':2,'type':'Material'}]},{'id':'eq-2','itemId':'itm_bow','count':1,'type':'Equipment','coins':25,"
            + "'equippment':{'etype':'WeaponRanged'}}" + bag + "],'size':30}"));
        View<AETopMenuGold>("gold");
        View<InventorySellPopUp>("sell", null, typeof(AEPopup));
        View<InventoryBreakPopUp>("break", null, typeof(AEPopup));
        View<InventoryUsePopUp>("use", null, typeof(AEPopup));
        View<SceneInventory>("Inventory", go =>
        {
            Buttons<InventoryButton, InventoryButton.Action>(go, (b, a) => b.action = a);
            Child(go, "bt_UseItem/label").AddComponent<AELocalizedTextView>();
            go.GetComponent<SceneInventory>().itemInfoBox.lb_desc = Labels(go, "desc", 3);
            InventoryItemAssambler grid = Part<InventoryItemAssambler>(go, "grid");
            for (int i = 0; i < 5; i++)
            {
                InventoryItemUI item = Part<InventoryItemUI>(grid.scrollView.scrollViewItemSample, "item" + i);
                item.icon_new_item.AddComponent<SelectedItemEffect>();
                item.icon_selected.AddComponent<SpriteRenderer>();
                Dnd(item.gameObject, true);
            }
            InventoryUnitAssambler carousel = Part<InventoryUnitAssambler>(Child(go, "squad"), "carousel");
            carousel.transform.parent.gameObject.AddComponent<tk2dUILayout>();
            foreach (InventoryUnitSlot slot in Part<InventoryUnitUI>(carousel.scrollSquad.scrollViewItemSample, null).GetComponentsInChildren<InventoryUnitSlot>(true))
            {
                slot.gameObject.AddComponent<tk2dSlicedSprite>();
                slot.gameObject.AddComponent<MaterialSwitcher>();
                slot.icon_slot.gameObject.AddComponent<MaterialSwitcher>();
                slot.allowDoubleClick = true;
                Dnd(slot.gameObject, false);
            }
        });
        InventoryUnitAssambler.self.transform.parent.GetComponent<tk2dUILayout>().Refresh(); // the screen fits its layout
        SceneInventory inventory = Go<SceneInventory>("Inventory");
        Assert.True(GameWorld.RunUntil(() => InventoryItemUI.FindByIndex(0) != null));
        return inventory;
    }

    static void Dnd(GameObject go, bool inBag)
    {
        InventoryItemDragnDrop dnd = Part<InventoryItemDragnDrop>(go, null);
        dnd.isInventoryItem = inBag;
        dnd.targets = new List<AEDragnDropItem>();
    }

    [Fact]
    public void InventoryEquipsAnItemDoubleClickedInTheBagAndSavesTheSlotsOnLeaving()
    {
        Inventory();
        InventoryItemUI sword = InventoryItemUI.FindByIndex(0);
        Assert.Equal("itm_sword", sword.Item.itemID);
        tk2dUIManager.Instance.Click(sword.uiItem);
        tk2dUIManager.Instance.Click(sword.uiItem);
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(0).Item.itemID);
        Assert.Equal("itm_sword", InventoryUnitUI.FindByIndex(0).slotLeft0.item.itemID);

        Leave();
        JSONNode equiped = Sent(RequestMode.ToogleItemsEquiped)["equipedItems"];
        Assert.Equal(1, equiped.Count);
        Assert.Equal("eq-1", equiped[0]["itemID"].Value);
        Assert.Equal(EquippmentSlot.Row0Left, Enum.Parse<EquippmentSlot>(equiped[0]["eslot"].Value));
        Assert.Equal(Slots.Front, Enum.Parse<Slots>(equiped[0]["uslot"].Value));
    }

    [Fact]
    public void InventoryRefusesAnItemDroppedOnASlotOfAnotherKind()
    {
        SceneInventory inventory = Inventory();
        InventoryUnitSlot melee = InventoryUnitUI.FindByIndex(0).slotLeft0;
        inventory.EquipItem(InventoryItemUI.FindByIndex(1), melee);
        Assert.False(melee.HasItem);
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(1).Item.itemID);
        Leave();
        Assert.Throws<InvalidOperationException>(() => Sent(RequestMode.ToogleItemsEquiped));
    }

    [Fact]
    public void InventorySellsAnItemForItsCoinsAndSendsItOnLeaving()
    {
        SceneInventory inventory = Inventory();
        tk2dUIManager.Instance.Click(InventoryItemUI.FindByIndex(0).uiItem);
        inventory.ButtonClick(InventoryButton.Action.SellItem);
        InventorySellPopUp.self.Clicked(InventorySellPopUp.Action.Ok);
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
        tk2dUIManager.Instance.Click(melee.uiItem);
        tk2dUIManager.Instance.Click(melee.uiItem);
        Assert.False(melee.HasItem);
        Assert.Equal("itm_sword", InventoryItemUI.FindByIndex(0).Item.itemID);

        Leave();
        Assert.Equal(J("[{'eslot':'Row0Left','itemID':'','uslot':'" + Slots.Front + "'}]"), Sent(RequestMode.ToogleItemsEquiped)["unequipedItems"].ToString());
    }

    [Fact]
    public void InventoryBreaksAnItemIntoItsEssencesAndSendsItOnLeavingTheEssencesTakingTheirNewIds()
    {
        SceneInventory inventory = Inventory();
        GameWorld.ServerDocument("28", J("[{'cid':'itm_ess_01_fire','uid':'ess-9'}]"));
        tk2dUIManager.Instance.Click(InventoryItemUI.FindByIndex(0).uiItem);
        inventory.ButtonClick(InventoryButton.Action.BreakItem);
        InventoryBreakPopUp.self.ButtonClick(InventoryBreakPopUp.Action.Ok);
        LootPopup.self.Pop.Hide();
        Assert.True(GameWorld.RunUntil(() => InventoryItemAssambler.self.FindItemByItemID("itm_ess_01_fire")?.itemCount == 2));
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(0).Item.itemID);

        Leave();
        Assert.Equal("eq-1", Sent(RequestMode.BreakItems)["breakItems"][0]["id"].Value);
        Assert.True(GameWorld.RunUntil(() => PlayerData.Inventory.items.Find(i => i.itemID == "itm_ess_01_fire").Id == "ess-9"));
    }

    [Fact]
    public void InventoryUsesAPotionOnTheUnitShown()
    {
        SceneInventory inventory = Inventory("", ",{'id':'pot-1','itemId':'itm_pot_hp_01','count':2,'type':'Consumable','skill':{'rate':'UNDEFINED',"
            + "'actions':[{'type':'Skill','eff':'Restore','sta':'HP','rate':'UNDEFINED','target':'AnySelected','relation':'Friendly','power':{'fix':true,'val':30}}]}}");
        BattleSlotBase gnome = BattleHandlerGenerator.self.BattleCalc.Slots.AtSlot(Slots.Front);
        Assert.Equal(50f, gnome.ActiveHealth);
        inventory.ButtonClick(InventoryButton.Action.ShowItemsCategory2);
        tk2dUIManager.Instance.Click(InventoryItemUI.FindByIndex(0).uiItem);
        inventory.ButtonClick(InventoryButton.Action.UseItem);
        InventoryUsePopUp.self.ButtonClick(InventoryUsePopUp.Action.Ok);
        Assert.Equal(80f, gnome.ActiveHealth);
        Assert.Equal(1, InventoryItemUI.FindByIndex(0).Item.itemCount);
    }
}
