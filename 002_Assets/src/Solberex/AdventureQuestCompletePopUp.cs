using UnityEngine;
using TMPro;

/// The popup that closes a quest: the rewards the quest gave (ClaimRewards), the experience earned and what is
/// then left to the next level. A click on a reward shows it in full (AdventureQuestCompleteUIItem), a click on
/// the full item goes back to the list.
public class AdventureQuestCompletePopUp : MonoBehaviour
{
	public static AdventureQuestCompletePopUp self;

	public AEScrollViewHandler scrollView;
	public AdventureQuestCompleteUIItem fullItem;
	public TextMeshPro lb_exp_earn;
	public TextMeshPro lb_exp_to_next_lvl;

	public AEPopup pop { get; private set; }

	RequestDungeonClaimRewards.Data data;

	private void Awake()
	{
		self = this;
		pop = GetComponent<AEPopup>();
		scrollView.del_ItemsCount = ItemsCount;
		scrollView.del_SetItemAtRow = SetItemAtRow;
	}

	private void OnDestroy()
	{
		self = null;
	}

	int ItemsCount()
	{
		return data == null ? 0 : data.rewards.Count;
	}

	void SetItemAtRow(object obj, int index)
	{
		((GameObject)obj).GetComponent<AdventureQuestCompleteUIItem>().SetItem(data.rewards[index], index);
	}

	/// experience still missing to the next level once 'earned' is added to the player's
	static int ExpToNextLevel(int earned)
	{
		RequestStatusBarInfo.RequestStatusBarInfoResult info = AETopMenu.self.Info;
		int left = (int)info.GetCurrentLevelData().exp_max - info.experienceCurrent - earned;

		if (left < 0 && info.level < info.level_max)
			left += (int)info.playerLvlData.GetItemByLevel(info.level + 1).exp_max;

		return Mathf.Max(0, left);
	}

	public void Show(RequestDungeonClaimRewards.Data data)
	{
		this.data = data;

		scrollView.gameObject.SetActive(true);
		fullItem.gameObject.SetActive(false);
		lb_exp_earn.transform.parent.gameObject.SetActive(true);
		lb_exp_to_next_lvl.transform.parent.gameObject.SetActive(true);

		lb_exp_earn.text = data.earnedExp.ToString();
		lb_exp_to_next_lvl.text = ExpToNextLevel(data.earnedExp).ToString();

		scrollView.ReloadData();
		scrollView.SetScrollPosition(0);
		pop.Show();
	}

	public void Hide()
	{
		pop.Hide();
	}
}
