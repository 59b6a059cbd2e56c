/*
 * Singleton popup that shows a trap skill's name, description and icon and, when a unit is given,
 * that unit's thumbnail. It logs both as JSON first. The AEPopup is fetched in Start, so Show
 * depends on Start having run.
 */
using UnityEngine;
using Saga;
using TMPro;

public class AdventureTrapPopUp : MonoBehaviour 
{
	public static AdventureTrapPopUp self;
	AEPopup pop;

	public TextMeshPro lb_skill_name;
	public TextMeshPro lb_skill_desc;
	
	public SpriteRenderer skill_icon;
	public SpriteRenderer unit_icon;


	private void Awake()
	{
		self = this;
	}

	private void OnDestroy()
	{
		self = null;
	}

	void Start () 
	{
		pop = GetComponent<AEPopup>();
	}
	
	public void Show(BattleSlotBase bsb, SkillInfo skill)
	{
		AE.Utils.print("TRAP EFFECT : " + skill.ToJSON.ToString());
		lb_skill_name.text = AE.Utils.GetItemTitle(skill.Name);
		lb_skill_desc.text = AE.Utils.GetItemTitle(skill.Description);

		skill_icon.sprite = SpriteManager.findManagerByNameOrAdd("skills").findSpriteByName(skill.Icon);

		// With a null unit, unit_icon keeps whatever sprite it showed before.
		if(bsb != null)
		{
			AE.Utils.print("TRAP UNIT : " + bsb.Entity.ToJSON.ToString());
			unit_icon.sprite = ResourcesLoader.Load<Sprite>(bsb.Entity.Skin, ResourcesLoaderType.ThumbCharacters);
		}

		pop.Show();
	}
}
