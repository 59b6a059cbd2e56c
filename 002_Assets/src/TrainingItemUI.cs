/*
 * Draws one scroll-view row for a unit: portrait, tier, race, class, level, XP bar and either an
 * upgrade cost or an info message. The state comes from SceneTraining.GetUnitState, which also
 * caches the cost and the full-XP value here. An upgrade click checks the gems, hooks
 * bar-animation handlers and opens the "level_up" popup. The scene then calls AnimateProgress, and
 * when the fill ends on_progress_end unhooks the handlers and calls UpgradeSelectedUnit.
 */
using UnityEngine;
using TMPro;
using AE;

public class TrainingItemUI : MonoBehaviour
{
	public UnitInfo unit { get; private set; }

	public SpriteRenderer icon;
	public SpriteRenderer tier;
	public TextMeshPro unitName;
	public TextMeshPro unitRace;
	public TextMeshPro unitClass;
	public TextMeshPro unitLevel;
	public TextMeshPro unitXPCur;
	public TextMeshPro unitXPMax;
	public TextMeshPro lb_info_upgrade;
	public AEProgressBar xpBar;
	public Color c_race_class1;
	public Color c_race_class2;

	public Button bt_upgrade;
	public GameObject block_buy;
	public TextMeshPro lb_cost;

	public ParticleSystem ps_trail;

	public GameObject inSquad;

	/// <summary>
	/// One duration shared by the bar fill, the label count-up and the delayed level-up sound.
	/// </summary>
	private readonly float animTime = .5f;

   	/// <summary>
   	/// Cached by SetUnit; costGems is reused when the upgrade button is clicked.
   	/// </summary>
   	private int index;
	private int missMoneyCount;
	private int costGems;
	private float expFull;

