/*
 * Runs the temple chamber, where the player spends gems on squad-wide effects. Enter spawns the
 * temple animation, hooks popup-hide handlers and a leave callback, then requests player data (and
 * the temple catalogue only once, kept in static dataTemple). When the data arrives it computes
 * squad stats, clones item rows and refreshes prices. Apply on a TempleItemUI checks cost and
 * gems, and ApplySkillOnSquad adds the effect to party.Actions, plays overlays and then shows the
 * applied popup. Closing that popup records the service, deducts gems locally and re-prices.
 * Leaving sends all used services and updated unit stats in one request.
 */
using UnityEngine;
using System.Collections.Generic;
using Saga;
using Saga.Common;
using AE;
using TMPro;

public class SceneTemple : Chamber
{
    /// <summary>
    /// Row UIs. items[0] serves as the clone template, and Refresh binds the first four rows.
    /// </summary>
    public List<TempleItemUI> items;
	public Camera camTempleAnim;
    public GameObject free_use;

	[HideInInspector]
	public bool tutorialHighBuffVitApply = false;

	private TempleAnimation tanim;
	private BattleSlots battleSlots;
	private RequestPlayerParty.PlayerPartyResult party;
	private TempleDataItem selectedItem = null;
    /// <summary>
    /// De-duplicated ids of services used during this visit. If the list is non-empty, the leave
    /// callback sends an update.
    /// </summary>
    private List<string> usedServices = new List<string>();

	public static SceneTemple self;

    /// <summary>
    /// Static catalogue, so prices written by Refresh persist across visits. Order matters: entry 0
    /// supplies the resurrect icon, and entry 2 supplies the resurrect popup title and text. The
    /// first entry is created with commingSoon true.
    /// </summary>
    static public readonly TempleDataItem[] dataItems = 
	{
        new TempleDataItem("team_ressurect", "txt_tmpl_s03_nam", "txt_tmpl_s03_desc", null, null, "a131", 0, true, TempleItemUI.Type.Resurrect),
        new TempleDataItem("temple_exp_buff", "txt_skl_tmpl_exp_nam", "txt_skl_tmpl_exp_desc", "txt_skl_tmpl_exp_popup_nam", "txt_skl_tmpl_exp_popup_desc", "a130", 0, false, TempleItemUI.Type.ExpBuff),
        new TempleDataItem("temple_remove_debuff", "txt_tmpl_s02_nam", "txt_tmpl_s02_desc", "txt_tmpl_cure_done_nam", "txt_tmpl_cure_done_desc", "a129", 200, false, TempleItemUI.Type.Clear),
        new TempleDataItem("temple_add_buff_strong", "txt_tmpl_s04_nam", "txt_tmpl_s04_desc", null, null, "a128", 0, false, TempleItemUI.Type.BuffHigh)
	};

    /// <summary>
    /// Catalogue and pricing cached across scene visits. It is only requested while it is still
    /// null.
    /// </summary>
    public static RequestTempleItems.Data dataTemple = null;

    protected override void Awake()
    {
        base.Awake();
        self = this;
    }

    protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
    {
		base.OnDestroy();
		self = null;
	}

