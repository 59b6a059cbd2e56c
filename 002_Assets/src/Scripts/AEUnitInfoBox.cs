/*
 * Fills a unit panel from a BattleSlotBase. The panel shows either stats or a scrollable
 * description. The stats view has the name, a level, race and class line, HP text and bar, four
 * attributes with their bonus or penalty, percentage combat stats and a tier icon. Two buttons
 * switch between the basic and special stats pages, and ShowInfo in stats mode resets to the basic
 * page. Text is built with TextMeshPro rich-text color tags. Refresh redraws the stored unit in
 * stats mode while the box is active.
 */
using System.Text;
using UnityEngine;
using Saga.Database;
using Saga.Common;

public class AEUnitInfoBox : MonoBehaviour {
  public GameObject   content_stats;
  public GameObject   content_stats_special;
  public GameObject   content_desc;
  public TMPro.TextMeshPro  unit_name;
  public TMPro.TextMeshPro  unit_lvl_race_class;
  public TMPro.TextMeshPro  unit_hp;
  public TMPro.TextMeshPro  unit_str_;
  public TMPro.TextMeshPro  unit_str;
  public TMPro.TextMeshPro  unit_int_;
  public TMPro.TextMeshPro  unit_int;
  public TMPro.TextMeshPro  unit_vit_;
  public TMPro.TextMeshPro  unit_vit;
  public TMPro.TextMeshPro  unit_dex_;
  public TMPro.TextMeshPro  unit_dex;
  public TMPro.TextMeshPro  unit_desc;
  public TMPro.TextMeshPro  unit_block;
  public TMPro.TextMeshPro  unit_evade;
  public TMPro.TextMeshPro  unit_crit;
  public TMPro.TextMeshPro  unit_damage_red;
  public TMPro.TextMeshPro  unit_strike_power;
  public TMPro.TextMeshPro  unit_special_power;
  public TMPro.TextMeshPro  unit_blessing_power;
  public TMPro.TextMeshPro  unit_ability_power;
  public TMPro.TextMeshPro  unit_strike_res;
  public TMPro.TextMeshPro  unit_special_res;
  public tk2dUIScrollableArea scroll_desc;
  public SpriteRenderer tier;
  public HPBarHandler   progress_hp;
  public tk2dUIItem       bt_stats;
  public tk2dUIItem       bt_stats_special;

  /// <summary>
  /// Colors for a plain value, the unit's highest attribute label, a positive difference and a
  /// negative difference.
  /// </summary>
  static readonly Color32 cattr_normal = new Color32( 255,  219, 161, 255 );
  static readonly Color32 cattr_main   = new Color32( 255,  192,   0, 255 );
  static readonly Color32 cattr_add    = new Color32(   0,  255,   0, 255 );
  static readonly Color32 cattr_rem    = new Color32( 255,    0,   0, 255 );

  public bool Visible { get; private set; }
  public bool ShowsDesc { get; private set; }
  public BattleSlotBase unit { get; private set; }

  void Awake() {
    bt_stats.OnClick += OnClick_showStatsAll;
    bt_stats_special.OnClick += OnClick_showStats;
    // The basic stats page is shown first.
    OnClick_showStats();
  }
  void OnDestroy() {
    bt_stats.OnClick -= OnClick_showStatsAll;
    bt_stats_special.OnClick -= OnClick_showStats;
  }

  void OnClick_showStats() {
    content_stats.SetActive( true );
    content_stats_special.SetActive( false );
  }
  void OnClick_showStatsAll() {
    content_stats.SetActive( false );
    content_stats_special.SetActive( true );
  }

