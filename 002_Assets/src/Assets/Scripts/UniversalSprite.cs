/*
 * Switches one object between a 2D Toolkit sprite (sprite1) and a Unity SpriteRenderer (sprite2),
 * and enables only the renderer in use. Each SetSprite overload sets IsUnitySprite, which color
 * and visible then read to pick their target. Until SetSprite is first called, IsUnitySprite is
 * false, so those setters act on sprite1.
 */
using UnityEngine;


public class UniversalSprite : MonoBehaviour {
  public tk2dSprite     sprite1;
  public SpriteRenderer sprite2;

  void Awake() {}

  public bool IsUnitySprite { get; private set; }

  public Color color {
    set {
      if( IsUnitySprite ) {
        sprite2.color = value;
      } else {
        sprite1.color = value;
      }
    }
  }

  public bool visible {
    set {
      if( IsUnitySprite ) {
        sprite2.GetComponent<Renderer>().enabled = value;
      } else {
        sprite1.GetComponent<Renderer>().enabled = value;
      }
    }
  }

  public void SetSprite( SpriteSplit ss ) {
    IsUnitySprite = true;
    sprite1.GetComponent<Renderer>().enabled = false;
    sprite2.GetComponent<Renderer>().enabled = true;
    AE. Utils.SetSplitSprite( sprite2, ss );
  }

  public void SetSprite( Sprite sprite ) {
    IsUnitySprite = true;
    sprite1.GetComponent<Renderer>().enabled = false;
    sprite2.GetComponent<Renderer>().enabled = true;
    sprite2.sprite = sprite;
  }

  /// <summary>
  /// A string selects the tk2d sprite by name and hides the Unity renderer.
  /// </summary>
  public void SetSprite( string sprite ) {
    IsUnitySprite = false;
    sprite1.GetComponent<Renderer>().enabled = true;
    sprite1.SetSprite( sprite );
    sprite2.GetComponent<Renderer>().enabled = false;
  }
}
