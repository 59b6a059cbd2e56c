using UnityEngine;
using UnityEngine.UI;

// The bar that names the selected unit's skill, shown once the unit stays selected for a moment.
public class SkillInfoBar : MonoBehaviour {
  public GameObject panel;
  public Image imageIcon;
  public Text textName;
  public Text textDescription;
  public float delay = 0.5f;

  private SkillInfo skill;

  public void wait(SkillInfo skill, BattleSlotBase unit) {
    cancel();
    this.skill = skill;
    if (skill != null) {
      Invoke("show", delay);
    }
  }

  public void cancel() {
    CancelInvoke("show");
    skill = null;
    panel.SetActive(false);
  }

  private void show() {
    textName.text = LocalLang.findTextWithStringId(skill.Name);
    textDescription.text = LocalLang.findTextWithStringId(skill.Description);
    imageIcon.sprite = SpriteManager.findManagerByNameOrAdd("skills").findSpriteByName(skill.Icon);
    panel.SetActive(true);
  }
}