	protected override void Enter()
    {
        usedServices.Clear();

        // Loads the temple_animation prefab from Resources and parents it to camTempleAnim at a
        // fixed local offset.
        tanim = (GameObject.Instantiate(Resources.Load("temple_animation") as GameObject) as GameObject).GetComponent<TempleAnimation>();
		tanim.transform.parent = camTempleAnim.transform;
		tanim.transform.localPosition = new Vector3(0, -20.48f, -8);

		// The update request carries stats recomputed from party.units and party.Actions, so any
		// buffs applied in this visit are included. The last level is loaded whether or not
		// anything was sent.
		AETopMenu.OnLeaveSceneDelegated = (() => {
            if (usedServices.Count > 0)
            {
                UnifiedRequest.Instance.AppendRequest(RequestMode.TempleUpdateUnits);
                UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
                UnifiedRequest.Instance.AppendInputField(InputParam.TempleUnits, RequestTempleUpdateUnitStats.CreateNotifyBattleUnitDataList(BattleHandlerGenerator.self.BattleCalc.calcStats(party.units, party.Actions)));
                UnifiedRequest.Instance.AppendInputField(InputParam.PlayerEffects, party.Actions);
                UnifiedRequest.Instance.AppendInputField(InputParam.TempleServices, string.Join(",", usedServices.ToArray()));
            }

			Utils.LoadLastLevel();
            return;
        });

        // Hiding the premium popup re-prices the rows from dataTemple.
        BuyPremiumPopUp.Instance.Popup.OnDidHide += Refresh;
        TemplePopupEffectApplied.self.Popup.OnDidHide += pop_temple_effects_applied_on_did_hide;
        
        AETopMenu.self.RequestData((AE.voidEmpty finilize) =>
        {
			// The catalogue request is added only on the first visit, but the PlayerID field is
			// always appended.
			if (dataTemple == null)
            {
	            UnifiedRequest.Instance.AppendRequest(RequestMode.TempleItems);
			}

            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			UnifiedRequest.Instance.Send((DBOutput data) =>
            {
                party = PlayerData.Squad;
                battleSlots = BattleHandlerGenerator.self.BattleCalc.calcStats(party.units, party.Actions);
				if (dataTemple == null)
                {
					dataTemple = data.TempleItems;
				}

				// Clones items[0] until there is one row per catalogue entry, each placed 7.8
				// units lower per existing row. With one row, the clones land at offsets 7.8, 15.6
				// and 23.4.
				while (items.Count < dataItems.Length)
				{
					TempleItemUI clone = (UnityEngine.GameObject.Instantiate(items[0]) as TempleItemUI);
					clone.transform.parent = items[0].transform.parent;
					clone.transform.localPosition = items[0].transform.localPosition + (Vector3.down * (items.Count * 7.8f));
					items.Add(clone);
				}

				// finilize and base.Enter run only after the response is handled and the rows are
				// priced.
				Refresh();
				finilize();

                base.Enter();
            });
        });
    }
    
	protected override void Exit()
	{
		GameObject.Destroy(tanim.gameObject);
        BuyPremiumPopUp.Instance.Popup.OnDidHide -= Refresh;
        TemplePopupEffectApplied.self.Popup.OnDidHide -= pop_temple_effects_applied_on_did_hide;
        base.Exit();
	}

