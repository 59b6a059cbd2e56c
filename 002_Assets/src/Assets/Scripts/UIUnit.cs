/*
 * Wraps one of four text or sprite components, from Unity or 2D Toolkit, so callers can set its
 * color, read its Transform or build a color tween without knowing which kind it is. Generate
 * inspects a Transform and picks the first matching component in a fixed order. Each public
 * constructor stores that component in its own field and records the matching Type tag. Every
 * member switches on that tag, so only the field named by the tag is ever read.
 */
using UnityEngine;

namespace AE {
  public class UIUnit {
    /// <summary>
    /// Undefined is 0, the default for a tag that was never set; only the private parameterless
    /// constructor leaves it there, and that sends every member into its warning branch.
    /// </summary>
    enum Type {
      Undefined = 0,
      TextMesh,
      SpriteRenderer,
      tk2dBaseSprite,
      tk2dTextMesh
    }
    TextMesh     textMesh;
    SpriteRenderer  spriteRend;
    tk2dBaseSprite  baseSprite;
    tk2dTextMesh    textMeshTK2D;
    Type type;

    /// <summary>
    /// Private, so outside code cannot create a unit without a component; such a unit would keep
    /// Type.Undefined.
    /// </summary>
    UIUnit() { }

    public UIUnit( TextMesh textMesh ) {
      this.textMesh   = textMesh;
      type            = Type.TextMesh;
    }

    public UIUnit( SpriteRenderer spriteRend ) {
      this.spriteRend = spriteRend;
      type            = Type.SpriteRenderer;
    }

    public UIUnit( tk2dBaseSprite baseSprite ) {
      this.baseSprite = baseSprite;
      type            = Type.tk2dBaseSprite;
    }

    public UIUnit( tk2dTextMesh textMeshTK2D ) {
      this.textMeshTK2D = textMeshTK2D;
      type              = Type.tk2dTextMesh;
    }

    /// <summary>
    /// Write-only; with the Undefined tag it prints a warning and changes nothing.
    /// </summary>
    public Color Color {
      set {
        switch( type ) {
          case Type.SpriteRenderer:
            spriteRend.color = value;
            break;
          case Type.TextMesh:
            textMesh.color = value;
            break;
          case Type.tk2dBaseSprite:
            baseSprite.color = value;
            break;
          case Type.tk2dTextMesh:
            textMeshTK2D.color = value;
            break;

          default: Utils.print( "Warning: color undefined type!" );
          break;
        }
      }
    }

    public Transform Transform {
      get {
        switch( type ) {
          case Type.SpriteRenderer:
            return spriteRend.transform;

          case Type.TextMesh:
            return textMesh.transform;

          case Type.tk2dBaseSprite:
            return baseSprite.transform;

          case Type.tk2dTextMesh:
            return textMeshTK2D.transform;

          // Returns null for the undefined tag, printing the same warning text as the Color
          // setter.
          default: Utils.print( "Warning: color undefined type!" );
            return null;
        }
      }
    }

    /// <summary>
    /// Passes this unit's Transform and the color parameter for its component type to Tween.Create;
    /// with the undefined tag it returns null, so callers must check the result.
    /// </summary>
    public Tween GetTween( float time ) {
      switch( type ) {
        case Type.SpriteRenderer:
          return Tween.Create( Transform, TweenParam.SpriteRendererColor, time );

        case Type.TextMesh:
          return Tween.Create( Transform, TweenParam.TextMeshColor, time );

        case Type.tk2dBaseSprite:
          return Tween.Create( Transform, TweenParam.tk2dSpriteColor, time );

        case Type.tk2dTextMesh:
          return Tween.Create( Transform, TweenParam.tk2dTextMeshColor, time );

        default: Utils.print( "Warning: tween undefined type!" );
          return null;
      }
    }

    /// <summary>
    /// Returns null for a null Transform, for one whose GameObject is inactive in the hierarchy, or
    /// when no component matches; a TextMesh wins over a SpriteRenderer, then tk2dBaseSprite, then
    /// tk2dTextMesh.
    /// </summary>
    public static UIUnit Generate( Transform t ){
			if( t == null || !t.gameObject.activeInHierarchy )
				return null;

			TextMesh textMesh = t.GetComponent<TextMesh>();
			if( textMesh != null )
				return new UIUnit( textMesh );

      // The as-cast yields null when the first Renderer is some other kind, such as a
      // MeshRenderer, so the search moves on to the tk2d types.
      SpriteRenderer sprRenderer = t.GetComponent<Renderer>() as SpriteRenderer;
      if( sprRenderer != null )
        return new UIUnit( sprRenderer );

      tk2dBaseSprite bSprite = t.GetComponent<tk2dBaseSprite>();
      if( bSprite != null )
        return new UIUnit( bSprite );

      tk2dTextMesh tkTextMesh = t.GetComponent<tk2dTextMesh>();
      if( tkTextMesh != null )
        return new UIUnit( tkTextMesh );

			return null;
    }
  }
}