	private void Awake ()
	{
		icon.sprite = null;
		xpBar.Progress = 0f;
		ps_trail.Stop();
	}
	/// <summary>
	/// Removes the three handlers added in OnButtonClick so later fills don't fire them. It also
	/// re-enables the input that train_on_hide disabled and pulses the level label.
	/// </summary>
	private void on_progress_end () {
		xpBar.del_OnEndAnimProgress -= on_progress_end;
		xpBar.del_OnStartAnimProgress -= ps_trail.Play;
		xpBar.del_OnEndAnimProgress -= ps_trail.Stop;
		R.InputEnabled = true;
		Tween.Create(unitLevel.transform, TweenParam.Scale, 0.2f)
			.RangeEnd(Vector3.one * 1.5f)
			.WrapMode(TweenWrapMode.PingPongOnce)
			.Start();
		Tween.Create(unitLevel.transform, TweenParam.TextMeshProColor, 0.2f)
			.RangeEnd( Mathg.ColorIntToFloat(45, 211, 255) )
			.WrapMode(TweenWrapMode.PingPongOnce)
			.Start();
		SceneTraining.self.UpgradeSelectedUnit();
	}
	public void Refresh()
	{
		SetUnit(unit, index);
	}
	public void SetUnit(UnitInfo unit, int index)
	{
		this.unit = unit;
		this.index = index;

		icon.sprite = ResourcesLoader.Load<Sprite>(unit.Skin, ResourcesLoaderType.ThumbCharacters);

		SpriteSplit temp = new SpriteSplit();
		SpriteManager.findManagerByNameOrAdd("tiers")
			.findSpriteAndMaskByName("tier_" + (int)unit.Tier, out temp.rgb, out temp.a);

		Utils.SetSplitSprite(tier, temp);

		unitName.text = LocalLang.findTextWithStringId(unit.Name);

		// Rich-text colour tags: the caption uses c_race_class1 and the value uses c_race_class2.
		unitRace.text = "<"+Utils.ColorToHex(c_race_class1)+">"+LocalLang.findTextWithStringId("squad_race")+"</color>  <"+Utils.ColorToHex(c_race_class2)+">"+R.UnitRaceLocString[unit.Race]+"</color>";

		unitClass.text = "<"+Utils.ColorToHex(c_race_class1)+">"+LocalLang.findTextWithStringId("squad_class")+"</color>  <"+Utils.ColorToHex(c_race_class2)+">"+R.UnitClassLocString[unit.Class]+"</color>";

		unitLevel.text = unit.Level.ToString();

		// The in-squad marker matches the squad's units by CharacterID.
		inSquad.SetActive(PlayerData.Squad.units.Find((UnitInfo ui) => unit.CharacterID.Equals(ui.CharacterID)) != null);

		float fraction;
		var expState = SceneTraining.GetUnitState(unit, out missMoneyCount, out costGems, out fraction, out expFull);

		unitXPCur.text = unit.Experience.ToString();
		// The mesh is rebuilt so the bounds used below match the new text.
		unitXPCur.ForceMeshUpdate();
		unitXPMax.text = "/" + ((int)expFull).ToString();
		unitXPMax.ForceMeshUpdate();

		var pos = unitXPCur.transform.position;
		// Puts the current-XP label left of the max label by that label's full width (extents ×
		// 2). For example, the max label at x 2 with extents 0.3 gives x 1.4.
		pos.x = unitXPMax.transform.position.x-Utils.GetGameObjectBounds(unitXPMax.transform).extents.x*2f;
		unitXPCur.transform.position = pos;
		xpBar.Progress = fraction;
		// Upgradeable and NoMoney show the cost block; the two capped states show a message from
		// R.unitLevelUpStateString.
		if (expState == UnitLevelUpState.Upgradeable || expState == UnitLevelUpState.NoMoney) {
			lb_cost.text = costGems.ToString();
			block_buy.SetActive( true );
			lb_info_upgrade.gameObject.SetActive( false );
		}
		else if (expState == UnitLevelUpState.UnitEqualPlayerLevel || expState == UnitLevelUpState.LevelMaxed)
		{
			block_buy.SetActive( false );
			lb_info_upgrade.gameObject.SetActive( true );
			lb_info_upgrade.text = expState == UnitLevelUpState.NoMoney ? Utils.ReplaceStrings( R.unitLevelUpStateString[expState], missMoneyCount.ToString() ) : R.unitLevelUpStateString[expState];
		}
	}

	public void AnimateProgress ()
	{
		AESoundManager.Instance.PlaySFX("exp_bar_fill");
		// The level-up sound fires as the fill finishes, and the label count-up ends 0.05 s before
		// the bar does.
		TweenEngine.Instance.InvokeDelayed(() => {
			AESoundManager.Instance.PlaySFX("level_up");
			return false;
		}, animTime);
		xpBar.AnimateProgress(1f, animTime);
		Utils.AnimateLabelNumberText(unitXPCur, unit.Experience, (int)expFull, animTime - 0.05f);
	}

	public void OnButtonClick (TrainingItemUIButton.Action action)
	{
		switch (action) {
		case TrainingItemUIButton.Action.UnitInfo:
			SceneTraining.self.ToogleUnitInfoVisible(true, index);
			break;
		case TrainingItemUIButton.Action.UnitUpgrade:
			// The gem check is repeated here, since the balance may have changed since the last
			// SetUnit.
			if (costGems <= AETopMenuGems.self.Gems) {
				xpBar.del_OnEndAnimProgress += on_progress_end;
				xpBar.del_OnStartAnimProgress += ps_trail.Play;
				xpBar.del_OnEndAnimProgress += ps_trail.Stop;
				// The selection and cost go to the scene's statics because the popup's Yes is
				// handled by SceneTraining.
				SceneTraining.currentSelectedSlot = this;
				SceneTraining.costGems = costGems;
				SceneTraining.self.lb_lvlup_cost.text = costGems.ToString();
				AEPopup.GetPopUpByID("level_up").Show();
			}
			else {
				AENoFunds.self.Show(AENoFunds.Mode.Gems);
			}
			break;
		}
	}
}
