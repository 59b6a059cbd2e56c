/*
 * One player row in the tournament popup, also used as the pinned current-player row. SetItem
 * hides the panel for null, otherwise fills rank, name, level, position and rank icon and styles
 * the name background by position. A click fetches the player's squad and opens the unit info
 * panel with it.
 */
using UnityEngine;

public class TournamentPopupPlayerUI : AE.Button
{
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
	
	private TournamentPlayer item;
	
	protected override void OnClick()
	{
		base.OnClick();
		
		// GetPlayerInfo answers from the cached SquadInfo or requests it, and the stats shown are
		// computed from the squad's units and actions.
		SceneTournament.self.GetPlayerInfo(item.pid, (SquadInfo si) => {
			AEUnitInfo.self.top_lb_title.text = LocalLang.findTextWithStringId("inv_lb_title") + " - " + item.PlayerName;
			AEUnitInfo.self.SetEquipItems(si.Inventory.items);
			AEUnitInfo.self.SetUnitsInfo(BattleHandlerGenerator.self.BattleCalc.calcStats(si.Squad.units, si.Squad.Actions), 0);
			AEUnitInfo.self.gameObject.SetActive(true);
		});
	}
	
	public void SetItem(TournamentPlayer item, int index) {
		bool isActive = item != null;
		
		this.item = item;
		
		if (isActive) {
			panel.SetActive(true);
			
			lb_rank.text = item.Rank.ToString();
			lb_name.text = item.PlayerName;
			lb_level.text = LocalLang.findTextWithStringId("pprofile_lb_lvl") + " " + item.PlayerLevel;
			// The displayed position is one-based, so index 0 shows 1.
			lb_nr.text = (index + 1).ToString();

			icon.SetSprite(Ranking.RankByLevel(item.PlayerLevel).icon);

			// The first three positions get their own gradient on the name background and hide the
			// green marker. Later positions hide the background and show green when it is
			// assigned.
			switch (index) {
				case 0:
					if (green != null) {
						green.gameObject.SetActive(false);
					}

					bg_name.GetComponent<MeshRenderer>().enabled = true;
					bg_name.c1 = AE.Mathg.ColorIntToFloat(178, 50, 006);
					bg_name.c3 = AE.Mathg.ColorIntToFloat(178, 50, 006);
					bg_name.c2 = AE.Mathg.ColorIntToFloat(097, 38, 008);
					bg_name.c4 = AE.Mathg.ColorIntToFloat(097, 38, 008);
					bg_name.UpdateColors ();
				break;

				case 1:
					if (green != null) {
						green.gameObject.SetActive(false);
					}

					bg_name.GetComponent<MeshRenderer>().enabled = true;
					bg_name.c1 = AE.Mathg.ColorIntToFloat(184, 096, 007);
					bg_name.c3 = AE.Mathg.ColorIntToFloat(184, 096, 007);
					bg_name.c2 = AE.Mathg.ColorIntToFloat(097, 38, 008);
					bg_name.c4 = AE.Mathg.ColorIntToFloat(097, 38, 008);
					bg_name.UpdateColors ();
				break;

				case 2:
					if (green != null) {
						green.gameObject.SetActive(false);
					}

					bg_name.GetComponent<MeshRenderer>().enabled = true;
					bg_name.c1 = AE.Mathg.ColorIntToFloat(186, 138, 004);
					bg_name.c3 = AE.Mathg.ColorIntToFloat(186, 138, 004);
					bg_name.c2 = AE.Mathg.ColorIntToFloat(097, 38, 008);
					bg_name.c4 = AE.Mathg.ColorIntToFloat(097, 38, 008);
					bg_name.UpdateColors ();
				break;

				default:
					bg_name.GetComponent<MeshRenderer>().enabled = false;
					if (green != null) {
						green.gameObject.SetActive(true);
					}
				break;
			}

			// Each gold renderer is given mat_multi as its shared material rather than a
			// per-renderer instance.
			if (gold.Length > 0) {
				for (int i = 0; i < gold.Length; i++) {
					gold[i].sharedMaterial = mat_multi;
				}
			}
		} else {
			panel.SetActive(false);
		}
	}
}