  /// <summary>
  /// Builds rich text with the base value in the normal color, then the difference in parentheses:
  /// green with a '+' when positive, red with its own minus sign when negative, and nothing when
  /// zero. For example, base 12 and diff -3 give " 12" then " (-3)".
  /// </summary>
  string SetAttributeValue( int _base, int _diff ) {
    var sb = new StringBuilder();
    sb.Append( '<' ).Append( AE.Utils.ColorToHex( cattr_normal ) ).Append( "> " ).Append( _base ).Append( "</color>" );
    if( _diff > 0 )
      sb.Append( "<" ).Append( AE.Utils.ColorToHex( cattr_add ) ).Append( "> (" ).Append( '+' ).Append( _diff ).Append( ")" ).Append( "</color>" );
    else if( _diff < 0 )
      sb.Append( "<" ).Append( AE.Utils.ColorToHex( cattr_rem ) ).Append( "> (" ).Append( _diff ).Append( ")" ).Append( "</color>" );
    return sb.ToString();
  }

  /// <summary>
  /// A null unit is ignored, leaving the previous contents; showDesc true shows only the
  /// description page.
  /// </summary>
  public void ShowInfo( BattleSlotBase unit, bool showDesc = false ){
    if( unit == null )
      return;

    gameObject.SetActive( true );
    Visible = true;
    ShowsDesc = showDesc;
    this.unit = unit;

    if( showDesc ){
      content_stats.SetActive( false );
      content_stats_special.SetActive( false );
      content_desc.SetActive( true );
      unit_desc.text = LocalLang.findTextWithStringId( unit.Entity.Description );
      unit_desc.ForceMeshUpdate();
      // The forced mesh update lets the bounds measure the new text; the content length is the
      // full height (twice the y extent), and the scroll is reset to the top.
      scroll_desc.ContentLength = AE.Utils.GetGameObjectBounds( unit_desc.transform ).extents.y * 2f;
      scroll_desc.SetScrollPercentWithoutEvent( 0f );
    }
    else {
      OnClick_showStats();
      content_desc.SetActive( false );
      unit_name.text = LocalLang.findTextWithStringId( unit.Entity.Name );

      StringBuilder sb = new StringBuilder();
      sb.Append( "<#372B16>" );
      sb.Append( LocalLang.findTextWithStringId( "unit_inf_lb_lvl" ) );
      sb.Append( "</color>   <#923E1F>" );
      sb.Append( unit.Entity.Level );
      sb.Append( "</color>          <#372B16>" );
      sb.Append( LocalLang.findTextWithStringId( "unit_inf_lb_race" ) );
      sb.Append( "</color>   <#923E1F>" );
      sb.Append( R.UnitRaceLocString[unit.Entity.Race] );
      sb.Append( "</color>          <#372B16>" );
      sb.Append( LocalLang.findTextWithStringId( "unit_inf_lb_class" ) );
      sb.Append( "</color>   <#923E1F>" );
      sb.Append( R.UnitClassLocString[unit.Entity.Class] );

      // Picks the highest of Strength, Dexterity, Vitality and Intelligence in that order; because
      // each test is strict, earlier ones win ties, and if all are 0 or less, strength stays
      // selected. For example, STR 10, DEX 14, VIT 14 and INT 9 select dexterity.
      var iMain = 0; var vMain = 0f;
      if( unit.Entity.Strength > vMain ){ iMain = 0; vMain = unit.Entity.Strength; }
      if( unit.Entity.Dexterity > vMain ){ iMain = 1; vMain = unit.Entity.Dexterity; }
      if( unit.Entity.Vitality > vMain ){ iMain = 2; vMain = unit.Entity.Vitality; }
      if( unit.Entity.Intelligence > vMain ){ iMain = 3; vMain = unit.Entity.Intelligence; }

      unit_str_.color   = iMain == 0 ? cattr_main : cattr_normal;
      unit_dex_.color   = iMain == 1 ? cattr_main : cattr_normal;
      unit_vit_.color   = iMain == 2 ? cattr_main : cattr_normal;
      unit_int_.color   = iMain == 3 ? cattr_main : cattr_normal;

      int hp_max, hp;
      AE.Utils.CalcUnitHP( unit, out hp, out hp_max );

      unit_lvl_race_class.text  = sb.ToString();
      unit_hp.text          = hp + "<#060404>/" + hp_max + "</color>";

      int tempInt;

      // Rounds half up with floor(x + 0.5), so 12.5 becomes 13; the difference is actual minus the
      // rounded base, rounded the same way, so base 12.4 becomes 12 and actual 15.7 gives
      // floor(3.7 + 0.5) = 4.
      tempInt = Mathf.FloorToInt( unit.statsBase.ActualSTR + 0.5f );
      this.unit_str.text = SetAttributeValue( tempInt, Mathf.FloorToInt( unit.statsActual.ActualSTR - tempInt + 0.5f ) );

      tempInt = Mathf.FloorToInt( unit.statsBase.ActualINT + 0.5f );
      this.unit_int.text = SetAttributeValue( tempInt, Mathf.FloorToInt( unit.statsActual.ActualINT - tempInt + 0.5f ) );

      tempInt = Mathf.FloorToInt( unit.statsBase.ActualVIT + 0.5f );
      this.unit_vit.text = SetAttributeValue( tempInt, Mathf.FloorToInt( unit.statsActual.ActualVIT - tempInt + 0.5f ) );

        tempInt = Mathf.FloorToInt(unit.statsBase.ActualDEX + 0.5f);
        this.unit_dex.text = SetAttributeValue(tempInt, Mathf.FloorToInt(unit.statsActual.ActualDEX - tempInt + 0.5f));

        progress_hp.Ammount = ( float )hp / ( float )hp_max;
      // Chances are stored as fractions and truncated to whole percent, so 0.257 becomes "25 %".
      unit_block.text   = Mathf.FloorToInt( 100 * unit.statsActual.BlCh ) + " %";
      unit_evade.text   = Mathf.FloorToInt( 100 * unit.statsActual.EvCh ) + " %";
      unit_crit.text    = Mathf.FloorToInt( 100 * unit.statsActual.CrCh ) + " %";

      unit_damage_red.text = Mathf.FloorToInt( 100 * unit.statsActual.DamageReduction ) + " %";
      // These stats are multipliers where 1 means no change, so 1.25 becomes "+25 %".
      unit_strike_power.text = "+" + Mathf.FloorToInt( 100 * ( unit.statsActual.AbilityStrike - 1 ) ) + " %";
      unit_special_power.text = "+" + Mathf.FloorToInt( 100 * ( unit.statsActual.AbilityCurse - 1 ) ) + " %";
      unit_blessing_power.text = "+" + Mathf.FloorToInt( 100 * ( unit.statsActual.AbilityBlessing - 1 ) ) + " %";
      unit_ability_power.text = "+" + Mathf.FloorToInt( 100 * ( unit.statsActual.AllAbilities - 1 ) ) + " %";
      unit_strike_res.text = Mathf.FloorToInt( 100 * unit.statsActual.StrikeResistance ) + " %";
      unit_special_res.text = Mathf.FloorToInt( 100 * unit.statsActual.CurseResistance ) + " %";

      SpriteSplit ss = new SpriteSplit();
      // The tier sprite is looked up by "tier_" plus the tier number and loaded as separate color
      // and alpha sprites.
      SpriteManager.findManagerByNameOrAdd( "tiers" ).findSpriteAndMaskByName( "tier_" + (int)unit.Entity.Tier, out ss.rgb, out ss.a );
      AE.Utils.SetSplitSprite(tier, ss);
    }
    
  }

  /// <summary>
  /// Acts only while the box is active, and always redraws in stats mode, even when the description
  /// was showing.
  /// </summary>
  public void Refresh(){
    if( gameObject.activeSelf )
      ShowInfo( unit, false );
  }

  public void Hide(){
    Visible = false;
    gameObject.SetActive( false );
  }
}
