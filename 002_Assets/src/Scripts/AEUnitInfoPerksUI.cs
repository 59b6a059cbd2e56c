using UnityEngine;

/// <summary>
/// One row of the perks tab of the unit info panel: the perk's icon, name and description.
/// </summary>
public class AEUnitInfoPerksUI : MonoBehaviour {
  public SpriteRenderer    icon;
  public TMPro.TextMeshPro lb_title;
  public TMPro.TextMeshPro lb_desc;

  public void SetItem( SkillInfo perk ) {
    icon.sprite = SpriteManager.findManagerByNameOrAdd( "skills" ).findSpriteByName( perk.Icon );
    lb_title.text = LocalLang.findTextWithStringId( perk.Name );
    lb_desc.text = LocalLang.findTextWithStringId( perk.Description );
  }
}