	/// <summary>
	/// Picks and applies an effect for the given type, plays its overlays and schedules the result
	/// popup. Gems are not deducted here; that happens when the popup closes, using selectedItem.
	/// Resurrect sets no buff and fills the popup text directly from catalogue entries.
	/// </summary>
	public void ApplySkillOnSquad(TempleDataItem item, TempleItemUI.Type type)
    {
        selectedItem = item;
		SkillInfo buff = null;
		bool strong = false;

		switch (type)
		{
			case TempleItemUI.Type.BuffHigh:
				AESoundManager.Instance.PlaySFX("temple_blessing_premium");
				// Random.Range with ints excludes the upper bound, so the pick is an index from 0
				// to Count-1.
				buff = (tutorialHighBuffVitApply ? dataTemple.skills_high.Find(obj => obj.SkillID.Equals("skl_tmpl_strong_extra_vit")) : dataTemple.skills_high[Random.Range(0, dataTemple.skills_high.Count)]);
				BattleStatsCalculator.applyPlayerEffects(party.Actions, buff);
				tutorialHighBuffVitApply = false;
			    GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", "temple_add_buff_strong", item.cost);
			    GA.FirstPurchaseForGemsAndAfterGemsPurchase("temple_add_buff_strong", item.cost);
                strong = true;
				break;
			case TempleItemUI.Type.ExpBuff:
				AESoundManager.Instance.PlaySFX("temple_blessing");
				buff = dataTemple.skills_exp;
				BattleStatsCalculator.applyPlayerEffects(party.Actions, buff);
                GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", "temple_exp_buff", item.cost);
                GA.FirstPurchaseForGemsAndAfterGemsPurchase("temple_exp_buff", item.cost);
				break;
			case TempleItemUI.Type.Clear:
				AESoundManager.Instance.PlaySFX("temple_remove_curse");
				tanim.anim_cure.gameObject.SetActive(true);
				tanim.anim_cure.AnimationName = "animation";
				// Clear removes debuffs from the units and also adds skills_trap_imm as a player
				// effect.
				BattleStatsCalculator.applyPlayerRemoveDebuffs(party.units);
                buff = dataTemple.skills_trap_imm;
                BattleStatsCalculator.applyPlayerEffects(party.Actions, buff);
                GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", "temple_remove_debuffs", item.cost);
                GA.FirstPurchaseForGemsAndAfterGemsPurchase("temple_remove_debuffs", item.cost);
				break;
			case TempleItemUI.Type.Resurrect:
				AESoundManager.Instance.PlaySFX("temple_ressurect");
				tanim.anim_heal.gameObject.SetActive(true);
				tanim.anim_heal.AnimationName = "animation";
				TemplePopupEffectApplied.self.icon.sprite = ResourcesLoader.Load<Sprite>(dataItems[0].icon, ResourcesLoaderType.TempleIcons);
				TemplePopupEffectApplied.self.lb_title.text = LocalLang.findTextWithStringId(dataItems[2].namePop);
				TemplePopupEffectApplied.self.lb_desc.text = LocalLang.findTextWithStringId(dataItems[2].descPop);
                GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", "temple_ressurect", item.cost);
                GA.FirstPurchaseForGemsAndAfterGemsPurchase("temple_ressurect", item.cost);
                break;
		}

        Utils.print("buff : " + buff);

        // A strong buff plays the all-stats overlay. Otherwise the overlay depends on the buff's
        // main stat, and stats not listed get no extra overlay. The buff's name and text overwrite
        // the popup.
        if (buff != null)
        {
            if (strong)
            {
				tanim.anim_stats_all.gameObject.SetActive(true);
				tanim.anim_stats_all.AnimationName = "animation";
			}
            else
            {
                switch (buff.mainAction.Stats)
                {
                    case SkillStats.HP:
                        tanim.anim_vit.gameObject.SetActive(true);
                        tanim.anim_vit.AnimationName = "animation";
                        break;
                    case SkillStats.PhysicalDmg:
                    case SkillStats.PhysicalDmgPercent:
                        tanim.anim_str.gameObject.SetActive(true);
                        tanim.anim_str.AnimationName = "animation";
                        break;
                    case SkillStats.Speed:
                        tanim.anim_dex.gameObject.SetActive(true);
                        tanim.anim_dex.AnimationName = "animation";
                        break;
                    case SkillStats.MagicAbility:
                        tanim.anim_int.gameObject.SetActive(true);
                        tanim.anim_int.AnimationName = "animation";
                        break;
                }
            }

			TemplePopupEffectApplied.self.icon.sprite = SpriteManager.findManagerByNameOrAdd("skills").findSpriteByName(buff.Icon);
			TemplePopupEffectApplied.self.lb_title.text = LocalLang.findTextWithStringId(buff.Name);
			TemplePopupEffectApplied.self.lb_desc.text = LocalLang.findTextWithStringId(buff.Description);
		}

		tanim.anim.gameObject.SetActive(true);
		tanim.anim.AnimationName = "animation";
		
		// Runs once the main animation's current track-0 clip has had time to finish. It hides
		// every overlay still active, using the captured buff and strong values to find the stat
		// overlay, and then shows the applied popup.
		TweenEngine.Instance.InvokeDelayed(() =>
		{
			if (tanim.anim_cure != null && tanim.anim_cure.gameObject.activeSelf)
			{
				tanim.anim_cure.AnimationName = string.Empty;
				tanim.anim_cure.gameObject.SetActive(false);
			}

			if (tanim.anim_heal != null && tanim.anim_heal.gameObject.activeSelf)
			{
				tanim.anim_heal.AnimationName = string.Empty;
				tanim.anim_heal.gameObject.SetActive(false);
			}

            if (buff != null)
            {
				if (strong)
				{
					tanim.anim_stats_all.AnimationName = string.Empty;
					tanim.anim_stats_all.gameObject.SetActive(false);
				}
                else
                {
					switch (buff.mainAction.Stats)
					{
						case SkillStats.HP:
							tanim.anim_vit.AnimationName = string.Empty;
							tanim.anim_vit.gameObject.SetActive(false); ;
							break;
						case SkillStats.PhysicalDmg:
						case SkillStats.PhysicalDmgPercent:
							tanim.anim_str.AnimationName = string.Empty;
							tanim.anim_str.gameObject.SetActive(false);
							break;
						case SkillStats.Speed:
							tanim.anim_dex.AnimationName = string.Empty;
							tanim.anim_dex.gameObject.SetActive(false);
							break;
						case SkillStats.MagicAbility:
							tanim.anim_int.AnimationName = string.Empty;
							tanim.anim_int.gameObject.SetActive(false);
							break;
					}
				}
            }

			tanim.anim.AnimationName = string.Empty;
			tanim.anim.gameObject.SetActive(false);
			TemplePopupEffectApplied.self.Show();
			
			return false;

		}, tanim.anim.state.GetCurrent(0).Animation.Duration);
    }

