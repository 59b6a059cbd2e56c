/*
 * Displays one leaderboard entry and is used both for scroll rows and for the floating
 * current-player card. SetItem fills the labels, or hides the panel for a null item. A click asks
 * the popup for that player's squad and inventory, then opens the unit info screen with calculated
 * stats.
 */
using UnityEngine;
using AE;

public class RankedPlayerPopupItemUI : AE.Button {
    public TMPro.TextMeshPro lb_rank;
    public TMPro.TextMeshPro lb_name;
    public TMPro.TextMeshPro lb_level;
    public TMPro.TextMeshPro lb_nr;
    public GameObject panel;
    public tk2dSpriteVertexColor bg_name;
    public tk2dSprite icon;
    public tk2dSprite flag;
    public tk2dBaseSprite green;
    public MeshRenderer[] gold;
    public Material mat_multi;

    /// <summary>
    /// Record last passed to SetItem; null for the viewer's blank row.
    /// </summary>
    RankedPlayer item;
    protected override void OnClick() {
        base.OnClick();
        RankedPlayerPopup.self.GetPlayerInfo(item.pid, delegate(SquadInfo si)
        {
            // Equipment is applied to the squad's units before calcStats reads those units.
            Utils.SetUnitsEquipment(si.Squad.units, si.Inventory.items);
            AEUnitInfo.self.top_lb_title.text = LocalLang.findTextWithStringId("inv_lb_title") + " - " + item.name;
            AEUnitInfo.self.SetEquipItems(si.Inventory.items);
            AEUnitInfo.self.SetUnitsInfo
            (
                BattleHandlerGenerator.self.BattleCalc.calcStats(si.Squad.units, si.Squad.Actions)
            );
            AEUnitInfo.self.gameObject.SetActive(true);
        });
    }

    public void SetItem(RankedPlayer item, int index) {
        // A null item marks the viewer's own row in the list; its panel is hidden so the floating
        // card shows through.
        bool placeholder = item == null;
        this.item = item;
        if (placeholder == false) {
            panel.SetActive(true);
            lb_rank.text = item.rank.ToString();
            lb_name.text = item.name;
            lb_level.text = LocalLang.findTextWithStringId("pprofile_lb_lvl") + " " + item.level;
            // Rows are numbered from 1, so index 0 shows "1". The rank icon is chosen from the
            // player's level, not from the rank field.
            lb_nr.text = (index + 1).ToString();
            icon.SetSprite(Ranking.RankByLevel(item.level).icon);
            flag.SetSprite(item.countryCode);
            
            // The first three rows get a two-tone gradient on the name background; they share the
            // c2/c4 color and differ only in c1/c3. Other rows hide that background and show the
            // green one when present.
            switch (index) {
                case 0:
                    if(green != null)
                    {
                        green.gameObject.SetActive(false);
                    }
                    bg_name.GetComponent<MeshRenderer>().enabled = true;
                    bg_name.c1 = Mathg.ColorIntToFloat(178, 50, 6);
                    bg_name.c3 = Mathg.ColorIntToFloat(178, 50, 6);
                    bg_name.c2 = Mathg.ColorIntToFloat(97, 38, 8);
                    bg_name.c4 = Mathg.ColorIntToFloat(97, 38, 8);
                    bg_name.UpdateColors();
                    break;
                case 1:
                    if (green != null)
                    {
                        green.gameObject.SetActive(false);
                    }
                    bg_name.GetComponent<MeshRenderer>().enabled = true;
                    bg_name.c1 = Mathg.ColorIntToFloat(184, 96, 7);
                    bg_name.c3 = Mathg.ColorIntToFloat(184, 96, 7);
                    bg_name.c2 = Mathg.ColorIntToFloat(97, 38, 8);
                    bg_name.c4 = Mathg.ColorIntToFloat(97, 38, 8);
                    bg_name.UpdateColors();
                    break;
                case 2:
                    if (green != null)
                    {
                        green.gameObject.SetActive(false);
                    }
                    bg_name.GetComponent<MeshRenderer>().enabled = true;
                    bg_name.c1 = Mathg.ColorIntToFloat(186, 138, 4);
                    bg_name.c3 = Mathg.ColorIntToFloat(186, 138, 4);
                    bg_name.c2 = Mathg.ColorIntToFloat(97, 38, 8);
                    bg_name.c4 = Mathg.ColorIntToFloat(97, 38, 8);
                    bg_name.UpdateColors();
                    break;
                default:
                    bg_name.GetComponent<MeshRenderer>().enabled = false;
                    if (green != null)
                    {
                        green.gameObject.SetActive(true);
                    }
                    break;
            }

            // Each gold renderer gets the shared mat_multi material.
            if (gold.Length > 0) {
                for (int i = 0; i < gold.Length; i++) {
                    gold[i].sharedMaterial = mat_multi;
                }
            }
        }
        else {
            panel.SetActive(false);
        }
    }
}
