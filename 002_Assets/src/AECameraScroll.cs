/*
 * Drives an orthographic camera that the player drags and pinch-zooms over the world rectangle
 * rect, whose top edge is rect.y and whose bottom edge is rect.y - rect.height. Each Update first
 * turns a two-finger spread into a change of orthographicSize. It then turns a one-finger or mouse
 * drag into a world-space delta. Finally scrolling() applies and decays that delta under a hard
 * clamp to rect, and elastic() eases the camera back inside rect inset by elasticMargin once input
 * stops. Live instances sit in a static list so one call can cancel drags on all of them, and
 * MovePosition jumps or tweens to a clamped position.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class AECameraScroll : MonoBehaviour {

  public Camera camera { get; private set; }

  [Range(0,1)]
  public float  inputOffsetTop = 0;
  [Range(0,1)]
  public float  inputOffsetRight = 0;
  [Range(0,1)]
  public float  inputOffsetBottom = 0;
  [Range(0,1)]
  public float  inputOffsetLeft = 0;
  public bool scrollEnabled = true;
  /// <summary>
  /// True while the pointer lies in one of the edge bands, each a fraction of the screen size; with
  /// inputOffsetLeft 0.1 on a 1000-pixel-wide screen, any x below 100 counts.
  /// </summary>
  private bool onInputOffset {
    get  {
      Vector3 m = Input.mousePosition;
      return  m.x < Screen.width * inputOffsetLeft ||
              m.x > Screen.width * (1-inputOffsetRight) ||
              m.y < Screen.height * inputOffsetBottom ||
              m.y > Screen.height * (1-inputOffsetTop);
    }
  }
  public bool zoomEnabled = true;

  /// <summary>
  /// Every live instance, added in Awake and removed in OnDestroy.
  /// </summary>
  static List<AECameraScroll> s_list = new List<AECameraScroll>();
  /// <summary>
  /// Clearing beginScrollInside makes the later move and release phases of the current press
  /// produce no delta, so the camera stops following until a new press begins.
  /// </summary>
  public static void StopScrollingOnButtonTouchedDown() {
    foreach( var c in s_list ) {
      c.beginScrollInside = false;
    }
  }

  [Range(0,1)]
  public float  easingSpeed = 0.85f;
  public Vector2 elasticMargin = Vector2.zero;

  public Rect rect;

  /// <summary>
  /// Snap targets for zoom_fix.
  /// </summary>
  float[] zoom_points = new float[] {
    12f,19f,26f
  };

  Transform trans;
  Vector3 lastPos;
  Vector3 deltaPosWorld;
  /// <summary>
  /// World offset from the camera position to the screen's upper-right corner, which is half the
  /// visible width and height for a centered orthographic camera; the Vector2 conversion drops z.
  /// </summary>
  Vector2 extend {
    get {
      return camera.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,0)) - trans.position;
    }
  }
  bool touchInput;
  float dpi {
    get {
      // Screen.dpi reports 0 when unknown, so 180 is used instead to keep the pinch threshold and
      // zoom rate finite.
      return Screen.dpi == 0 ? 180 : Screen.dpi;
    }
  }
  float lastDistance;
  bool beginOneTouch = false;
  bool beginScrollInside;

  /// <summary>
  /// Returns lastPos while the pointer is in an edge band, so the next delta computed from it is
  /// zero and the camera holds still.
  /// </summary>
  Vector3 mousePosition {
    get {
      Vector3 touchPos = Input.mousePosition;

      if( onInputOffset ) {
        return lastPos;
      }

      return touchPos;
    }
  }
  Vector3 screenToWorld(Vector3 v) {
    return camera.ScreenToWorldPoint(v);
  }

  void Awake() {
    trans = transform;
    camera = GetComponent<Camera>();
    touchInput = Application.platform == RuntimePlatform.IPhonePlayer || 
                 Application.platform == RuntimePlatform.Android;
    s_list.Add(this);
  }
  void OnDestroy() {
    s_list.Remove(this);
  }

  void Update() {
    if( zoomEnabled ) {
      // Reset every frame so that only the frame on which a press begins counts as a one-touch
      // start in scrolling().
      beginOneTouch = false;

      if( Input.touchCount > 1 && Input.GetTouch(1).phase == TouchPhase.Began ) {
        // Storing the distance on the frame the second finger lands keeps the first pinch step
        // from measuring against a stale value.
        lastDistance = Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch(1).position);
      } else {
        float dist = Input.touchCount > 1 ? Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch(1).position) : 0;
        float oldsize = camera.orthographicSize;
        // Spreading the fingers shrinks the size: at 180 dpi, growing the gap by 36 pixels lowers
        // it by 36*12.5/180 = 2.5, clamped between 10.24 and maxOrthoSize; gaps under 5% of the
        // dpi, including the 0 used with fewer than two touches, leave it unchanged.
        if( dist > dpi*.05f ) {
          camera.orthographicSize = Mathf.Clamp(oldsize - (dist-lastDistance)*12.5f/dpi,10.24f,maxOrthoSize);
        }
        lastDistance = dist;
        if( oldsize != camera.orthographicSize ) {
          AE.Utils.printFormat("zoomed old : {0}",extend);
          AE.Utils.printFormat("zoomed new : {0}",extend);
        }
      }
    }
    
    if( scrollEnabled && R.InputEnabled && !AEPopup.AnyVisible ) {
      if( touchInput ) {
        if( Input.touchCount == 1 ) { // one finger touched
          if( Input.GetTouch(0).phase == TouchPhase.Began ) {
            beginOneTouch = true;
            // A drag counts only if it started outside the edge bands; otherwise the move and
            // release branches below are skipped.
            beginScrollInside = !onInputOffset;
            deltaPosWorld = Vector3.zero;
            lastPos = mousePosition;
          } else if ( Input.GetTouch(0).phase == TouchPhase.Moved  && beginScrollInside) {
            // Current world point minus previous one; scrolling() subtracts it, so the content
            // follows the finger.
            deltaPosWorld = screenToWorld(mousePosition) - screenToWorld(lastPos);
            lastPos = mousePosition;
          } else if ( Input.GetTouch(0).phase == TouchPhase.Ended && beginScrollInside ) {
            deltaPosWorld = screenToWorld(mousePosition) - screenToWorld(lastPos);
            lastPos = mousePosition;
          }
        }
      } else {
        if( Input.GetMouseButtonDown(0) ) {
          beginOneTouch = true;
          beginScrollInside = !onInputOffset;
          deltaPosWorld = Vector3.zero;
          lastPos = mousePosition;
        } else if( Input.GetMouseButton(0) && beginScrollInside ) {  
          deltaPosWorld = screenToWorld(mousePosition) - screenToWorld(lastPos);
          lastPos = mousePosition;
        } else if ( Input.GetMouseButtonUp(0) && beginScrollInside ) {
          deltaPosWorld = screenToWorld(mousePosition) - screenToWorld(lastPos);
          lastPos = mousePosition;
        }
      }
    }


    scrolling();
    elastic();
  }

  /// <summary>
  /// Largest allowed zoom, half the rect height after removing the vertical margin from both sides:
  /// height 60 with margin 4 gives (60-8)*0.5 = 26.
  /// </summary>
  float maxOrthoSize { get {
    return (rect.height - 2*elasticMargin.y) * .5f;
  }}

  void scrolling() {
    const float minScrollDistance = .075f;
    Vector3 newPos = trans.position;
    newPos -= deltaPosWorld;

    // The delta decays by easingSpeed each frame, 1 then 0.85 then 0.7225 at the default, and is
    // dropped once below 0.075 world units.
    deltaPosWorld = deltaPosWorld.magnitude < minScrollDistance ? Vector3.zero : deltaPosWorld * easingSpeed;
    bool moved = false;
    // Hitting an edge clamps the camera so its visible area stays inside rect and zeroes that axis
    // of the remaining motion.
    if( newPos.x < rect.x + extend.x ) { // elastic part
      newPos.x = rect.x + extend.x;
      deltaPosWorld.x = 0;
      moved = true;
    } else if ( newPos.x > rect.x + rect.width - extend.x ) {
      newPos.x = rect.x + rect.width - extend.x;
      deltaPosWorld.x = 0;
      moved = true;
    }
    if( newPos.y > rect.y - extend.y  ) { // elastic part
      newPos.y = rect.y - extend.y;
      deltaPosWorld.y = 0;
      moved = true;
    } else if ( newPos.y < rect.y - rect.height + extend.y  ) {
      newPos.y = rect.y - rect.height + extend.y;
      deltaPosWorld.y = 0;
      moved = true;
    }
    // The position is written only when a bound was hit or beginOneTouch is set for this frame.
    if( moved || beginOneTouch ) {
      trans.position = newPos;
    }
 }

  void elastic() {
    // limit anim;
    if( Input.touchCount == 0 && deltaPosWorld == Vector3.zero ) { // easing state
      Vector3 pos = trans.position;
      Vector3 cliped = new Vector3(0,0,pos.z);
      if( pos.x - extend.x < rect.x + elasticMargin.x ) {
        cliped.x = rect.x + extend.x + elasticMargin.x;
      } else if( pos.x + extend.x > rect.x + rect.width - elasticMargin.x ) {
        cliped.x = rect.x + rect.width - extend.x - elasticMargin.x;
      } else {
        cliped.x = pos.x;
      }
      if( pos.y + extend.y > rect.y - elasticMargin.y ) {
        cliped.y = rect.y - extend.y - elasticMargin.y;
      } else if( pos.y - extend.y < rect.y - rect.height + elasticMargin.y ) {
        cliped.y = rect.y - rect.height + extend.y + elasticMargin.y;
      } else {
        cliped.y = pos.y;
      }
      if( pos != cliped ) {
        // Snaps when within 0.02 units, otherwise closes a fraction Time.deltaTime*8 of the gap,
        // about 13% per frame at 60 fps.
        trans.position = Vector3.Distance(pos,cliped) < .02f ? cliped : Vector3.Lerp(pos,cliped,Time.deltaTime*8);
      }
    }
  }

  /// <summary>
  /// Moves orthographicSize toward the nearest zoom point: a size of 21 is 2 from 19 and 5 from 26,
  /// so it heads to 19, and it snaps once within 0.05.
  /// </summary>
  void zoom_fix() {
    foreach( var f in zoom_points ) {
      if( f == camera.orthographicSize ) {
        return;
      }
    }

    float minG = float.MaxValue;
    int ind = 0;
    for( int i = 0; i < zoom_points.Length; i++ ) {
      if( Mathf.Abs(zoom_points[i]-camera.orthographicSize) < minG ) {
        minG = Mathf.Abs(zoom_points[i]-camera.orthographicSize);
        ind = i;
      }
    }

    camera.orthographicSize = minG < .05f ? zoom_points[ind] : Mathf.Lerp(camera.orthographicSize,zoom_points[ind],Time.deltaTime*8);
  }

  /// <summary>
  /// Clamps a world position to the same inset rect that elastic() uses, then returns it in the
  /// parent's local space with the camera's current local z; the camera transform needs a parent.
  /// </summary>
  public Vector3 ClampInBoundsPosition(Vector3 _pos) {
    if( _pos.x < rect.x + extend.x + elasticMargin.x) { // elastic part
      _pos.x = rect.x + extend.x + elasticMargin.x;
    } else if ( _pos.x > rect.x + rect.width - extend.x - elasticMargin.x ) {
      _pos.x = rect.x + rect.width - extend.x - elasticMargin.x;
    }
    if( _pos.y > rect.y - extend.y  - elasticMargin.y ) { // elastic part
      _pos.y = rect.y - extend.y - elasticMargin.y;
    } else if ( _pos.y < rect.y - rect.height + extend.y + elasticMargin.y ) {
      _pos.y = rect.y - rect.height + extend.y + elasticMargin.y;
    }
    Vector3 retpos = trans.parent.InverseTransformPoint(_pos);
    retpos.z = trans.localPosition.z;
    return retpos;
  }

  public bool isScrollAnimating { get; private set; }

  /// <summary>
  /// Flat distance over speed, kept between 0.1 and 3 seconds: 12 units at 8 units per second gives
  /// 1.5, and 0.2 units gives 0.1.
  /// </summary>
  public float GetAnimTimeByDistanceFrom(Vector3 wpos,float unitsPerSecond){
    float dist =Vector2.Distance(trans.position,wpos);
    return Mathf.Clamp(dist / unitsPerSecond,0.1f,3);
  }
 
  /// <summary>
  /// A negative animTime counts as 0 and moves at once, calling OnFinish before returning;
  /// otherwise a tween runs and isScrollAnimating stays true until it finishes.
  /// </summary>
  public void MovePosition(Vector2 wPos,AE.voidEmpty OnFinish = null,float animTime = 0) {
    animTime = Mathf.Max(0,animTime);
    if( animTime == 0 ) {
      trans.localPosition = ClampInBoundsPosition(wPos);
      if( OnFinish != null ) {
        OnFinish();
      }
    } else {
      isScrollAnimating = true;
      AE.Tween.Create(trans,AE.TweenParam.Position,animTime)
        .RangeEnd(ClampInBoundsPosition(wPos))
        .LerpMode(AE.TweenMode.SlowStartEnd)
        .LerpMode(AE.TweenMode.Smooth)
        .SetOnFinish((AE.Tween anim) => {
            if( OnFinish != null ) {
              OnFinish();
            }
            isScrollAnimating = false;
        })
        .Start();
    }
  }
	
}