	public void ButtonClick(TempleButton.Action action)
	{
		switch (action)
		{
			case TempleButton.Action.DismissAppliedPopup:
				TemplePopupEffectApplied.self.Hide();
				break;
		}
	}

    /// <summary>
    /// Each server cost entry prices the catalogue item with the same id: its gem cost, or 0 while
    /// the free use is available. Items with no entry keep their previous cost. For example, with
    /// free true every matched item costs 0 and its button shows the free label.
    /// </summary>
    public void Refresh()
    {
        for (int j = 0; j < dataTemple.lcost.Count; j++)
        {
            for (int i = 0; i < dataItems.Length; i++)
            {
                if(dataTemple.lcost[j].id.Equals(dataItems[i].id))
                {
                    dataItems[i].cost = dataTemple.free ? 0 : dataTemple.lcost[j].gems;
                }
            }
        }
        free_use.SetActive(dataTemple.free);
         
        // The fixed 4 matches the catalogue length.
        for (int i = 0; i < 4; i++)
        {
            items[i].SetData(dataItems[i]);
        }
    }

    /// <summary>
    /// Runs after the applied popup closes. It records the service once, deducts the cost from the
    /// shown gem count, and consumes the free use before re-pricing. Because of that order, Refresh
    /// restores real prices.
    /// </summary>
    void pop_temple_effects_applied_on_did_hide()
    {
        AESoundManager.Instance.PlaySFX("buy_with_gems");
        if(!usedServices.Contains(selectedItem.id))
            usedServices.Add(selectedItem.id);

        AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems - selectedItem.cost, true);
        if(dataTemple.free)
            dataTemple.free = false;
        Refresh();
    }
}

/// <summary>
/// Plain record for one temple service. The constructor takes desc before namePop, which differs
/// from the field order.
/// </summary>
public class TempleDataItem
{
    public string id;
    public string name;
	public string namePop;
    public string desc;
	public string descPop;
    public string icon;
    public int cost;
    public bool commingSoon;
    public TempleItemUI.Type type;

    public TempleDataItem(string id, string name, string desc, string namePop, string descPop, string icon, int cost, bool commingSoon, TempleItemUI.Type type)
    {
        this.id = id;
        this.name = name;
        this.desc = desc;
		this.namePop = namePop;
		this.descPop = descPop;
        this.icon = icon;
        this.cost = cost;
        this.commingSoon = commingSoon;
        this.type = type;
    }
}

/// <summary>
/// Holder for the temple's Spine overlays. Start hides three of them and deactivates the whole
/// object.
/// </summary>
public class TempleAnimation : MonoBehaviour
{
	public SkeletonAnimation anim;
	public SkeletonAnimation anim_heal;
	public SkeletonAnimation anim_cure;
	public SkeletonAnimation anim_vit;
	public SkeletonAnimation anim_str;
	public SkeletonAnimation anim_dex;
	public SkeletonAnimation anim_int;
    public SkeletonAnimation anim_stats_all;

