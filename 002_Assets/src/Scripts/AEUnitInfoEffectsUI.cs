using UnityEngine;

/// <summary>
/// One row of the effects tab of the unit info panel: the effect's icon, title, description and the turns it still lasts.
/// </summary>
public class AEUnitInfoEffectsUI : MonoBehaviour {
  public SpriteRenderer    icon;
  public TMPro.TextMeshPro lb_title;
  public TMPro.TextMeshPro lb_desc;
  public TMPro.TextMeshPro lb_turns;

  public void SetItem( Effect effect ) {
    icon.sprite = SpriteManager.findManagerByNameOrAdd( "effects" ).findSpriteByName( effect.action.getSmallIcon() );
    lb_title.text = AE.Utils.GetItemTitle( effect.action.getTitleId() );
    lb_desc.text = AE.Utils.GetItemTitle( effect.action.getDescriptionId() );
    lb_turns.text = ( effect.isPermanent || effect.durationElapsed < 0 ) ? string.Empty : effect.durationElapsed.ToString();
  }
}
