// The start, doing Unity's part: registers the build's scene list and the game's prefabs, loads scene 0 or the scene
// named on the command line, and runs the frame loop for the frames asked.   dotnet run --project Player [scene] [frames]
// A scene is its root objects, each carrying one of the scene's scripts in its plainest form (Engine.AddViewChildren),
// dressed with what its widgets need (GamePrefabs.Dress) and the few parts below; there is no other scene content.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using flowgraph.nodes.cloud;
using flowgraph.nodes.common;
using flowgraph.nodes.data;
using flowgraph.nodes.saga.battle.ui;
using flowgraph.nodes.saga.cloud;
using flowgraph.nodes.saga.data;
using flowgraph.nodes.saga.scene;
using flowgraph.nodes.saga.tutorial;
using UnityEngine;

public static class Program
{
    // build settings: scene name, then its root objects: a script, the scripts that one object carries, an empty object's name,
    // or a name and the scripts of the object so named (a popup's name is its id)
    static readonly object[][] Scenes =
    {
        new object[] { "Init", typeof(SceneInit) },
        new object[] { "scene_intro", typeof(SceneIntro) },
        new object[] { "Login", typeof(LoginScene) },
        new object[] { "Map", "ROOT", typeof(IScene), typeof(MapIScene), typeof(AETopMenu), typeof(AETopMenuStamina), typeof(AETopMenuGems), typeof(AETopMenuLevel),
            typeof(FastMenu), typeof(AEUnitInfo), typeof(SceneBackgroundController), typeof(CameraManager), typeof(UILoadPanel),
            typeof(SplashOverlay), typeof(SceneBattle), typeof(BattleHandlerGenerator), typeof(EventSystemHelper),
            typeof(AETopMenuGold),
            new[] { typeof(AEPopup), typeof(MapCityPopup) }, new object[] { "stamina_refill", typeof(AEPopup), typeof(StaminaRefillPopup) }, new[] { typeof(AEPopup), typeof(UnlockHanlder) },
            // the popups that the map, the chambers and the tutorial show (named by id where the code finds them so)
            new[] { typeof(AEPopup), typeof(PlayerLevelUpPopup) }, new[] { typeof(AEPopup), typeof(PlayerProfilePopup) }, new[] { typeof(AEPopup), typeof(AEPopupSavePlayerName) },
            new object[] { "loot", typeof(AEPopup), typeof(LootPopup) }, new[] { typeof(AEPopup), typeof(AENoFunds) }, new[] { typeof(AEPopup), typeof(SettingsPopUp) },
            new[] { typeof(AEPopup), typeof(RankedPlayerPopup) }, new[] { typeof(AEPopup), typeof(DailyRewardsPopup) }, new[] { typeof(AEPopup), typeof(TutorialPopup) },
            new object[] { "quest_info", typeof(AEPopup), typeof(MapQuestInfoPopUp) }, new object[] { "quest_double_rewards", typeof(AEPopup) }, new object[] { "dungeon_info", typeof(AEPopup), typeof(MapDungeonInfoPopUp) }, new[] { typeof(AEPopup), typeof(PopupCharFullSkin) },
            new object[] { "quest_complete", typeof(AEPopup), typeof(AdventureQuestCompletePopUp) }, new[] { typeof(AEPopup), typeof(AdventureTeleportPopup) }, new object[] { "potion", typeof(AEPopup), typeof(SquadUsePotionPopUp) },
            new object[] { "buy_item", typeof(AEPopup), typeof(ShopBuyItemPopup) }, new[] { typeof(AEPopup), typeof(PurchaseConfirmPopup) }, new object[] { "craft", typeof(AEPopup), typeof(BlacksmithPopupCraft) },
            new[] { typeof(AEPopup), typeof(BlacksmithPopupNoEssences) }, new[] { typeof(AEPopup), typeof(BlacksmithPopupAddSchematic) }, new[] { typeof(AEPopup), typeof(InventorySellPopUp) },
            new[] { typeof(AEPopup), typeof(InventoryBreakPopUp) }, new[] { typeof(AEPopup), typeof(InventoryUsePopUp) }, new[] { typeof(AEPopup), typeof(VaultDropMultiplePopup) },
            new[] { typeof(AEPopup), typeof(TemplePopupEffectApplied) }, new[] { typeof(AEPopup), typeof(TournamentPopup) },
            new[] { typeof(AEPopup), typeof(BuyPremiumPopUpLoadingScreen) }, new object[] { "thx_purchase", typeof(AEPopup) }, new object[] { "receive_item", typeof(AEPopup), typeof(LootPopupItemUI) },
            new object[] { "buy_unit", typeof(AEPopup) }, new object[] { "level_up", typeof(AEPopup) },
            // the vault's and the lottery's plain popups (their buttons come with their chamber)
            new object[] { "add_vault_slots", typeof(AEPopup) }, new object[] { "inv_fullv", typeof(AEPopup) }, new object[] { "lottery_open_chest", typeof(AEPopup) },
            new object[] { "lottery_exchange_keys", typeof(AEPopup) }, new object[] { "lottery_no_keys", typeof(AEPopup) },
            // the adventure's plain popups
            new object[] { "alarm_end", typeof(AEPopup) }, new object[] { "alarm_start", typeof(AEPopup) }, new object[] { "trap", typeof(AEPopup) },
            new object[] { "defeat", typeof(AEPopup) }, new object[] { "leave", typeof(AEPopup) }, new object[] { "inv_full", typeof(AEPopup) },
            new object[] { "descend", typeof(AEPopup) }, new object[] { "floor_cleared", typeof(AEPopup) }, new object[] { "quest_complete_not_clear", typeof(AEPopup) },
            // the chambers that Chamber switches
            typeof(SceneMap), typeof(SceneAdventures), typeof(SceneSquad), typeof(SceneInventory), typeof(SceneBlacksmith), typeof(SceneShop),
            typeof(SceneMercenaries), typeof(SceneTavern), typeof(SceneTemple), typeof(SceneTraining), typeof(SceneVault), typeof(SceneLottery),
            typeof(SceneTournament) },
        new object[] { "scene_pve", typeof(BattleScene) },
        new object[] { "scene_cutscene", typeof(SceneCutscene) },
    };