    private void Start()
    {
		anim_cure.gameObject.SetActive(false);
		anim_str.gameObject.SetActive(false);
        anim_stats_all.gameObject.SetActive(false);

        gameObject.SetActive(false);
	}
}

public class TempleButton : Button
{
	public enum Action
	{
		DismissAppliedPopup
	}

	public Action action;
	public tk2dBaseSprite glow;

	/// <summary>
	/// Registry searched by FindByAction, which returns the first button with that action.
	/// </summary>
	private static List<TempleButton> items = new List<TempleButton>();

	public static TempleButton FindByAction(Action action)
    {
		return items.Find(obj => obj.action == action);
	}

	protected override void Awake()
    {
		base.Awake();

		items.Add(this);

		if (glow != null)
		{
			glow.gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy()
    {
		base.OnDestroy();

		items.Remove(this);
	}

	protected override void OnClick()
    {
		base.OnClick();
		SceneTemple.self.ButtonClick(action);
	}
}

/// <summary>
/// One catalogue row. SetData shows the icon, texts and price, and ButtonClick gates the purchase.
/// </summary>
public class TempleItemUI : MonoBehaviour
{
    public enum Type
    {
        Resurrect,
        Clear,
        ExpBuff,
        BuffHigh
    }

    private TempleDataItem item = null;
    public SpriteRenderer icon;
    public TextMeshPro lb_title;
	public TextMeshPro lb_desc;
	public TextMeshPro lb_price;
    public TextMeshPro lb_bt_apply;
    public tk2dSprite icon_price;
    public GameObject buy_block;
    public Button bt_apply;
    public GameObject lb_comming_soon;
    
    public void SetData(TempleDataItem item)
    {
        this.item = item;
        icon.sprite = ResourcesLoader.Load<Sprite>(item.icon, ResourcesLoaderType.TempleIcons);
        lb_title.text = LocalLang.findTextWithStringId(item.name);
        lb_desc.text = LocalLang.findTextWithStringId(item.desc);
        lb_price.text = item.cost.ToString();

        // A zero cost shows the free label instead of the apply label.
        lb_bt_apply.text = LocalLang.findTextWithStringId(item.cost == 0 ? "txt_id_free" : "tmpl_bt_apply");

        buy_block.SetActive(!item.commingSoon);
        lb_comming_soon.SetActive(item.commingSoon);
    }

    public void ButtonClick(TempleItemUIButton.Action action)
    {
        switch (action)
        {
            case TempleItemUIButton.Action.Apply:
                
                // Zero-cost items apply immediately after a balance check. Priced items ask for
                // confirmation first and check the balance again at that moment.
                if(item.cost == 0 )
                {
                    if(item.cost <= AETopMenuGems.self.Gems)
                    {
                        SceneTemple.self.ApplySkillOnSquad(item, item.type);
                    }
                    else
                    {
                        AENoFunds.self.Show(AENoFunds.Mode.Gems);
                    }
                }
                else
                {
                    PurchaseConfirmPopup.self.Show(PurchaseConfirmPopup.Currency.Gems, item.cost.ToString(), delegate(bool b)
                    {
                        if (b)
                        {
                            if(item.cost <= AETopMenuGems.self.Gems)
                            {
                                SceneTemple.self.ApplySkillOnSquad(item, item.type);
                            }
                            else
                            {
                                AENoFunds.self.Show(AENoFunds.Mode.Gems);
                            }
                        }
                    });
                }
                
                break;
        }
    }
}

public class TempleItemUIButton : Button
{
	public enum Action
    {
		Apply
	}

	public Action action;
	public TempleItemUI itemUI;
	public tk2dBaseSprite glow;

	protected override void Awake()
    {
		base.Awake();
		// glow is used without a null check here, so it must be assigned on every instance.
		glow.gameObject.SetActive(false);
	}

	protected override void OnClick()
    {
		base.OnClick();
		itemUI.ButtonClick(action);
	}
}
