/*
 * Shows the player's level reward track as a scroll list with ten levels per row, and lets the
 * player claim rewards not yet received. Awake registers the static self and gives the scroll view
 * its row-count and row-fill delegates. Clicks from PlayerLevelUpPopupButton come back through
 * ButtonClick. Claim sends the claim request, adds the rewards to inventory, gems and equipment,
 * and shows them in LootPopup. When that popup hides, this popup refreshes its rows and hides too,
 * and the callback given to Show fires from OnDidHide.
 */
using UnityEngine;
using System;
using ALTEVEL;
using Saga;
using Saga.Database;
using Saga.Database.Entities;
using System.Collections.Generic;

public class PlayerLevelUpPopup : MonoBehaviour
{
    public AEScrollViewHandler scrollView;
    public PlayerLevelUpPopupButton bt_claim;

    List<PlayerLevelUpPopupItemUI> items = new List<PlayerLevelUpPopupItemUI>();
    public static PlayerLevelUpPopup self;
    public AEPopup pop { get; private set; }
    voidEmpty del_OnDidHide;

    void Awake()
    {
        self = this;
        pop = GetComponent<AEPopup>();
        pop.OnDidHide += OnDidHide;
        scrollView.del_ItemsCount = ItemCount;
        scrollView.del_SetItemAtRow = SetItemAtRow;
    }

    void OnDestroy()
    {
        self = null;
        pop.OnDidHide -= OnDidHide;
    }


    void OnDidHide()
    {
        if (del_OnDidHide != null)
            del_OnDidHide();
    }

    int ItemCount()
    {
        // Rounds level_max / 10 up: 95 gives 9 + 1 = 10 rows, 100 gives exactly 10. Returns 0 when
        // Info is null.
        return AETopMenu.self.Info != null ? AETopMenu.self.Info.level_max / 10 + (AETopMenu.self.Info.level_max % 10 == 0 ? 0 : 1) : 0;
    }

    void SetItemAtRow(GameObject obj, int row)
    {
        for (int i = 1; i <= 10; i++)
        {
            // Levels start at 1, so row 0 covers 1–10 and row 2 covers 21–30. The icon comes from
            // the rewardIcon range containing that level.
            int index = row * 10 + i;
            obj.transform.GetChild(i - 1).GetComponent<PlayerLevelUpPopupItemUI>().SetItem(index, rewardIcon.Find(lu => lu.IsBetween(index)).icon);
        }
    }

    void refreshItems()
    {
        scrollView.ReloadData();
        // The claim button is active whenever the current level differs from the last level whose
        // rewards were received.
        bt_claim.Active = (AETopMenu.self.Info.level != AETopMenu.self.Info.levelRewardsReceivedLast);
    }

    void onRewardsPopHide()
    {
        // Unsubscribes itself so each claim runs this handler only once.
        LootPopup.self.Pop.OnDidHide -= onRewardsPopHide;
        refreshItems();
        pop.Hide();
    }


    void Claim()
    {
        Utils.printFormat("Claim! level last : {0}, lvl current : {1}", AETopMenu.self.Info.levelRewardsReceivedLast, AETopMenu.self.Info.level);

		if(Chamber.CurrentChamberID.Equals("Adventures"))
			SceneAdventures.self.UpdateQuestProgress(true);

		// The claim request is appended and sent only inside this first Send's callback, so it
		// goes out in a later batch of its own.
		UnifiedRequest.Instance.Send((AE.DBOutput d)=>{

			UnifiedRequest.Instance.AppendRequest (RequestMode.ClaimLevelUpRewards);
			UnifiedRequest.Instance.AppendInputField (InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString ());

		    UnifiedRequest.Instance.Send(data =>
	        {
		        // Marks rewards as received up to the current level before the UI is updated.
		        AETopMenu.self.Info.levelRewardsReceivedLast = AETopMenu.self.Info.level;
				Utils.InventoryItemsAdd(PlayerData.Inventory.items, data.LevelUpRewards.items);
				AETopMenuGems.self.AddGems(data.LevelUpRewards.items, true);
                NewEquipmentManager.Instance.AddEqupimentItems(data.LevelUpRewards.items.ToArray());
		        FastMenu.self.Refresh();
		        LootPopup.self.Show(data.LevelUpRewards.items);
		        // Subscribed after Show, so onRewardsPopHide runs when the loot popup closes.
		        LootPopup.self.Pop.OnDidHide += onRewardsPopHide;
	        });
		});
    }

    public void ButtonClick(PlayerLevelUpPopupButton.Action action)
    {
        switch (action)
        {
            case PlayerLevelUpPopupButton.Action.Claim:
                Claim();
                break;
            case PlayerLevelUpPopupButton.Action.Dismiss:
                pop.Hide();
                break;
        }
    }

    public void Show(voidEmpty del_OnDidHide = null)
    {
        this.del_OnDidHide = del_OnDidHide;

        pop.Show();
        refreshItems();
        // Scrolls to the row before the last claimed level's row. Level 35 gives (int)3.5 − 1 = 2,
        // and values are clamped to 0–100, so levels under 20 give row 0.
        scrollView.SetScrollToItem(Mathf.Clamp((int)(AETopMenu.self.Info.levelRewardsReceivedLast / 10f) - 1, 0, 100));
    }

    class LevelUpRewardIcon
    {
        int minLvl;
        int maxLvl;
        public string icon;

        public LevelUpRewardIcon(int min, int max, string icon)
        { 
            this.minLvl = min;
            this.maxLvl = max;
            this.icon = icon;
        }

        public bool IsBetween(int lvl)
        {
            // Both ends are inclusive, so level 10 falls in 1–10 and level 11 in 11–20.
            return lvl >= minLvl && lvl <= maxLvl;
        }
    }
    List<LevelUpRewardIcon> rewardIcon = new List<LevelUpRewardIcon>()
    {
        new LevelUpRewardIcon(1, 10, "rank_001"),
        new LevelUpRewardIcon(11, 20, "rank_002"),
        new LevelUpRewardIcon(21, 30, "rank_003"),
        new LevelUpRewardIcon(31, 40, "rank_004"),
        new LevelUpRewardIcon(41, 50, "rank_005"),
        new LevelUpRewardIcon(51, 60, "rank_006"),
        new LevelUpRewardIcon(61, 70, "rank_007"),
        new LevelUpRewardIcon(71, 80, "rank_008"),
        new LevelUpRewardIcon(81, 90, "rank_009"),
        new LevelUpRewardIcon(91, 100, "rank_010"),
        new LevelUpRewardIcon(101, 110, "rank_011"),
        new LevelUpRewardIcon(111, 120, "rank_012")
    };
}
