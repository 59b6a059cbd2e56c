/*
 * Popup that lists the daily rewards not yet claimed and claims them through the backend. Awake
 * stores the instance in self and feeds the scroll view from the rewards list through ItemsCount
 * and SetItemAtRow, so that list must be filled before ReloadData is called. Show refills the list
 * inside the request callback and opens the popup only once the answer has arrived. Claim updates
 * the top menu, inventory, gems, new equipment and fast menu from the claimed items, then hands
 * those items to LootPopup.
 */
using UnityEngine;
using AE;

/// The daily rewards popup. The status bar tells which reward days the player reached and did not claim yet
/// (DailyRewardsMin < day <= DailyRewardsMax). Show asks the backend for the reward table (DailyRewards) and lists the
/// rewards of those days; Claim takes them (DailyRewardsClaim), adds them to the inventory and shows them in the loot popup.
public class DailyRewardsPopup : MonoBehaviour
{
    public static DailyRewardsPopup self;

    public AEScrollViewHandler scrollView;
    public tk2dUIItem bt_claim;
    public tk2dUIItem bt_dismiss;

    public AEPopup pop { get; private set; }

    /// <summary>
    /// Only Show's callback fills this list; the scroll view reads rows 0 to Count - 1 from it.
    /// </summary>
    InventoryItemInfoList rewards = new InventoryItemInfoList();

    void Awake()
    {
        self = this;
        pop = GetComponent<AEPopup>();
        scrollView.del_ItemsCount = ItemsCount;
        scrollView.del_SetItemAtRow = SetItemAtRow;
        bt_claim.OnClick += Claim;
        bt_dismiss.OnClick += Dismiss;
    }

    void OnDestroy()
    {
        bt_claim.OnClick -= Claim;
        bt_dismiss.OnClick -= Dismiss;
        self = null;
    }

    int ItemsCount()
    {
        return rewards.Count;
    }

    void SetItemAtRow(object obj, int index)
    {
        ((GameObject)obj).GetComponent<LootPopupItemUI>().SetItem(rewards[index], index);
    }

    /// <summary>
    /// For example, with DailyRewardsMin 2 and DailyRewardsMax 5, days 3, 4 and 5 count and day 2
    /// does not.
    /// </summary>
    bool HasUnclaimedDay(int day)
    {
        return day > AETopMenu.self.Info.DailyRewardsMin && day <= AETopMenu.self.Info.DailyRewardsMax;
    }

    public void Show()
    {
        UnifiedRequest.Instance.AppendRequest(RequestMode.DailyRewards);
        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
        UnifiedRequest.Instance.Send((DBOutput data) =>
        {
            rewards.Clear();
            foreach (DailyReward reward in data.DailyRewards.rewards)
            {
                if (HasUnclaimedDay(reward.day))
                    rewards.AddRange(reward.rewards);
            }

            // The button follows the top menu's flag, not whether the filtered list is empty.
            bt_claim.enabled = AETopMenu.self.Info.HasUnclaimedDailyRewards;
            scrollView.ReloadData();
            scrollView.SetScrollPosition(0);
            pop.Show();
        });
    }

    void Dismiss()
    {
        pop.Hide();
    }

    void Claim()
    {
        // The button is disabled before sending, so a second tap cannot send another claim while
        // the first is waiting.
        bt_claim.enabled = false;

        UnifiedRequest.Instance.AppendRequest(RequestMode.DailyRewardsClaim);
        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
        UnifiedRequest.Instance.Send((DBOutput data) =>
        {
            InventoryItemInfoList received = data.DailyRewardsClaimed.rewards;

            // Setting Min to Max makes HasUnclaimedDay false for every day, so the next Show lists
            // nothing.
            AETopMenu.self.Info.DailyRewardsMin = AETopMenu.self.Info.DailyRewardsMax;
            Utils.InventoryItemsAdd(PlayerData.Inventory.items, received);
            AETopMenuGems.self.AddGems(received, true);
            NewEquipmentManager.Instance.AddEqupimentItems(received.ToArray());
            FastMenu.self.Refresh();

            pop.Hide();
            LootPopup.self.Show(received);
        });
    }
}
