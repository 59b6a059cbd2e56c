/*
 * Animates one unit row on the victory panel. init turns a UnitLevelingInfo into experience spans
 * for the starting and final level, and Update then moves the fill bar and level label on unscaled
 * time. With no level gained, the bar slides from the start fraction to the end fraction over
 * timeToLevelUpTotal. Otherwise it runs one segment per level step and calls OnLevelUp (sound,
 * animator restart, analytics event) at each level crossed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelVictoryUnit : MonoBehaviour {
	public float timeToLevelUpTotal = 1;
	public Text textTitle;
	public Image imageThumbnail;
	public Animator levelUpAnimator;

	public Text textLevelValue;
	public Text textExpToNextLvLValue;
	public Image imageExperienceSlider;

	private bool isLevelingUp;
	private int lvl;

	private float timeToLevelUpActual;	
	private UnitLevelingInfo levelingInfo;

	/// <summary>
	/// Spans at the level reached after the battle; the 0-suffixed pair holds the same spans at the
	/// starting level.
	/// </summary>
	private float experienceToNextLevel;
	private float totalExpForLevel;
	private float actualExpForLevel;
	private float totalExpForLevel0;
	private float actualExpForLevel0;

	private int totalLevels;
	private int actualLevel;
	private int startLevel;

	private float timeForOneLevel;
	private float timeForOneLevelElapsed;

	public void init(Sprite thumbnail, string title, UnitLevelingInfo info){
		levelingInfo = info;
		imageThumbnail.sprite = thumbnail;
		textTitle.text = title;

		textLevelValue.text = levelingInfo.LeveStart.ToString();

		experienceToNextLevel = info.MaxExperienceAtCurrentLevel - info.Experience;
		textExpToNextLvLValue.text = Mathf.RoundToInt(experienceToNextLevel).ToString();

		totalExpForLevel = info.MaxExperienceAtCurrentLevel - info.MinExperienceAtCurrentLevel;
		actualExpForLevel = info.Experience - info.MinExperienceAtCurrentLevel;
		totalExpForLevel0 = info.MaxExperienceAtLevelStart - info.MinExperienceAtLevelStart;
		actualExpForLevel0 = info.ExperienceStart - info.MinExperienceAtLevelStart;
	
		// Levels gained: a start of 5 and an end of 7 give 2.
		totalLevels = info.Level - info.LeveStart;
		actualLevel = 0;
		startLevel = info.LeveStart;

		imageExperienceSlider.fillAmount = Mathf.Clamp01(actualExpForLevel0 / totalExpForLevel0);	
		imageExperienceSlider.fillAmount = 0f;
		isLevelingUp = true;
		timeToLevelUpActual = 0;

		// Each segment gets timeToLevelUpTotal / totalLevels, so 1 s over 2 levels gives 0.5 s.
		// Update runs totalLevels + 1 segments, which makes that case 1.5 s in all.
		if(totalLevels > 0){
			timeForOneLevel = timeToLevelUpTotal / totalLevels;
		} else {
			timeForOneLevel = timeToLevelUpTotal;
		}

		timeForOneLevelElapsed = 0;
	}

	void Start(){

	}

	void OnLevelUp() {
		SoundManager.sharedManager.sfx.playSound(SoundLayers.UserInterface, "level_up", 1.0f);

		// Turning the object off and on again restarts its animator.
		levelUpAnimator.gameObject.SetActive(false);
		levelUpAnimator.gameObject.SetActive(true);

		GoogleAnaliticsComponent.Instance.LogEvent ("levelup", "unit_"+levelingInfo.UnitId, 
		                                            levelingInfo.Level.ToString(), 0);

	}

	void Update(){
		if(isLevelingUp){
			// With no level change, a single lerp runs from the start fraction to the end
			// fraction, and the label keeps the same number.
			if(totalLevels == 0){
				timeToLevelUpActual += Time.unscaledDeltaTime;

				float p = Mathf.Clamp01(timeToLevelUpActual / timeToLevelUpTotal);
				imageExperienceSlider.fillAmount = Mathf.Lerp(
						Mathf.Clamp01(actualExpForLevel0 / totalExpForLevel0),
                        Mathf.Clamp01(actualExpForLevel / totalExpForLevel),
						p);
				textLevelValue.text = Mathf.RoundToInt(Mathf.Lerp(levelingInfo.LeveStart, levelingInfo.Level, p)).ToString();

				if(p == 1){
					isLevelingUp = false;
				}
			} else {
			
				// Tracing 5 to 7: segment 0 fills from the start fraction to full and shows 5;
				// segment 1 fills from 0 to 1 and shows 6; segment 2 fills from 0 to the final
				// fraction and shows 7. OnLevelUp fires after segments 0 and 1 only.
				bool isFirst = actualLevel == 0;
				bool isLast = actualLevel == totalLevels;

				timeForOneLevelElapsed += Time.unscaledDeltaTime;

				float p = Mathf.Clamp01(timeForOneLevelElapsed / timeForOneLevel);
				
				if(isFirst){
					imageExperienceSlider.fillAmount = Mathf.Lerp(
						Mathf.Clamp01(actualExpForLevel0 / totalExpForLevel0),
						1,
						p);

					textLevelValue.text = (startLevel + actualLevel).ToString();
				} else if (isLast){
					imageExperienceSlider.fillAmount = Mathf.Lerp(
						0,
						Mathf.Clamp01(actualExpForLevel / totalExpForLevel),
						p);

					textLevelValue.text = (startLevel + actualLevel).ToString();
				} else {
					imageExperienceSlider.fillAmount = p;
					textLevelValue.text = (startLevel + actualLevel).ToString();
				}

				// Clamp01 makes p reach exactly 1, which ends the segment.
				if(p == 1){
					actualLevel++;
					
					if(actualLevel > totalLevels){
						isLevelingUp = false;
					} else {
						OnLevelUp();		
						timeForOneLevelElapsed = 0;
					}
				}
			}
		}
	}
}
