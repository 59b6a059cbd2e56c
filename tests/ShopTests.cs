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

    static SceneShop Shop()
    {
        City("29", "{'items':[{'itemId':'itm_ess_01_fire','type':'Material','gems':4}]}");
        View<AENoFunds>("no_funds", null, typeof(AEPopup));
        Pop<ShopBuyItemPopup>("buy_item");
        View<SceneShop>("Shop", go =>
        {
            Row<ShopItemUI>(go.GetComponent<SceneShop>().scrollViewConsumables);
            Child(go, "panel/Gems/gems_icon").AddComponent<tk2dSprite>().transform.parent.parent.SetAsFirstSibling();
            go.GetComponent<SceneShop>().lb_ess_count = Labels(go, "ess", 5);
        });
        return Go<SceneShop>("Shop");
    }

    [Fact]
    public void ShopSellsEssencesForGemsAndSavesTheBoughtItemsOnLeaving()
    {
        SceneShop shop = Shop();
        ShopItemUI row = shop.scrollViewConsumables.scrollViewItemSample.GetComponent<ShopItemUI>();
        row.ButtonClick(ShopItemUIButton.Action.CountAdd);
        row.ButtonClick(ShopItemUIButton.Action.Buy);
        Assert.Equal("8", ShopBuyItemPopup.self.lb_price.text);
        shop.ButtonClick(ShopButton.Action.BuyItem);
        Assert.Equal(42, AETopMenuGems.self.Gems);
        Assert.Equal("4", shop.lb_ess_count[0].text);

        Leave();
        Assert.Equal(J("[{'id':'itm_ess_01_fire','cnt':'2','vlt':'False'}]"), Sent(RequestMode.ShopSave)["bitems"].ToString());
    }

    [Fact]
    public void ShopRefusesWhatCostsMoreGemsThanThePlayerHas()
    {
        SceneShop shop = Shop();
        ShopItemUI row = shop.scrollViewConsumables.scrollViewItemSample.GetComponent<ShopItemUI>();
        for (int i = 0; i < 12; i++)
            row.ButtonClick(ShopItemUIButton.Action.CountAdd);
        row.ButtonClick(ShopItemUIButton.Action.Buy);
        Assert.True(AENoFunds.self.GetComponent<AEPopup>().Visible);
        Assert.False(ShopBuyItemPopup.self.pop.Visible);
        Assert.Equal(50, AETopMenuGems.self.Gems);
    }

    [Fact]
    public void PremiumStoreAddsGemsOnlyForAPurchasePaidInTheStoreAndValidatedByTheServer()
    {
        City("39", "{'packs':[{'sku':'gems01','gems':100,'cost':0.99,'currency':'USD'}],'inapr1':true}", "40", "{'valid':true}");
        Application.platform = RuntimePlatform.Android;
        try
        {
            OnePF.OpenIAB.Reset();
            View<PurchaseConfirmPopup>("confirm", null, typeof(AEPopup));
            View<BuyPremiumPopUpLoadingScreen>("iap_loading", null, typeof(AEPopup));
            AEPopup thanks = Pop<AEPopup>("thx_purchase");
            BuyPremiumPopUp store = BuyPremiumPopUp.Instance;
            store.Show();
            Assert.True(GameWorld.RunUntil(() => store.Popup.Visible));

            store.PurchaseAndValidateForIndex(0);
            PurchaseConfirmPopup.self.ButtonClick(PurchaseConfirmPopupButton.Action.Confirm);
            Engine.Run(30);
            Assert.Equal(50, AETopMenuGems.self.Gems);
            Assert.DoesNotContain(SagaServer.GameServer.Calls, c => c.Value["mode"].Value == "40");

            OnePF.OpenIAB.PayNextPurchase = true;
            store.PurchaseAndValidateForIndex(0);
            PurchaseConfirmPopup.self.ButtonClick(PurchaseConfirmPopupButton.Action.Confirm);
            Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 150));
            Assert.Contains("gems01", Sent(RequestMode.GemPackValidate)["pf1"].Value);
            Assert.Empty(OnePF.OpenIAB.OwnedPurchases);
            Assert.True(thanks.Visible);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void BlacksmithCraftsFromASchematicAndItsEssencesForGems()
    {
        City("3", "{'items':[{'id':'inv-2','itemId':'itm_ess_01_fire','count':2,'type':'Material'},{'id':'sch-1','itemId':'itm_sch_sword',"
            + "'count':1,'type':'MegaEquipment','craft':10,'items':[{'id':'itm_ess_01_fire','ccount':2,'type':'Material'}]}],'size':30}",
            "17", "{'citems':[{'id':'eq-1','itemId':'itm_sword','count':1,'type':'Equipment'}]}");
        Pop<BlacksmithPopupCraft>("craft", go =>
        {
            go.GetComponent<BlacksmithPopupCraft>().comp_icon = Enumerable.Range(0, 5).Select(i => Child(go, "comp" + i + "/icon").AddComponent<SpriteRenderer>()).ToArray();
            go.GetComponent<BlacksmithPopupCraft>().lb_comp_count = Labels(go, "count", 5);
        });
        AEPopup received = Pop<AEPopup>("receive_item", go => Part<LootPopupItemUI>(go, "item"));
        View<SceneBlacksmith>("Blacksmith", go =>
        {
            Row<BlacksmithCollectionUI>(go.GetComponent<SceneBlacksmith>().scrollViewLearnedSchematics);
            go.GetComponent<SceneBlacksmith>().lb_ess_count = Labels(go, "ess", 5);
        });
        SceneBlacksmith smith = Go<SceneBlacksmith>("Blacksmith");
        Assert.Equal("2", smith.lb_ess_count[0].text);

        smith.scrollViewLearnedSchematics.scrollViewItemSample.GetComponent<BlacksmithCollectionUI>().ButtonClick(BlacksmithCollectionUIButton.Action.Craft);
        smith.ButtonClick(BlacksmithButton.Action.Craft);
        Assert.True(GameWorld.RunUntil(() => received.Visible));
        Assert.Equal("sch-1", Sent(RequestMode.BlacksmithCraft)["ciid"].Value);
        Assert.Equal(40, AETopMenuGems.self.Gems);
        Assert.Equal("0", smith.lb_ess_count[0].text);
        Assert.Contains(PlayerData.Inventory.items, i => i.itemID == "itm_sword");
        Assert.DoesNotContain(PlayerData.Inventory.items, i => i.itemID == "itm_sch_sword");
    }

    [Fact]
    public void MercenariesHireAUnitForGemsAndTheServerGivesItsIdOnLeaving()
    {
        City("33", "{'units':[{'uid':'merc-1','cid':'char_t1_knight','skin':'T011M-Knight','tier':'MERCENARY_1','price':20,'price_max':40}],'tl':60000}",
            "34", "[{'cid':'char_t1_knight','uid':'unit-9'}]");
        Pop<AEPopup>("buy_unit");
        View<SceneMercenaries>("ShopUnits", go =>
        {
            MercenariesUIItem row = Row<MercenariesUIItem>(go.GetComponent<SceneMercenaries>().scrollView);
            row.bt_hire2 = Child(Part<MercenariesUIItemButton>(row.gameObject, "bt_hire2").gameObject, "label").AddComponent<TMPro.TextMeshPro>();
            for (int i = 0; i < 5; i++)
                Child(go, "tier" + i).AddComponent<MercenariesButton>().action = MercenariesButton.Action.ShowTier1 + i;
        });
        SceneMercenaries mercs = Go<SceneMercenaries>("ShopUnits");
        MercenariesUIItem row = mercs.scrollView.scrollViewItemSample.GetComponent<MercenariesUIItem>();
        Assert.Equal("20", row.unitPrice.text);

        row.ButtonClick(MercenariesUIItemButton.Action.Hire);
        mercs.ButtonClick(MercenariesButton.Action.DoHire);
        Assert.Equal(30, AETopMenuGems.self.Gems);
        UnitInfo hired = PlayerData.PlayerUnits.units.Last();
        Assert.Equal("char_t1_knight", hired.CharacterID);

        Leave();
        Assert.Equal("merc-1", Sent(RequestMode.MercenariesSave)["bunits"][0]["id"].Value);
        Assert.Equal("unit-9", hired.UnitID);
    }

    // A unit card of the tavern that drags to (or takes) another.
    static TavernUnitUI TavernCard(GameObject go, bool squad, float x)
    {
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<tk2dSlicedSprite>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        TavernUnitUI card = go.AddComponent<TavernUnitUI>();
        card.squadMember = squad;
        TavernUnitUIDnD dnd = Part<TavernUnitUIDnD>(go, null);
        dnd.camera = Camera.main ?? new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
        dnd.targets = new List<AEDragnDropItem>();
        dnd.dragItem.gameObject.AddComponent<SpriteRenderer>();
        return card;
    }

    static Vector2 ScreenAt(float worldX)
    {
        return new Vector2(Screen.width / 2f + worldX / 5f * (Screen.height / 2f), Screen.height / 2f);
    }

    [Fact]
    public void TavernPutsAUnitDraggedOntoASquadSlotInTheSquadAndSavesTheSlotsOnLeaving()
    {
        City("20", Units("{'uid':'unit-0003','cid':'char_t1_monk','skin':'T012M-Monk','class':'Fighter','race':'Human','fract':'Unit','tier':'Tier1','lvl':2,'alive':true}"));
        View<SceneTavern>("Tavern", go =>
        {
            SceneTavern t = go.GetComponent<SceneTavern>();
            t.squadUI = Enumerable.Range(0, 4).Select(i => TavernCard(Child(go, "squad" + i), true, 10f + 3f * i)).ToArray();
            TavernCard(t.scrollUnits.scrollViewItemSample, false, 0f).GetComponent<TavernUnitUIDnD>().targets.AddRange(t.squadUI.Select(c => c.GetComponent<AEDragnDropItem>()));
        });
        SceneTavern tavern = Go<SceneTavern>("Tavern");
        TavernUnitUI card = tavern.scrollUnits.scrollViewItemSample.GetComponent<TavernUnitUI>();
        Assert.Equal("unit-0003", card.unit.UnitID);

        tk2dUIManager.Instance.Press(card.GetComponent<tk2dUIItem>(), ScreenAt(0f));
        Engine.Run(6);
        tk2dUIManager.Instance.Move(ScreenAt(10f), null);
        Engine.Run(1);
        tk2dUIManager.Instance.Release(ScreenAt(10f), null);
        Assert.Equal("unit-0003", tavern.squadUI[0].unit.UnitID);
        Assert.Equal("unit-0001", card.unit.UnitID);

        Leave();
        JSONNode slots = Sent(RequestMode.TavernUpdateParty)["uslots"];
        Assert.Equal(new[] { "unit-0003", "unit-0002" }, Enumerable.Range(0, slots.Count).Select(i => slots[i]["unitId"].Value));
    }

    [Fact]
    public void SquadShowsItsUnitsAndLeavingTheUnitInfoGoesBackToTheSquad()
    {
        City("20", Units(), "4", "{'units':" + JSON.Parse(Units())["units"] + ",'pal':[]}");
        View<SceneSquad>("Squad", go =>
        {
            go.GetComponent<SceneSquad>().unitSlots = Enumerable.Range(0, 4).Select(i => Part<SquadSlotUI>(go, "slot" + i)).ToArray();
            Row<SquadEffectInfo>(go.GetComponent<SceneSquad>().scrollEffects);
        });
        SceneSquad squad = Go<SceneSquad>("Squad");
        Assert.Contains("Elf", squad.unitSlots[1].unitRace.text);
        Assert.False(squad.unitSlots[2].gameObject.activeSelf);

        squad.unitSlots[1].ButtonClick(SquadSlotUIButton.Action.GoUnitInfo);
        Assert.True(GameWorld.RunUntil(() => AEUnitInfo.self.gameObject.activeSelf && !squad.squadNode.activeSelf));
        AETopMenu.OnLeaveSceneDelegated();
        Assert.True(GameWorld.RunUntil(() => squad.squadNode.activeSelf));
        Assert.Equal("Squad", Chamber.CurrentChamberID);
        Leave();
    }

    [Fact]
    public void TrainingLevelsAUnitUpForGemsUpToThePlayersLevelAndSavesItOnLeaving()
    {
        JSONNode status = Sample("1.StatusBarInfo");
        status["level"] = "2";
        City("1", status.ToString(), "20", Units(), "31", "{'costCoins':[{'ul':1,'e':10},{'ul':2,'e':20}],'costExp':[{'ul':1,'e':100},{'ul':2,'e':250},{'ul':3,'e':450}]}");
        Pop<AEPopup>("level_up");
        View<SceneTraining>("Training", go => Row<TrainingItemUI>(go.GetComponent<SceneTraining>().scrollView));
        SceneTraining training = Go<SceneTraining>("Training");
        TrainingItemUI row = training.scrollView.scrollViewItemSample.GetComponent<TrainingItemUI>();
        Assert.Equal("10", row.lb_cost.text);

        row.OnButtonClick(TrainingItemUIButton.Action.UnitUpgrade);
        training.ButtonClick(TrainingButton.Action.LevelUpYes);
        Assert.True(GameWorld.RunUntil(() => row.unit.Level == 2));
        Assert.Equal(40, AETopMenuGems.self.Gems);
        Engine.Run(5);
        Assert.False(row.block_buy.activeSelf);

        Leave();
        JSONClass sent = Sent(RequestMode.TrainingSaveUnitsLevelUp);
        Assert.Equal(J("[{'id':'unit-0001','lvl':'2','exp':'0'}]"), sent["tdata"].ToString());
        Assert.Equal(10, sent["spentGems"].AsInt);
    }

    // The Player's Map scene for a player past the tutorial, the server answering `documents` (mode, JSON in pairs).
    static void Map(params string[] documents)
    {
        MapTests.PlayersMap(() =>
        {
            for (int i = 0; i < documents.Length; i += 2)
                GameWorld.ServerDocument(documents[i], J(documents[i + 1]));
        });
    }

    // The vault, the player's bag holding one potion.
    static SceneVault Vault(string vault)
    {
        Map("3", "{'items':[{'id':'inv-1','itemId':'itm_pot_hp_01','count':1,'type':'Consumable','gems':2,'items':[{'id':'itm_ess_01_fire','count':1}]}],'size':30}", "24", vault);
        return Go<SceneVault>("Vault");
    }

    [Fact]
    public void VaultTakesAnItemDoubleClickedInTheBagAndSavesBothOnLeaving()
    {
        Vault("{'vcost':20,'vsize':10,'items':[]}");
        VaultItemUI potion = VaultItemUI.FindByIndex(0);
        Tap(potion.uiItem);
        tk2dUIManager.Instance.Click(potion.uiItem);
        Assert.Equal("1/10", VaultItemsAssambler.self.lb_slots.text);
        Assert.Equal("itm_pot_hp_01", VaultItemUI.FindVaultByIndex(0).Item.itemID);

        Leave();
        JSONClass sent = Sent(RequestMode.VaultUpdate);
        Assert.Equal(J("[{'id':'inv-1','cnt':'0','vlt':'False'}]"), sent["pitems"].ToString());
        Assert.Equal("1", sent["vitems"][0]["cnt"].Value);
    }

    [Fact]
    public void VaultExpandsForItsCostInGemsOnlyWhileThePlayerHasThem()
    {
        Vault("{'vcost':30,'vsize':10,'items':[]}");
        GameWorld.ServerDocument("25", J("{'sc':15}"));
        Tap(VaultButton.GetByAction(VaultButton.Action.Expand).uiItem);
        Tap(VaultButton.GetByAction(VaultButton.Action.DoExpand).uiItem);
        Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 20));
        Assert.Equal("0/15", VaultItemsAssambler.self.lb_slots.text);

        Tap(VaultButton.GetByAction(VaultButton.Action.Expand).uiItem);
        Tap(VaultButton.GetByAction(VaultButton.Action.DoExpand).uiItem);
        Assert.True(AENoFunds.self.GetComponent<AEPopup>().Visible);
        Assert.False(UnifiedRequest.Instance.ContainsRequest(RequestMode.VaultAddSlots));
    }

    [Fact]
    public void VaultSendsTheItemsBrokenThereOnLeaving()
    {
        Vault("{'vcost':20,'vsize':10,'items':[]}");
        Tap(VaultItemUI.FindByIndex(0).uiItem);
        Tap(VaultButton.GetByAction(VaultButton.Action.ItemBreak).uiItem);
        Tap(PopupButton<InventoryBreakPopUpButton>(InventoryBreakPopUp.self, b => b.action == InventoryBreakPopUp.Action.Ok));

        Leave();
        Assert.Equal("inv-1", Sent(RequestMode.BreakItems)["breakItems"][0]["id"].Value);
    }

    // The button of a popup's content that `which` picks, once the popup shows.
    static tk2dUIItem PopupButton<T>(Component popup, Func<T, bool> which) where T : AE.Button
    {
        Assert.True(GameWorld.RunUntil(() => popup.GetComponent<AEPopup>().Visible));
        return popup.GetComponentsInChildren<T>().First(which).uiItem;
    }

    [Fact]
    public void TempleHealsTheSquadForItsPriceInGemsAndSavesTheServiceOnLeaving()
    {
        Map("22", "{'free':false,'skills_low':[],'skills_high':[],'temple_prices':[{'id':'team_ressurect','gems':15}]}", "20", Units());
        SceneTemple temple = Go<SceneTemple>("Temple");
        Assert.Equal(4, temple.items.Count);
        Assert.Equal("15", temple.items[0].lb_price.text);

        Tap(temple.items[0].bt_apply.uiItem);
        Tap(PopupButton<PurchaseConfirmPopupButton>(PurchaseConfirmPopup.self, b => b.action == PurchaseConfirmPopupButton.Action.Confirm));
        Tap(PopupButton<TemplePopupEffectAppliedButton>(TemplePopupEffectApplied.self, b => true));
        Assert.True(GameWorld.RunUntil(() => AETopMenuGems.self.Gems == 35));

        Leave();
        JSONClass sent = Sent(RequestMode.TempleUpdateUnits);
        Assert.Equal("team_ressurect", sent["tserv"].Value);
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
        Tap(AETopMenu.self.notifyHandler.items[1].uiItem);      // the top menu's lottery notice
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Lottery" && SceneLottery.self.Active));
        SceneLottery lottery = SceneLottery.self;
        Assert.Equal("x1", lottery.items[0].bt_txt_count.text);

        Tap(lottery.items[0].bt_apply.uiItem);
        Tap(PopupButton<LotteryButton>(AEPopup.GetPopUpByID("lottery_open_chest"), b => b.action == LotteryButton.Action.OpenChest));
        Assert.True(GameWorld.RunUntil(() => lottery.KeysCount(MiscItemKeyType.Bronze) == 1));
        Assert.Equal("0", Sent(RequestMode.LotteryOpenChest)["ckt"].Value);
        Assert.Equal(3, PlayerData.Inventory.items.Find(i => i.itemID == "itm_ess_02_wind").itemCount);

        Tap(LotteryChestAnimHandler.Instance.uiItem);     // the chest, tapped, opens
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
        units["units"][0]["stats"] = JSON.Parse(J("[{'sta':'HP','val':-50}]"));
        Map("20", units.ToString(), "3", "{'items':[{'id':'eq-1','itemId':'itm_sword','count':1,'type':'Equipment','coins':30,'equippment':{'etype':'WeaponMelee'},"
            + "'items':[{'itemId':'itm_ess_01_fire','count':2,'type':'Material'}]},{'id':'eq-2','itemId':'itm_bow','count':1,'type':'Equipment','coins':25,"
            + "'equippment':{'etype':'WeaponRanged'}}" + bag + "],'size':30}");
        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.Inventory).uiItem);
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Inventory" && SceneInventory.self.Active && InventoryItemUI.FindByIndex(0)?.Item != null));
        return SceneInventory.self;
    }

    [Fact]
    public void InventoryEquipsAnItemDoubleClickedInTheBagAndSavesTheSlotsOnLeaving()
    {
        Inventory();
        InventoryItemUI sword = InventoryItemUI.FindByIndex(0);
        Assert.Equal("itm_sword", sword.Item.itemID);
        Tap(sword.uiItem);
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
        inventory.EquipItem(InventoryItemUI.FindByIndex(1), melee);     // the drop's own call
        Assert.False(melee.HasItem);
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(1).Item.itemID);
        Leave();
        Assert.Throws<InvalidOperationException>(() => Sent(RequestMode.ToogleItemsEquiped));
    }

    [Fact]
    public void InventorySellsAnItemForItsCoinsAndSendsItOnLeaving()
    {
        SceneInventory inventory = Inventory();
        Tap(InventoryItemUI.FindByIndex(0).uiItem);
        Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.SellItem).uiItem);
        Tap(PopupButton<InventorySellPopupButton>(InventorySellPopUp.self, b => b.action == InventorySellPopUp.Action.Ok));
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
        Tap(melee.uiItem);
        tk2dUIManager.Instance.Click(melee.uiItem);
        Assert.False(melee.HasItem);
        Assert.Equal("itm_sword", InventoryItemUI.FindByIndex(0).Item.itemID);

        Leave();
        Assert.Equal(J("[{'eslot':'Row0Left','itemID':'','uslot':'" + Slots.Front + "'}]"), Sent(RequestMode.ToogleItemsEquiped)["unequipedItems"].ToString());
    }

    [Fact]
    public void InventoryBreaksAnItemIntoItsEssencesAndSendsItOnLeavingTheEssencesTakingTheirNewIds()
    {
        Inventory();
        GameWorld.ServerDocument("28", J("[{'cid':'itm_ess_01_fire','uid':'ess-9'}]"));
        Tap(InventoryItemUI.FindByIndex(0).uiItem);
        Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.BreakItem).uiItem);
        Tap(PopupButton<InventoryBreakPopUpButton>(InventoryBreakPopUp.self, b => b.action == InventoryBreakPopUp.Action.Ok));
        Assert.True(GameWorld.RunUntil(() => LootPopup.self.Pop.Visible));
        LootPopup.self.ButtonClick(LootPopupButton.Action.DismissPopup);
        Assert.True(GameWorld.RunUntil(() => InventoryItemAssambler.self.FindItemByItemID("itm_ess_01_fire")?.itemCount == 2));
        Assert.Equal("itm_bow", InventoryItemUI.FindByIndex(0).Item.itemID);

        Leave();
        Assert.Equal("eq-1", Sent(RequestMode.BreakItems)["breakItems"][0]["id"].Value);
        Assert.True(GameWorld.RunUntil(() => PlayerData.Inventory.items.Find(i => i.itemID == "itm_ess_01_fire").Id == "ess-9"));
    }

    [Fact]
    public void InventoryUsesAPotionOnTheUnitShown()
    {
        Inventory("", ",{'id':'pot-1','itemId':'itm_pot_hp_01','count':2,'type':'Consumable','skill':{'rate':'UNDEFINED',"
            + "'actions':[{'type':'Skill','eff':'Restore','sta':'HP','rate':'UNDEFINED','target':'AnySelected','relation':'Friendly','power':{'fix':true,'val':30}}]}}");
        BattleSlotBase gnome = BattleHandlerGenerator.self.BattleCalc.Slots.AtSlot(Slots.Front);
        Assert.Equal(50f, gnome.ActiveHealth);
        Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.ShowItemsCategory2).uiItem);
        Tap(InventoryItemUI.FindByIndex(0).uiItem);
        Tap(InventoryButton.GetButtonByAction(InventoryButton.Action.UseItem).uiItem);
        Tap(PopupButton<InventoryUsePopUpButton>(InventoryUsePopUp.self, b => b.action == InventoryUsePopUp.Action.Ok));
        Assert.Equal(80f, gnome.ActiveHealth);
        Assert.Equal(1, InventoryItemUI.FindByIndex(0).Item.itemCount);
    }
}
