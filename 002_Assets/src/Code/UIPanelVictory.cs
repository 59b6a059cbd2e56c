/*
 * Drives the post-battle victory dialog. On opening, init builds one row per player unit from its
 * leveling data and one hidden row per reward, then the experience tab (0) is shown. Next moves to
 * the rewards tab (1), and showing that tab starts Update revealing the hidden rows one at a time.
 * A second Next, or the first one when there are no rewards, hides the dialog and records the win
 * before the battle scene exits. lastTabIndex and hasRewards decide what Next and Back do.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;

public class UIPanelVictory : PanelDialog{
	public UISpawner spawnerUnits;
	public UISpawner spawnerRewards;
	public GameObject objectNoLoot;
	public GameObject panelUnits;
	public GameObject panelRewards;
	public XPBoostHelper doubleXP;
	public Text doubleXPText;

	/// <summary>
	/// Set by init when at least one item was gained; decides whether Next pages to the rewards tab
	/// or closes at once.
	/// </summary>
	[HideInInspector]
	public bool hasRewards = false;
	public Button buttonNext;
	public Button buttonBack;
	public Image imageThumbnail;
	public Text textExpValue;
	public Text textCoinsValue;
	public Animator animationOnNext;

	private bool isWaitingToAutoChangeTab;
	private float timeToAutoChangeTabElapsed;
	private bool isWaitingToAutoScrollTab;
	private float timeToAutoScrollTabElapsed;
	private Vector2 oldAnchoredPosition;
	private float oldHorizontalNormalizedPosition = -1;
	/// <summary>
	/// Stays -1 until OnTabPositionChanged runs; 0 is the experience tab and 1 the rewards tab.
	/// </summary>
	private int lastTabIndex = -1;
	private float timeToAutoChangeTab = 3;
	private float timeToAutoScrollTab = 0.5f;
	private bool isShowingItems;
	/// <summary>
	/// Index of the last reward row revealed; -1 means none yet.
	/// </summary>
	private int currentIndex = -1;
	private float timeWaitToShowItemElapsed;
	public float timeWaitToShowItemTotal = 0.5f;

	public Sprite coinsIcon;
	public string coinsDesc =  string.Empty;
	public Sprite gemsIcon;
	public string gemsDesc =  string.Empty;
    public string gemsDescNam = string.Empty;
	public static string overrideNextSceneId = string.Empty;
	
	void Start(){
		oldAnchoredPosition = imageThumbnail.rectTransform.localScale;
		buttonNext.onClick.AddListener(OnButtonNextPressed);
		buttonBack.onClick.AddListener(OnButtonBackPressed);
	}

	public override void Update() {
		base.Update();
		
		// Reveals reward rows on unscaled time, so it runs even when Time.timeScale is 0. With the
		// default 0.5 s the first row appears 0.5 s after the tab opens, the next at 1.0 s, and so
		// on; past the last row the reveal stops.
		if(hasRewards && isShowingItems){
			timeWaitToShowItemElapsed += UnityEngine.Time.unscaledDeltaTime;

			if(timeWaitToShowItemElapsed >= timeWaitToShowItemTotal){
				currentIndex++;
				timeWaitToShowItemElapsed = 0;

				if(currentIndex < spawnerRewards.ToList.Count){					
					GameObject o = spawnerRewards.ToList[currentIndex] as GameObject;
					o.SetActive(true);
				} else {
					isShowingItems = false;
				}
			}
		}
	}

	/// <summary>
	/// Called each time the rewards tab is shown, so the reveal restarts from before the first row.
	/// </summary>
	private void startShowingItems(){
		isShowingItems = true;
		currentIndex = -1;
		timeToAutoChangeTabElapsed = 0;
	}

	public void init(BattleInfo battle){
		// Drops a pending switch of Next to closing mode left over from an earlier showing of the
		// rewards tab.
		CancelInvoke("makeButtonClosePopUpDelayed");

		int experiences = 0;
		hasRewards = false;
		
		// Each unit's result is looked up by UnitID, and its start-of-battle fields are then
		// overwritten from the unit's own level and experience values.
		foreach(UnitInfo interactor in battle.PlayerUnits){
			UIPanelVictoryUnit item = spawnerUnits.spawn<UIPanelVictoryUnit>(true);

			if(item){
				string skin = LocalLang.findTextWithStringId(interactor.Name, "Unit");

				UnitLevelingInfo info = null;
				if (battle.LastNotifyBattleResult != null && battle.LastNotifyBattleResult.UnitsLevelingInfo != null)
				{
					info = battle.LastNotifyBattleResult.UnitsLevelingInfo.findInfoByUnitId(interactor.UnitID);
				}

				bool needsStart = info == null;

				if (needsStart)
				{
					info = new UnitLevelingInfo();
					GameConsole.LogErrorFormat("Unit Leveling info for {0} was null!", interactor.Skin);
				}

				info.LeveStart = interactor.Level;
				info.ExperienceStart = interactor.Experience0;
				info.MinExperienceAtLevelStart = interactor.ExperienceStart;
				info.MaxExperienceAtLevelStart = interactor.ExperienceEnd;
				
				GameConsole.LogFormat("UNIT:{0} LEVEL:{1}->{2} EXPERIENCE:{3}->{4} [{5}..{6}]", 
				                      interactor.Skin, 
				                      info.LeveStart, 
				                      info.Level,
				                      info.ExperienceStart,
				                      info.Experience,
				                      info.MinExperienceAtCurrentLevel,
				                      info.MaxExperienceAtCurrentLevel);

				if(interactor.ExperienceStart == interactor.ExperienceEnd){
					GameConsole.LogErrorFormat("Error unit experience LEVEL: {0} MINEXP: {1} MAXEXP: {2} EXP: {3}", 
					                           interactor.Level,
					                           interactor.ExperienceStart,
					                           interactor.ExperienceEnd,
					                           interactor.Experience);
				}

				if (needsStart)
				{

					GameConsole.LogError("Error unit leveling info was null");
					info.UnitId = interactor.UnitID;
					info.Level = info.LeveStart + Random.Range(1, 3);
					info.MinExperienceAtCurrentLevel = info.MaxExperienceAtLevelStart + Random.Range(100, 10000);
					info.MaxExperienceAtCurrentLevel = info.MinExperienceAtCurrentLevel + Random.Range(100, 10000);
					info.Experience = UnityEngine.Mathf.Lerp(
							info.MinExperienceAtCurrentLevel,
							info.MaxExperienceAtCurrentLevel,
							Random.value);
				}

				// The experience label shows the sum of info.Experience over all units, each
				// truncated to int.
				experiences += (int)info.Experience;

				Sprite icon = ResourcesLoader.Load<Sprite>(interactor.Skin, ResourcesLoaderType.ThumbCharacters);

				item.init(icon, skin, info);
			}
		}

		textExpValue.text = experiences.ToString();
		textCoinsValue.text = "0";


		// Any coefficient other than 1 shows the bonus as a percentage: 1.5 gives RoundToInt(0.5 *
		// 100) = 50. With no battle result the badge is hidden.
		if(battle.LastNotifyBattleResult != null && battle.LastNotifyBattleResult.ExperienceCoefficent != 1){
			doubleXP.show(Mathf.RoundToInt((battle.LastNotifyBattleResult.ExperienceCoefficent - 1) * 100));
		} else {
			doubleXP.hide();
		}
		
		int c = battle.ItemsGained.Count;
		
		// GemsGained only gets a row inside this branch, so gems alone, with ItemsGained empty,
		// produce no reward row.
		if(c > 0){
			hasRewards = true;			
			battle.ItemsGained.ReStack();

			int count = battle.GemsGained;

			// All gems share one combined row built from GemsGained.
			if(count > 0){
				UIPanelVictoryReward item = spawnerRewards.spawn<UIPanelVictoryReward>(true);
				
				if(item){
					string desc = LocalLang.findTextWithStringId(gemsDesc);
                    string name = LocalLang.findTextWithStringId(gemsDescNam);

					Sprite thumbnail = null;
					Sprite alpha = null;
					
					SpriteManager manager = SpriteManager.findManagerByNameOrAdd("inventory");				
					manager.findSpriteAndMaskByName("itm_icon_curr_gem", out thumbnail, out alpha);
					
					item.init(thumbnail, alpha, Rarity.Common, name, desc, count);
					// Rows start inactive so that Update can reveal them in order.
					item.gameObject.SetActive(false);
				}
			}

			// The coins label gets the gem count; it stays 0 when no items were gained.
			textCoinsValue.text = count.ToString();
			
			foreach(InventoryItemInfo interactor in battle.ItemsGained){
				// Gem items are skipped because their total is already in the combined row.
				if(interactor.itemType == RewardItemType.Gem) {
					//skip gems
				} else {
					UIPanelVictoryReward item = spawnerRewards.spawn<UIPanelVictoryReward>(true);

                    if (item){
						Sprite thumbnail = null;
						Sprite alpha = null;

						SpriteManager manager = SpriteManager.findManagerByNameOrAdd("inventory");				
						manager.findSpriteAndMaskByName(interactor.icon, out thumbnail, out alpha);
						
						string name = LocalLang.findTextWithStringId(interactor.name);
						string desc = string.Empty;
						
						// The description joins the GetEquipmentDesc lines with newlines and trims
						// the last one, so two lines A and B give "A\nB".
						if(interactor.itemType == RewardItemType.Equipment){
							name = LocalLang.findTextWithStringIdEx(interactor.name, " ");

							foreach(string line in AE.Utils.GetEquipmentDesc(interactor)){
								desc += line + "\n";
							}

							desc = desc.TrimEnd('\n');
						} else {
							desc = LocalLang.findTextWithStringId(interactor.description);
						}
						
						item.init(thumbnail, alpha, interactor.rarity, name, desc, ((Saga.Database.Entities.ItemRef)interactor).itemCount);						
						item.gameObject.SetActive(false);
					}
				}
			}
		} else {
			// Without items, the no-loot object is shown and Next closes the dialog directly.
			objectNoLoot.gameObject.SetActive(true);
			hasRewards = false;
		}
	}

	/// <summary>
	/// Every opening rebuilds the rows from the current battle and starts on the experience tab.
	/// </summary>
	public override void OnOpenned() {
		base.OnOpenned();

		init(BattleController.Instance.battle);

		OnTabPositionChanged(0);
	}

	/// <summary>
	/// With rewards, Next pages from tab 0 to tab 1, and from tab 1 it closes and finishes the
	/// battle.
	/// </summary>
	public void OnButtonNextPressed(){				
		isWaitingToAutoChangeTab = false;

		if(hasRewards){
			if(buttonBack){
				buttonBack.interactable = true;
			}

			if(buttonNext){
				buttonNext.interactable = true;
			}

			if(lastTabIndex == 1){
				hideDialog();
				OnBattleWon();
			} else if (lastTabIndex == 0) {
				OnTabPositionChanged(1);
			}
		} else {
						hideDialog();
						OnBattleWon();
				}
	}

	/// <summary>
	/// Back only acts on the rewards tab; it returns to tab 0 and disables itself.
	/// </summary>
	public void OnButtonBackPressed(){	
		isWaitingToAutoChangeTab = false;

		if(lastTabIndex == 1){
			if(buttonBack){
				buttonBack.interactable = false;
			}
			
			if(buttonNext){
				buttonNext.interactable = true;
			}

			OnTabPositionChanged(0);
		}
	}

	/// <summary>
	/// Stores a Won result for the current battle before the battle scene exits in win mode.
	/// </summary>
	private void OnBattleWon() {
		R.lastBattleResult = new BattleResult();
		R.lastBattleResult.battleInfo = BattleController.Instance.battle;
		R.lastBattleResult.battleCompletionState = BattleCompletionState.Won;
		SceneBattle.self.Exit(SceneBattle.ExitMode.Win);
	}

	/// <summary>
	/// Stored first because Next and Back read lastTabIndex; indices other than 0 and 1 are stored
	/// but show nothing.
	/// </summary>
	public void OnTabPositionChanged(int newTabIndex){
		lastTabIndex = newTabIndex;

		if(newTabIndex == 0){
			OnTabExperienceShown();
		} else if(newTabIndex == 1){
			OnTabCoinsShown();
		}
	}

	public void OnTabExperienceShown(){
		panelUnits.SetActive(true);
		panelRewards.SetActive(false);
		// Undoes the closing mode that the rewards tab gives the Next button.
		buttonNext.GetComponent<PanelButton>().close = false;
		buttonNext.GetComponent<PanelButton>().result = DialogResult.None;
	}

	public void OnTabCoinsShown(){
		panelUnits.SetActive(false);
		panelRewards.SetActive(true);
		
		startShowingItems();

		// The Spine animation starts only while its object is still inactive: "animation 1" plays
		// once, then "animation 2" is queued on the same track to loop.
		if(!animationOnNext.gameObject.activeSelf){
			animationOnNext.gameObject.SetActive(true);

			SkeletonAnimation animation = animationOnNext.gameObject.GetComponent<SkeletonAnimation>();

			if(animation){
				animation.state.SetAnimation(0, "animation 1", false);
				animation.state.AddAnimation(0, "animation 2", true, 0);
			}				
		}

		// Next becomes close = true with result Ok 0.1 s later; init cancels this if it is still
		// pending.
		Invoke("makeButtonClosePopUpDelayed", 0.1f);
	}

	private void makeButtonClosePopUpDelayed(){
		makeButtonClosePopUp(true);
	}

	void makeButtonClosePopUp(bool value){
		buttonNext.GetComponent<PanelButton>().close = true;
		buttonNext.GetComponent<PanelButton>().result = DialogResult.Ok;
	}
}