    // the parts a root's scripts find beyond their fields
    static readonly Dictionary<Type, Action<GameObject>> Parts = new Dictionary<Type, Action<GameObject>>
    {
        // a popup is named by its id; the plain popups' buttons
        { typeof(AEPopup), go =>
            {
                go.GetComponent<AEPopup>().id = go.name;
                switch (go.name)
                {
                    case "quest_double_rewards":
                        Buttons<MapButton>(go, MapButton.Action.MapQuestDoubleRewardVideoYes, MapButton.Action.MapQuestDoubleRewardVideoNo);
                        break;
                    case "descend": Button<AdventuresButton>(go, "bt_descend").action = AdventuresButton.Action.Descend; break;
                    case "floor_cleared": Button<AdventuresButton>(go, "bt_dismiss").action = AdventuresButton.Action.FloorClearedDismiss; break;
                    case "quest_complete_not_clear":
                        Buttons<AdventuresButton>(go, AdventuresButton.Action.QuestCompleteNotClear_Leave, AdventuresButton.Action.QuestCompleteNotClear_Stay);
                        break;
                }
            } },
        { typeof(LoginScene), go => go.GetComponent<LoginScene>().graph = LoginGraph() },
        // one blank frame for the intro to show
        { typeof(SceneIntro), go => { go.GetComponent<SceneIntro>().frames = new[] { GamePrefabs.Child(go, "frame").AddComponent<CanvasGroup>() }; go.GetComponent<SceneIntro>().timePerFrame = 1f; } },
        { typeof(AETopMenu), go =>
            {
                AETopMenu top = go.GetComponent<AETopMenu>();
                top.bt_back.AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.Back;
                top.bt_player_info.AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.ShowPopupPlayerInfo;
                top.bt_player_stamina.AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.ShowPopupStaminaRefill;
                GamePrefabs.Child(go, "bt_gems").AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.ShowPopupPremiumCurrency;
                // one notification row, copied for the others (the goblin chest's row keeps its timer)
                GameObject item = GamePrefabs.Child(top.notifyHandler.gameObject, "item");
                item.AddComponent<GCBehaviour>();
                top.notifyHandler.items.Add(item.AddComponent<AETopMenuNotifyItemUI>());
                item.GetComponent<AETopMenuNotifyItemUI>().handler = top.notifyHandler;
                Engine.AddViewChildren(item, 0);
            } },
        { typeof(FastMenu), go =>
            {
                GameObject bt = GamePrefabs.Row<FastMenuButton>(go.GetComponent<FastMenu>().scrollView).gameObject;
                GamePrefabs.Child(bt, "icon").AddComponent<tk2dSprite>();
                GamePrefabs.Child(bt, "txt").AddComponent<TMPro.TextMeshPro>();
            } },
        // the chapter and quest button samples (copied for each chapter and quest, as are the chain's and trail's): the chapter's
        // icon materials (grey for a chapter not open yet); the quest's four rotor arms with their dots, its three crystals
        // (each a gem with its done mark) and its collider
        { typeof(SceneMap), go =>
            {
                SceneMap map = go.GetComponent<SceneMap>();
                map.bt_quests_to_chapters.action = MapButton.Action.QuestsToChapters;
                GamePrefabs.Child(go, "bt_squad").AddComponent<MapButton>().action = MapButton.Action.Squad;
                MapChapterQuestControl control = map.chaptersControl;
                foreach (Component sample in new Component[] { control.bt_sample_chapter, control.bt_sample_quest, control.linkSample, control.trailSample })
                    sample.gameObject.SetActive(false);
                control.bt_sample_chapter.gameObject.AddComponent<tk2dSprite>();
                control.bt_sample_chapter.matsIcon = new[] { new Material((Shader)null) };
                control.bt_sample_chapter.matsIconGrayscale = new[] { new Material((Shader)null) };
                MapQuestButton quest = control.bt_sample_quest;
                quest.gameObject.AddComponent<BoxCollider2D>();
                for (int i = 0; i < 4; i++)
                    GamePrefabs.Child(quest.n_rotor.gameObject, "arm" + i + "/dot").AddComponent<tk2dSprite>();
                quest.b_crystals = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    quest.b_crystals[i] = GamePrefabs.Child(quest.big, "crystal" + i);
                    GamePrefabs.Child(quest.b_crystals[i], "gem/done");
                    quest.b_crystals[i].transform.GetChild(0).gameObject.AddComponent<tk2dSprite>();
                }
            } },
        // the floor's tile sample (copied for each tile, with its sprites): its cover points back at it and cracks open
        // with a particle effect (a prefab); the squad's four places
        { typeof(SceneAdventures), go =>
            {
                SceneAdventures adv = go.GetComponent<SceneAdventures>();
                QuestEncounterUI tile = adv.encounterSample;
                UnityEngine.Object.DestroyImmediate(tile.bt_cover.encUI.gameObject);
                tile.bt_cover.encUI = tile;
                tile.gameObject.SetActive(false);
                foreach (GameObject sprite in new[] { tile.gameObject, tile.bt_cover.gameObject, tile.bt_cover.icon_blocked })
                    sprite.AddComponent<tk2dSprite>();
                tile.bt_cover.crack_samples = new[] { Engine.AddPrefab("crack") };
                GamePrefabs.Child(tile.bt_cover.crack_samples[0], "ps").AddComponent<ParticleSystem>();
                adv.squadUnits = new AdventureSquadUnit[4];
                for (int i = 0; i < 4; i++)
                {
                    adv.squadUnits[i] = GamePrefabs.Child(adv.squad, "unit" + i).AddComponent<AdventureSquadUnit>();
                    Engine.AddViewChildren(adv.squadUnits[i].gameObject, 0);
                }
            } },
        // the rows and buttons the popups' scripts read
        { typeof(StaminaRefillPopup), go => Buttons<StaminaRefillPopupButton>(go) },
        { typeof(AEUnitInfo), go => Buttons<AEUnitInfoButton>(go) },
        { typeof(MapCityPopup), go => Buttons<MapCityPopupButton>(go) },
        { typeof(PurchaseConfirmPopup), go => Buttons<PurchaseConfirmPopupButton>(go) },
        { typeof(ShopBuyItemPopup), go => GamePrefabs.Child(go, "bt_buy").AddComponent<ShopButton>().action = ShopButton.Action.BuyItem },
        // the schematic's essences (each with its count) and the Craft button; the essences missing, Dismiss and Go to the shop
        { typeof(BlacksmithPopupCraft), go =>
            {
                BlacksmithPopupCraft craft = go.GetComponent<BlacksmithPopupCraft>();
                GameObject[] places = EssencePlaces(go);
                craft.comp_icon = places.Select(place => place.GetComponentInChildren<SpriteRenderer>(true)).ToArray();
                craft.lb_comp_count = places.Select(place => GamePrefabs.Child(place, "count").AddComponent<TMPro.TextMeshPro>()).ToArray();
                GamePrefabs.Child(go, "bt_craft").AddComponent<BlacksmithButton>().action = BlacksmithButton.Action.Craft;
            } },
        { typeof(BlacksmithPopupNoEssences), go =>
            {
                go.GetComponent<BlacksmithPopupNoEssences>().icons = EssencePlaces(go);
                Buttons<BlacksmithPopupNoEssencesButton>(go);
            } },
        { typeof(MapQuestInfoPopUp), go =>
            {
                MapQuestInfoPopUp info = go.GetComponent<MapQuestInfoPopUp>();
                info.bt_temple.action = MapButton.Action.MapQuestTemple;
                info.bt_shop.action = MapButton.Action.MapQuestPotions;
                GamePrefabs.Child(go, "bt_go").AddComponent<MapButton>().action = MapButton.Action.GoQuest;
                GamePrefabs.Row<MapQuestInfoPopUpRewardButton>(info.scrollViewRewards);
            } },
        // the dungeon's last rewards and collections (rows that show their info in this popup), its Go and Close
        { typeof(MapDungeonInfoPopUp), go =>
            {
                MapDungeonInfoPopUp info = go.GetComponent<MapDungeonInfoPopUp>();
                info.bt_temple.action = MapButton.Action.MapQuestTemple;
                GamePrefabs.Row<MapQuestInfoPopUpRewardButton>(info.scrollViewLastRewards).advOrDungRoot = false;
                GamePrefabs.Row<MapQuestInfoPopUpCollectionButton>(info.scrollViewCollections);
                Buttons<MapButton>(go, MapButton.Action.DungeonGo, MapButton.Action.DungeonClose);
            } },
        { typeof(LootPopup), go =>
            {
                GamePrefabs.Row<LootPopupItemUI>(go.GetComponent<LootPopup>().scroll);
                Button<LootPopupButton>(go, "bt_dismiss").action = LootPopupButton.Action.DismissPopup;
            } },
        { typeof(AdventureTeleportPopup), go => Button<AdventuresButton>(go, "bt_teleport").action = AdventuresButton.Action.DoTeleport },
        // a row of ten levels
        { typeof(PlayerLevelUpPopup), go =>
            {
                PlayerLevelUpPopup levelUp = go.GetComponent<PlayerLevelUpPopup>();
                levelUp.bt_claim.action = PlayerLevelUpPopupButton.Action.Claim;
                Button<PlayerLevelUpPopupButton>(go, "bt_dismiss").action = PlayerLevelUpPopupButton.Action.Dismiss;
                for (int i = 0; i < 10; i++)
                {
                    PlayerLevelUpPopupItemUI item = GamePrefabs.Child(levelUp.scrollView.scrollViewItemSample, "lvl" + i).AddComponent<PlayerLevelUpPopupItemUI>();
                    item.mat_icon = new Material((Shader)null);
                    Engine.AddViewChildren(item.gameObject, 0);
                }
            } },
        { typeof(PlayerProfilePopup), go =>
            {
                PlayerProfilePopup profile = go.GetComponent<PlayerProfilePopup>();
                profile.bt_login.action = PlayerProfilePopupButton.Action.LogInOut;
                profile.bt_lvl_rewards.action = PlayerProfilePopupButton.Action.ShowLevelUpRewardsPopup;
                GamePrefabs.Child(go, "bt_name").AddComponent<PlayerProfilePopupButton>().action = PlayerProfilePopupButton.Action.ChangeNamePop;
                GamePrefabs.Child(go, "bt_daily").AddComponent<PlayerProfilePopupButton>().action = PlayerProfilePopupButton.Action.ShowDailyRewardsPopup;
            } },
        { typeof(DailyRewardsPopup), go => GamePrefabs.Row<LootPopupItemUI>(go.GetComponent<DailyRewardsPopup>().scrollView) },
        // the settings' buttons, the debug ones in the debug panel
        { typeof(SettingsPopUp), go =>
            {
                foreach (SettingsPopUpButton.Action a in Enum.GetValues(typeof(SettingsPopUpButton.Action)))
                    Buttons<SettingsPopUpButton>(a.ToString().StartsWith("DEBUG_") ? go.GetComponent<SettingsPopUp>().panel_debug : go, a);
            } },
        { typeof(RankedPlayerPopup), go =>
            {
                RankedPlayerPopup ranking = go.GetComponent<RankedPlayerPopup>();
                foreach (RankedPlayerPopupItemUI item in new[] { GamePrefabs.Row<RankedPlayerPopupItemUI>(ranking.scrollView), ranking.currentPlayer })
                {
                    item.bg_name.gameObject.AddComponent<MeshFilter>();
                    item.bg_name.gameObject.AddComponent<MeshRenderer>();
                }
                Buttons<RankedPlayerPopupButton>(go);
                // the indicator at the list's end, which asks for more players once the list is pulled past it
                RankedPlayerPopupLoadingIndicator loading = GamePrefabs.Child(go, "loading").AddComponent<RankedPlayerPopupLoadingIndicator>();
                loading.scroll = ranking.scrollView;
                loading.currentPlayer = ranking.currentPlayer;
                Engine.AddViewChildren(loading.gameObject, 0);
            } },
        { typeof(AdventureQuestCompletePopUp), go =>
            {
                GamePrefabs.Row<AdventureQuestCompleteUIItem>(go.GetComponent<AdventureQuestCompletePopUp>().scrollView);
                Button<AdventuresButton>(go, "bt_dismiss").action = AdventuresButton.Action.DismissCompleteQuest;
            } },
        // the chambers' rows (with the buttons that act on their row), counters, tabs and the buttons of their plain popups
        { typeof(SceneShop), go =>
            {
                SceneShop shop = go.GetComponent<SceneShop>();
                GamePrefabs.Child(go, "panel/Gems/gems_icon").AddComponent<tk2dSprite>().transform.parent.parent.SetAsFirstSibling();
                shop.lb_ess_count = EssencePlaces(go).Select(place => place.AddComponent<TMPro.TextMeshPro>()).ToArray();
                ShopItemUI row = GamePrefabs.Row<ShopItemUI>(shop.scrollViewConsumables);
                ShopItemUIButton[] bts = { GamePrefabs.Child(row.gameObject, "bt_buy").AddComponent<ShopItemUIButton>(), row.bt_next.AddComponent<ShopItemUIButton>(), row.bt_prev.AddComponent<ShopItemUIButton>() };
                for (int i = 0; i < bts.Length; i++)
                {
                    bts[i].action = (ShopItemUIButton.Action)i;
                    bts[i].itemUI = row;
                }
            } },
        { typeof(SceneBlacksmith), go =>
            {
                SceneBlacksmith smith = go.GetComponent<SceneBlacksmith>();
                smith.lb_ess_count = EssencePlaces(go).Select(place => place.AddComponent<TMPro.TextMeshPro>()).ToArray();
                // a schematic's row: each essence's icon in its own place, the buttons acting on the row
                BlacksmithCollectionUI row = GamePrefabs.Row<BlacksmithCollectionUI>(smith.scrollViewLearnedSchematics);
                SpriteRenderer[] icons = { row.i1_icon, row.i2_icon, row.i3_icon, row.i4_icon, row.i5_icon };
                for (int i = 0; i < icons.Length; i++)
                    icons[i].transform.SetParent(GamePrefabs.Child(row.ess_block, "ess" + i).transform, false);
                BlacksmithCollectionUIButton[] bts = { row.bt_learn, row.bt_craft, row.bt_scrap };
                for (int i = 0; i < bts.Length; i++)
                {
                    UnityEngine.Object.DestroyImmediate(bts[i].itemUI.gameObject);
                    bts[i].itemUI = row;
                    bts[i].action = (BlacksmithCollectionUIButton.Action)i;
                }
            } },
        // a unit's row with its two hire buttons (each holding its label), the tiers' tabs, the hire popup's button
        { typeof(SceneMercenaries), go =>
            {
                SceneMercenaries mercs = go.GetComponent<SceneMercenaries>();
                MercenariesUIItem row = GamePrefabs.Row<MercenariesUIItem>(mercs.scrollView);
                TMPro.TextMeshPro[] labels = { row.bt_hire1, row.bt_hire2 };
                for (int i = 0; i < labels.Length; i++)
                {
                    MercenariesUIItemButton bt = GamePrefabs.Child(row.gameObject, "hire" + i).AddComponent<MercenariesUIItemButton>();
                    bt.action = (MercenariesUIItemButton.Action)i;
                    labels[i].transform.SetParent(bt.transform, false);
                }
                for (MercenariesButton.Action a = MercenariesButton.Action.ShowTier1; a <= MercenariesButton.Action.ShowTier5; a++)
                    GamePrefabs.Child(go, "bt_" + a).AddComponent<MercenariesButton>().action = a;
                GamePrefabs.Child(PlainPopup("buy_unit"), "bt_hire").AddComponent<MercenariesButton>().action = MercenariesButton.Action.DoHire;
            } },
        // the roster's card, whose Replace button puts its unit in the selected squad place; the squad's four cards
        { typeof(SceneTavern), go =>
            {
                SceneTavern tavern = go.GetComponent<SceneTavern>();
                TavernUnitUI card = GamePrefabs.Row<TavernUnitUI>(tavern.scrollUnits);
                TavernUnitUIButton replace = GamePrefabs.Child(card.gameObject, "bt_replace").AddComponent<TavernUnitUIButton>();
                replace.itemUI = card;
                replace.action = TavernUnitUIButton.Action.Replace;
                tavern.squadUI = new TavernUnitUI[4];
                for (int i = 0; i < 4; i++)
                {
                    GameObject place = GamePrefabs.Child(go, "squad" + i);
                    place.AddComponent<tk2dSlicedSprite>();
                    tavern.squadUI[i] = place.AddComponent<TavernUnitUI>();
                    tavern.squadUI[i].squadMember = true;
                    Engine.AddViewChildren(place, 0);
                }
            } },
        // the squad's four places (a tap shows the unit's info; its potion button; its effects' icons), the party's effects
        { typeof(SceneSquad), go =>
            {
                SceneSquad squad = go.GetComponent<SceneSquad>();
                GamePrefabs.Row<SquadEffectInfo>(squad.scrollEffects);
                squad.unitSlots = new SquadSlotUI[4];
                for (int i = 0; i < 4; i++)
                {
                    SquadSlotUI slot = squad.unitSlots[i] = GamePrefabs.Child(go, "slot" + i).AddComponent<SquadSlotUI>();
                    slot.gameObject.AddComponent<SquadSlotUIButton>().slotUI = slot;
                    slot.bt_use_potion = GamePrefabs.Child(slot.gameObject, "bt_use_potion").AddComponent<SquadSlotUIButton>();
                    slot.bt_use_potion.slotUI = slot;
                    slot.bt_use_potion.action = SquadSlotUIButton.Action.UseItem;
                    Engine.AddViewChildren(slot.gameObject, 0);
                    GamePrefabs.Child(slot.scrollView.scrollViewItemSample, "icon").AddComponent<SpriteRenderer>();
                }
            } },
        // a unit's row, whose upgrade button is shown with its price; the upgrade's question (popup level_up) and its Yes
        { typeof(SceneTraining), go =>
            {
                TrainingItemUI row = GamePrefabs.Row<TrainingItemUI>(go.GetComponent<SceneTraining>().scrollView);
                GamePrefabs.Child(row.block_buy, "bt_upgrade").AddComponent<TrainingItemUIButton>().trainItem = row;
                GamePrefabs.Child(PlainPopup("level_up"), "bt_yes").AddComponent<TrainingButton>().action = TrainingButton.Action.LevelUpYes;
            } },
        { typeof(TournamentPopup), go =>
            {
                TournamentPopup players = go.GetComponent<TournamentPopup>();
                foreach (TournamentPopupPlayerUI player in new[] { GamePrefabs.Row<TournamentPopupPlayerUI>(players.scrollViewPlayers), players.currentPlayer })
                {
                    player.bg_name.gameObject.AddComponent<MeshFilter>();
                    player.bg_name.gameObject.AddComponent<MeshRenderer>();
                }
                Buttons<TournamentButton>(go, TournamentButton.Action.PlayersPopupDismiss);
            } },
        { typeof(InventorySellPopUp), go => Buttons<InventorySellPopupButton>(go) },
        { typeof(InventoryBreakPopUp), go => Buttons<InventoryBreakPopUpButton>(go) },
        { typeof(InventoryUsePopUp), go => Buttons<InventoryUsePopUpButton>(go) },
        { typeof(VaultDropMultiplePopup), go => Buttons<VaultDropMultiplePopupButton>(go) },
        { typeof(TemplePopupEffectApplied), go => Buttons<TemplePopupEffectAppliedButton>(go) },
        // the inventory: its buttons, its grid of items (rows of five, each dragged onto a unit's slots), and in its squad
        // panel, which fits the screen, the carousel of units with their six equipment slots
        { typeof(SceneInventory), go =>
            {
                SceneInventory inventory = go.GetComponent<SceneInventory>();
                GameObject label = GamePrefabs.Child(go, "bt_UseItem/label");     // its first child, renamed for a piece of equipment
                label.AddComponent<TMPro.TextMeshPro>();
                label.AddComponent<AELocalizedTextView>();
                Buttons<InventoryButton>(go);
                inventory.itemInfoBox.lb_desc = Labels(inventory.itemInfoBox.gameObject);
                InventoryItemAssambler grid = GamePrefabs.Child(go, "grid").AddComponent<InventoryItemAssambler>();
                Engine.AddViewChildren(grid.gameObject, 0);
                for (int i = 0; i < 5; i++)
                {
                    InventoryItemUI item = GamePrefabs.Child(grid.scrollView.scrollViewItemSample, "item" + i).AddComponent<InventoryItemUI>();
                    item.gameObject.AddComponent<InventoryItemDragnDrop>().isInventoryItem = true;
                    Engine.AddViewChildren(item.gameObject, 0);
                    item.icon_new_item.AddComponent<SelectedItemEffect>();
                    item.icon_selected.AddComponent<SpriteRenderer>();
                }
                inventory.squad.AddComponent<AEFitScreenLayoutAddon>();
                Engine.AddViewChildren(inventory.squad, 0);
                InventoryUnitAssambler carousel = GamePrefabs.Child(inventory.squad, "carousel").AddComponent<InventoryUnitAssambler>();
                Engine.AddViewChildren(carousel.gameObject, 0);
                foreach (InventoryUnitSlot slot in GamePrefabs.Row<InventoryUnitUI>(carousel.scrollSquad).GetComponentsInChildren<InventoryUnitSlot>(true))
                {
                    slot.gameObject.AddComponent<tk2dSlicedSprite>();
                    slot.gameObject.AddComponent<MaterialSwitcher>();
                    slot.icon_slot.gameObject.AddComponent<MaterialSwitcher>();
                    slot.allowDoubleClick = true;
                    slot.gameObject.AddComponent<InventoryItemDragnDrop>();
                    Engine.AddViewChildren(slot.gameObject, 0);
                }
            } },
        // the vault: its buttons (the expansion's in its popup, a full bag's in its own) and its two grids of items in rows
        // of five, the bag's and the vault's, each item taken to the other by a double tap or dragged onto it
        { typeof(SceneVault), go =>
            {
                SceneVault vault = go.GetComponent<SceneVault>();
                Buttons<VaultButton>(go, VaultButton.Action.Expand, VaultButton.Action.ShowItemsCategory1, VaultButton.Action.ShowItemsCategory2,
                    VaultButton.Action.ShowItemsCategory3, VaultButton.Action.ShowItemsCategory4, VaultButton.Action.ItemSell, VaultButton.Action.ItemBreak);
                Buttons<VaultButton>(PlainPopup("add_vault_slots"), VaultButton.Action.DoExpand, VaultButton.Action.ExpandDismiss);
                Buttons<VaultButton>(PlainPopup("inv_fullv"), VaultButton.Action.DismissInvFull);
                vault.itemInfoBox.lb_desc = Labels(vault.itemInfoBox.gameObject);
                foreach (Type assembler in new[] { typeof(VaultPlayerItemsAssambler), typeof(VaultItemsAssambler) })
                {
                    GameObject grid = GamePrefabs.Child(go, assembler.Name);
                    grid.AddComponent(assembler);
                    Engine.AddViewChildren(grid, 0);
                    for (int i = 0; i < 5; i++)
                    {
                        VaultItemUI item = GamePrefabs.Child(grid.GetComponentInChildren<AEScrollViewHandler>(true).scrollViewItemSample, "item" + i).AddComponent<VaultItemUI>();
                        item.isVault = assembler == typeof(VaultItemsAssambler);
                        item.allowDoubleClick = true;
                        item.gameObject.AddComponent<VaultItemDragndrop>();
                        Engine.AddViewChildren(item.gameObject, 0);
                    }
                }
            } },
        // the temple's service row (copied for the others), applied by its button
        { typeof(SceneTemple), go =>
            {
                TempleItemUI item = GamePrefabs.Child(go, "item").AddComponent<TempleItemUI>();
                Engine.AddViewChildren(item.gameObject, 0);
                ButtonAs<TempleItemUIButton>(ref item.bt_apply, bt => bt.itemUI = item);
                go.GetComponent<SceneTemple>().items.Add(item);
            } },
        // the lottery's chest (copied for the others), opened by its button or its keys bought; the exchange of keys; the
        // buttons of its popups
        { typeof(SceneLottery), go =>
            {
                LotteryItemUI chest = GamePrefabs.Child(go, "chest").AddComponent<LotteryItemUI>();
                Engine.AddViewChildren(chest.gameObject, 0);
                ButtonAs<LotteryItemUIButton>(ref chest.bt_apply, bt => bt.itemUI = chest);
                ButtonAs<LotteryItemUIButton>(ref chest.bt_buy, bt =>
                {
                    bt.itemUI = chest;
                    bt.action = LotteryItemUIButton.Action.BuyMore;
                });
                go.GetComponent<SceneLottery>().items.Add(chest);
                Buttons<LotteryButton>(go, LotteryButton.Action.Key_BronzeToSilver, LotteryButton.Action.Key_SilverToGold, LotteryButton.Action.key_GoldToCristal);
                Buttons<LotteryButton>(PlainPopup("lottery_open_chest"), LotteryButton.Action.OpenChest, LotteryButton.Action.OpenChestCancel);
                Buttons<LotteryButton>(PlainPopup("lottery_exchange_keys"), LotteryButton.Action.ExchangeKey_YES, LotteryButton.Action.ExchangeKey_NO);
                Buttons<LotteryButton>(PlainPopup("lottery_no_keys"), LotteryButton.Action.NoKeysDismiss);
            } },
        // the tournament's level row with its four encounters; its players button shows the players
        { typeof(SceneTournament), go =>
            {
                SceneTournament tournament = go.GetComponent<SceneTournament>();
                tournament.bt_players.action = TournamentButton.Action.Players;
                TournamentLevelUI level = GamePrefabs.Row<TournamentLevelUI>(tournament.scrollLevels);
                level.bt_encs = new TournamentLevelUIEncButton[4];
                for (int i = 0; i < 4; i++)
                {
                    level.bt_encs[i] = GamePrefabs.Child(level.gameObject, "bt_enc" + (i + 1)).AddComponent<TournamentLevelUIEncButton>();
                    level.bt_encs[i].action = TournamentLevelUIEncButton.Action.Enc1 + i;
                    level.bt_encs[i].item = level;
                    Engine.AddViewChildren(level.bt_encs[i].gameObject, 0);
                }
            } },
        // the cutscene's text tells the scene itself when it is skipped; a tap on the screen skips to the next line
        { typeof(SceneCutscene), go =>
            {
                SceneCutscene scene = go.GetComponent<SceneCutscene>();
                UnityEngine.Object.DestroyImmediate(scene.cutsceneText.cutscene.gameObject);
                scene.cutsceneText.cutscene = scene;
                GamePrefabs.Child(go, "tap").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(scene.cutsceneText.skipToNextLine);
            } },
        // the battle root, a prefab: its own handler first, then what wakes from it (BattleScene finds the handler and controller)
        { typeof(SceneBattle), go =>
            {
                GameObject battle = Engine.AddPrefab("battleRoot", typeof(Camera), typeof(BattleHandler), typeof(BattleController), typeof(BattleScene));
                battle.AddComponent<BattleConditionsController>();
                battle.tag = "MainCamera";     // Input2D casts its touches from it
                BattlePrefabHelper helper = battle.AddComponent<BattlePrefabHelper>();
                helper.battleCamera = battle.GetComponent<Camera>();
                helper.battleIScene = battle.GetComponent<BattleScene>();
                helper.battleIScene.graph = BattleGraph();
                // the controller's scene is the root's own; its pack selector is the child it finds by name
                BattleController controller = battle.GetComponent<BattleController>();
                UnityEngine.Object.DestroyImmediate(controller.battleScene.gameObject);
                controller.battleScene = helper.battleIScene;
                controller.packSelector.name = "pack";
                // the places of the squad's units, the enemy's units and the monsters, side by side in a row
                Func<string, float, int, GameObject[]> places = (name, y, count) => Enumerable.Range(0, count).Select(i =>
                    {
                        GameObject place = GamePrefabs.Child(battle, name + i);
                        place.transform.localPosition = new Vector3(3f * i - 6f, y, 0f);
                        return place;
                    }).ToArray();
                controller.friendlyUnitsSlots = places("unit", -3f, 4);
                controller.hostileUnitsSlots = places("enemy", 3f, 4);
                controller.hostileMonstersSlots = places("monster", 3f, 5);
                // the slot samples that the controller copies to the places: a unit's (its selection image animated), a
                // monster's (its bars and balloon placed, its charge group ordered), each with its effect icon sample
                controller.slotPrefab.AddComponent<RectTransform>();
                controller.slotPrefab.AddComponent<BattleSlotUnit>();
                controller.slotMonster.AddComponent<BattleSlotMonster>();
                foreach (GameObject sample in new[] { controller.slotPrefab, controller.slotMonster })
                {
                    sample.SetActive(false);
                    Engine.AddViewChildren(sample, 0);
                }
                SlotHelper view = controller.slotPrefab.GetComponent<BattleSlotUnit>().helper;
                BattleSlotMonster monster = controller.slotMonster.GetComponent<BattleSlotMonster>();
                MonsterSlotHelper bars = monster.helper;
                UnityEngine.Object.DestroyImmediate(monster.monsterSkin);     // its skin and sounds come with the monster
                UnityEngine.Object.DestroyImmediate(monster.sounds.gameObject);
                view.imageSelection.gameObject.AddComponent<BattleSlotSelector>().image = view.imageSelection;
                view.skillHelper.gameObject.AddComponent<RectTransform>();     // a tap on the slot tests whether it hit the skill
                bars.monsterBar.AddComponent<RectTransform>();
                bars.baloon.gameObject.AddComponent<RectTransform>();
                bars.groupIsCharged.AddComponent<RendererOptionsAll>();
                // the hits' numbers: the messages panel's spawner with its item sample
                Engine.AddViewChildren(bars.messages.spawner.gameObject, 0);
                bars.messages.spawner.prefab.SetActive(false);
                Engine.AddViewChildren(bars.messages.spawner.prefab.AddComponent<UIPanelMessageItem>().gameObject, 0);
                foreach (EffectsHelper effects in new[] { view.effectsHelper, bars.effectsHelper })
                {
                    EffectHelper icon = effects.prefab.AddComponent<EffectHelper>();
                    effects.prefab.SetActive(false);
                    Engine.AddViewChildren(effects.prefab, 0);
                    icon.spriteWithMask.gameObject.AddComponent<UnityEngine.UI.Image>();
                }
                // the victory and the defeat (shown by the battle's graph), each closed by its button (in Unity its clip's event)
                BattlePanel panel = controller.battlePanel;
                foreach (VictoryAnimation end in new[] { panel.animationVictory, panel.animationDefeat })
                {
                    end.gameObject.SetActive(false);
                    GamePrefabs.Child(end.gameObject, "bt_close").AddComponent<UnityEngine.UI.Button>();
                }
                // the victory panel (shown by its id once the won battle is reported), with a row for each unit's levels,
                // whose Next leaves the won battle
                battle.AddComponent<PanelManager>();
                GameObject victory = GamePrefabs.Child(battle, "victory");
                victory.AddComponent<CanvasGroup>();
                UIPanelVictory victoryPanel = victory.AddComponent<UIPanelVictory>();
                victoryPanel.popUpId = "popUpVictory";
                Engine.AddViewChildren(victory, 0);
                victoryPanel.buttonNext.gameObject.AddComponent<PanelButton>();
                victoryPanel.spawnerUnits.prefab.SetActive(false);
                Engine.AddViewChildren(victoryPanel.spawnerUnits.prefab.AddComponent<UIPanelVictoryUnit>().gameObject, 0);
                GamePrefabs.Dress(battle);
                go.GetComponent<SceneBattle>().battleRootSample = battle;
            } },
    };

    // A button named so under parent, in its plainest form (its action is set by the caller).
    static T Button<T>(GameObject parent, string name) where T : Component
    {
        T bt = GamePrefabs.Child(parent, name).AddComponent<T>();
        Engine.AddViewChildren(bt.gameObject, 0);
        return bt;
    }

    // The five essences' places, each with the essence's icon under it (its first child).
    static GameObject[] EssencePlaces(GameObject go)
    {
        return Enumerable.Range(0, 5).Select(i =>
        {
            GamePrefabs.Child(go, "ess" + i + "/icon").AddComponent<SpriteRenderer>();
            return GamePrefabs.Child(go, "ess" + i);
        }).ToArray();
    }

    // One button T under parent for each of `actions` (every action of its kind when none is given), named bt_<action>,
    // its serialized `action` set as the inspector sets it.
    static void Buttons<T>(GameObject parent, params object[] actions) where T : Component
    {
        FieldInfo field = typeof(T).GetField("action");
        foreach (object a in actions.Length > 0 ? actions : Enum.GetValues(field.FieldType).Cast<object>().ToArray())
            field.SetValue(Button<T>(parent, "bt_" + a), a);
    }

    // The button of kind T where the plainest form put a plain AE.Button: a row's button, set by `set` (the row it acts on).
    static void ButtonAs<T>(ref AE.Button button, Action<T> set) where T : AE.Button
    {
        GameObject go = button.gameObject;
        UnityEngine.Object.DestroyImmediate(button);
        T bt = go.AddComponent<T>();
        set(bt);
        Engine.AddViewChildren(go, 0);
        button = bt;
    }

    // An info box's three description lines.
    static TMPro.TextMeshPro[] Labels(GameObject box)
    {
        return Enumerable.Range(0, 3).Select(i => GamePrefabs.Child(box, "desc" + i).AddComponent<TMPro.TextMeshPro>()).ToArray();
    }

    // Where the buttons of the plain popup `id` go: its content (the popup is a root of the scene, built before the chambers).
    static GameObject PlainPopup(string id)
    {
        return AEPopup.GetPopUpByID(id).content.gameObject;
    }

    // The Login scene's graph: once the internet is there, the cloud is set up with the game's App42 keys and the saved
    // user is looked up; an old user's ids are kept, then the map (or the tutorial's scene, R.ExitLoginScene) comes next.
    static Graph LoginGraph()
    {
        Graph graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var internet = graph.addNode<WaitForInternet>();
        var cloud = graph.addNode<App42Cloud>();
        var apiKey = graph.addNode<StringMy>("apiKey");
        apiKey.value = "saga-app42-api-key";
        var secretKey = graph.addNode<StringMy>("secretKey");
        secretKey.value = "saga-app42-secret-key";
        var user = graph.addNode<GetUserEx>();
        var getUser = graph.addNode<GetUser>();
        var setUser = graph.addNode<SetUserId>();
        var password = graph.addNode<GetSavedPassword>();
        var setPlayer = graph.addNode<SetPlayerId>();
        var next = graph.addNode<ChangeSceneExTutorial>();
        next.sceneId = ESceneIDs.Map;
        start.Link(internet, "Sync", "Sync");
        internet.Link(cloud, "OnHaveInternet", "Sync");
        apiKey.Link(cloud, "Value", "apiKey");
        secretKey.Link(cloud, "Value", "secretKey");
        cloud.Link(user, "OnSuccess", "Sync");
        user.Link(getUser, "OnOldUser", "Sync");
        getUser.Link(setUser, "Sync", "Sync");
        getUser.Link(setUser, "userId", "userId");
        setUser.Link(password, "Sync", "Sync");
        password.Link(setPlayer, "OnSuccess", "Sync");
        password.Link(setPlayer, "playerId", "playerId");
        setPlayer.Link(next, "Sync", "Sync");
        user.Link(next, "OnNewUser", "Sync");
        return graph;
    }

    // The battle's graph: the end of a won battle shows the victory, whose close reports the battle (the victory panel
    // follows); the end of a lost one shows the defeat, whose OK leaves the quest and the battle; the menu button pauses.
    // The battle info handed to it is a data node; BattleScene sets the fight up from it (no node does).
    static Graph BattleGraph()
    {
        Graph graph = ScriptableObject.CreateInstance<Graph>();
        graph.addNode<Data>("battleInfo");
        var won = graph.addNode<Start>("OnWon");
        var lost = graph.addNode<Start>("OnLost");
        var pause = graph.addNode<Start>("OnPause");
        foreach (Start start in new[] { won, lost, pause })
            start.SyncName = start.title;     // synced by their title (BattleScene), not started with the graph
        var victory = graph.addNode<ShowBattleWon>();
        var defeat = graph.addNode<ShowBattleLost>();
        var leave = graph.addNode<RequestLeaveQuest>();
        var exit = graph.addNode<ChangeSceneEx>();
        exit.sceneId = ESceneIDs.Map;
        won.Link(victory, "Sync", "Sync");
        victory.Link(graph.addNode<RequestBattleWonWithData>(), "OnClose", "Sync");
        lost.Link(defeat, "Sync", "Sync");
        defeat.Link(leave, "OnOk", "Sync");
        leave.Link(exit, "OnFinished", "Sync");
        pause.Link(graph.addNode<ShowBattlePause>(), "Sync", "Sync");
        return graph;
    }

    // A graph's node of the given class with the anchors its attributes declare (an anchor's id is its title), as the
    // flowgraph editor makes it.
    public static T addNode<T>(this Graph graph, string title = null) where T : Node
    {
        T node = ScriptableObject.CreateInstance<T>();
        var attribute = (FlowgraphNodeAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(FlowgraphNodeAttribute));
        node.title = title ?? (attribute != null ? attribute.Title : typeof(T).Name);
        node.graph = graph;
        node.init();
        foreach (FlowgraphInput f in node.getInputAttributes())
            if (node.getInputByTitle(f.Title) == null)
                node.addInput(f.Title, f.Title);
        foreach (FlowgraphOutput f in node.getOutputAttributes())
            if (node.getOutputByTitle(f.Title) == null)
                node.addOutput(f.Title, f.Title);
        node.sortInputs();
        node.sortOutputs();
        graph.nodes.Add(node);
        return node;
    }

    // Registers the build's scene list (Engine.AddScene).
    public static void AddScenes()
    {
        foreach (object[] scene in Scenes)
            AddScene((string)scene[0]);
    }

    // Registers the scene of the build settings named `name`.
    public static void AddScene(string name)
    {
        object[] scene = Array.Find(Scenes, entry => (string)entry[0] == name);
        Engine.AddScene(name, () =>
        {
            for (int s = 1; s < scene.Length; s++)
            {
                // its fields are set before it wakes, as a scene's are when Unity loads it
                object[] spec = scene[s] as object[] ?? new[] { scene[s] };
                Type[] scripts = spec.OfType<Type>().ToArray();
                var root = new GameObject(spec.OfType<string>().FirstOrDefault() ?? scripts[scripts.Length - 1].Name);
                root.SetActive(false);
                foreach (Type script in scripts)
                    root.AddComponent(script);
                Engine.AddViewChildren(root, 0);
                foreach (Type script in scripts)
                    if (Parts.ContainsKey(script))
                        Parts[script](root);
                GamePrefabs.Dress(root);
                root.SetActive(true);
            }
        });
    }

    static int Main(string[] args)
    {
        GamePrefabs.Register();
        AddScenes();
        int index = args.Length > 0 ? Array.FindIndex(Scenes, scene => args[0] == (string)scene[0]) : 0;
        if (index < 0)
        {
            Console.Error.WriteLine("no scene '" + args[0] + "' in the build settings");
            return 1;
        }
        int frames = args.Length > 1 ? int.Parse(args[1]) : 300;
        Engine.LoadScene(index);
        Engine.Run(frames);
        Console.WriteLine("ran " + frames + " frames; active scene '" + Engine.ActiveSceneName + "'");
        return 0;
    }
}
