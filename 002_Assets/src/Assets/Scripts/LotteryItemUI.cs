/*
 * Fills one chest entry of the lottery list from a SceneLottery.Chest and handles its buttons.
 * SetData sets the icon, title, stacked description lines and key price, and chooses between the
 * buy and open buttons. Outside debug builds it also locks the buttons behind the chest's minimum
 * level. ButtonClick, called by LotteryItemUIButton, opens the chest when the player holds a
 * matching key and otherwise shows a purchase or no-keys popup.
 */
using UnityEngine;

using Saga.Common;

/// <summary>
/// Lottery item UI.
/// </summary>
public class LotteryItemUI : MonoBehaviour
{
	#region UI Parts
	
	public tk2dBaseSprite icon;
	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro[] lb_desc;

	public tk2dSprite icon_key;
	public TMPro.TextMeshPro bt_txt_count;
	
	public AE.Button bt_apply;
	public AE.Button bt_buy;
	public GameObject bts;

	public TMPro.TextMeshPro lb_lvl_req;
	
	#endregion UI Parts
	
	SceneLottery.Chest item;
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	public void SetData(SceneLottery.Chest item)
	{
		this.item = item;
		
		icon.SetSprite(item.icon);
		lb_title.text = LocalLang.findTextWithStringId(item.title);

		// Shows one label per description string and hides the rest; strings beyond the number of
		// labels are not shown.
		for (int i = 0; i < lb_desc.Length; i++)
		{
			if (i < item.desc.Length)
			{
				lb_desc[i].gameObject.SetActive(true);
				lb_desc[i].text = LocalLang.findTextWithStringId(item.desc[i]);
				// The mesh is rebuilt now so the bounds read for the next line reflect this text.
				lb_desc[i].ForceMeshUpdate();
				if (i > 0)
				{
					// Each line sits below the previous one by that line's height plus a 0.1 gap;
					// a previous line with extents.y 0.5 moves the next one down by 1.1.
					Vector3 pos = lb_desc[i - 1].transform.localPosition;
					pos.y -= AE.Utils.GetGameObjectBounds(lb_desc[i - 1].transform).extents.y * 2.0f + 0.1f;
					lb_desc[i].transform.localPosition = pos;
				}
			}
			else
			{
				lb_desc[i].gameObject.SetActive(false);
			}
		}

		bt_txt_count.text = "x" + item.price;
		icon_key.SetSprite(SceneLottery.KeyIcon(item.type));

		// With buying allowed, the buy button replaces the open button only when the player holds
		// no matching key.
		if (item.btBuyVisible)
		{
			int itemCount = SceneLottery.self.Data.userKeys.Find(obj => obj.misc.miscItemAttribute == (int)item.type).itemCount;
			bt_buy.gameObject.SetActive(itemCount == 0);
			bt_apply.gameObject.SetActive(!(itemCount == 0));
		}
		else
		{
			bt_buy.gameObject.SetActive(false);
			bt_apply.gameObject.SetActive(true);
		}

		// Debug builds skip the level gate.
		bts.SetActive(Debug.isDebugBuild ? true : (AE.PlayerData.HighestUnitLevel() >= item.minLvl));

		lb_lvl_req.gameObject.SetActive(Debug.isDebugBuild ? false : (AE.PlayerData.HighestUnitLevel() < item.minLvl));
		lb_lvl_req.text = AE.Utils.ReplaceStrings(LocalLang.findTextWithStringId("lbr_lb_lvl_block"), item.minLvl.ToString());
	}
	
	/// <summary>
	/// Raises the button click event.
	/// </summary>
	public void ButtonClick(LotteryItemUIButton.Action action)
	{
		switch (action)
		{
			case LotteryItemUIButton.Action.OpenChest:
				if (SceneLottery.self.Data.userKeys.Find(obj => obj.misc.miscItemAttribute == (int)item.type).itemCount > 0)
				{
					SceneLottery.self.OpenChest(item.type);
				}
				else
				{
					// Diamond keys go to the funds popup; the other tiers fill the no-keys popup
					// with tier-specific text and show it.
					if (item.type == MiscItemKeyType.DiamondKey)
					{
						AENoFunds.self.Show(AENoFunds.Mode.Keys);
					}
					else
					{
						SceneLottery.self.lb_no_keys_title.text = LocalLang.findTextWithStringId("pop_ltr_no_keys_title1");
						switch (item.type)
						{
							case MiscItemKeyType.BronzeKey:
								SceneLottery.self.lb_no_keys_desc.text = LocalLang.findTextWithStringId("pop_ltr_no_keys_desc1");
								break;
							case MiscItemKeyType.SilverKey:
								SceneLottery.self.lb_no_keys_desc.text = LocalLang.findTextWithStringId("pop_ltr_no_keys_desc2");
								break;
							case MiscItemKeyType.GoldKey:
								SceneLottery.self.lb_no_keys_desc.text = LocalLang.findTextWithStringId("pop_ltr_no_keys_desc3");
								break;
						}

						AEPopup.GetPopUpByID("lottery_no_keys").Show();
					}
				}
				break;
			
			case LotteryItemUIButton.Action.BuyMore:
				BuyPremiumPopUp.Instance.Show(BuyPremiumPopUp.Mode.Keys);
				break;
		}
	}
}
