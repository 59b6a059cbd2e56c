/*
 * Builds the top menu's notification rows (Ranking, Lottery, Mercenaries and Goblin Chest) from
 * tutorial progress and player data. A clicked row's action is mapped to a scene load or a popup.
 * UpdateItems grows the pool of row UIs by cloning the first one as needed, fills the first rows
 * in order and hides the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class AETopMenuNotifyHandler : MonoBehaviour
{
    /// <summary>
    /// Plain data for one row, passed to AETopMenuNotifyItemUI.SetItem: the action, an upper-cased
    /// localized title, an icon name, a count and the time left.
    /// </summary>
    public class Item
    {
        public AETopMenuNotifyItemUI.Action action;
        public string title;
        public string icon;
        public int count;
        public long timeLeft;

        public Item(AETopMenuNotifyItemUI.Action action, string title, string icon, int count, long timeLeft)
        {
            this.action = action;
            this.title = title;
            this.icon = icon;
            this.count = count;
            this.timeLeft = timeLeft;
        }
    }

    /// <summary>
    /// Row UIs. The list must hold at least one entry, because the first one is the template cloned
    /// for extra rows.
    /// </summary>
    public List<AETopMenuNotifyItemUI> items;

    const string texIcon0 = "a210";
    const string texIcon1 = "a211";
    const string texIcon2 = "a212";
    const string texIcon3 = "a213";

    public void UpdateItems()
    {
        List<Item> newItems = new List<Item>();

        // Ranking and Goblin Chest appear only once the tutorial has reached mercenary selection.
        // Before that, only Lottery and Mercenaries show.
        if (TutorialManager.Instance.CurrentStep >= TutorialManager.TutorialKey.BEGIN_MERCENARY_SELECT)
        {
            newItems.Add(new Item(AETopMenuNotifyItemUI.Action.Ranking, LocalLang.findTextWithStringId("rank").ToUpper(), texIcon0, 0, 0));
        }

        newItems.Add(new Item(AETopMenuNotifyItemUI.Action.Lottery, LocalLang.findTextWithStringId("city_room_lb_lottery").ToUpper(), texIcon2, AE.PlayerData.MapInfo.TotalLotteryKeysCount, 0));
        newItems.Add(new Item(AETopMenuNotifyItemUI.Action.Mercenaries, LocalLang.findTextWithStringId("city_room_lb_mercs").ToUpper(), texIcon1, 
            AE.PlayerData.StatusBarInfo.mercsCount, AE.PlayerData.StatusBarInfo.mercsTimeLeft));

        if (TutorialManager.Instance.CurrentStep >= TutorialManager.TutorialKey.BEGIN_MERCENARY_SELECT)
        {
            newItems.Add(new Item(AETopMenuNotifyItemUI.Action.GoblinChest, LocalLang.findTextWithStringId("lb_gc_title").ToUpper(), texIcon3, 0, 0));
        }

        while (newItems.Count > items.Count)
        {
            AETopMenuNotifyItemUI clone = Object.Instantiate<AETopMenuNotifyItemUI>(items[0]);
            clone.transform.parent = items[0].transform.parent;
            // Each clone sits 5.35 units below the first row for every row already present. For
            // example, the third row (count 2) lands 10.7 units down.
            clone.transform.localPosition = items[0].transform.localPosition + Vector3.down * 5.35f * items.Count;
            items.Add(clone);
        }

        for (int i = 0; i < items.Count; i++)
        {
            AETopMenuNotifyItemUI itemUI = items[i];

            // Rows beyond the data count are hidden rather than destroyed, so the pool only ever
            // grows.
            if (i < newItems.Count)
            {
                itemUI.gameObject.SetActive(true);
                itemUI.SetItem(newItems[i]);
            }
            else
            {
                itemUI.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lottery, Mercenaries and Tournament load scenes asynchronously by name, while Ranking opens
    /// the ranked player popup in place.
    /// </summary>
    public void ButtonClick(AETopMenuNotifyItemUI.Action action)
    {
        switch (action)
        {
            case AETopMenuNotifyItemUI.Action.Lottery: AE.Utils.LoadLevelAsync("Lottery"); break;
            case AETopMenuNotifyItemUI.Action.Mercenaries: AE.Utils.LoadLevelAsync("ShopUnits"); break;
            case AETopMenuNotifyItemUI.Action.Ranking: RankedPlayerPopup.self.Show(); break;
            case AETopMenuNotifyItemUI.Action.Tournament: AE.Utils.LoadLevelAsync("Tournament"); break;
        }
    }
}
