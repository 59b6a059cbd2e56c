/*
 * Tweens a GameObject's world position between two points over a set time with smoothstep easing,
 * then fires a one-shot finish event and can remove itself. CreateOrAdd reuses or attaches the
 * component and calls startAnimation, which resets the timer. Update does the per-frame
 * interpolation.
 */
using UnityEngine;
using AE;

public class MoveAnimation : MonoBehaviour {

    public delegate void OnFinishedDelegate(GameObject go);
    public event OnFinishedDelegate OnFinishedEvent;

    public float timeTotal = 0.5f;
    public bool autoRemove;

    private float timeElapsed;
    private bool animating;
    private Vector3 p0, p1;

    void Start()
    {
    }

    void Update()
    {
        if (animating)
        {
            timeElapsed += Time.deltaTime;

            // SmoothStep clamps its input, so once the elapsed time reaches timeTotal, t is
            // exactly 1 and the finish branch runs. For example, with timeTotal 0.5, at 0.25 s t
            // is 0.5 and the object sits at the midpoint.
            float t = Mathf.Clamp01(Mathf.SmoothStep(0.0f, 1.0f, timeElapsed / (timeTotal)));
            transform.position = Vector3.Lerp(p0, p1, t);
            if (t == 1.0f)
            {
                animating = false;
                timeElapsed = 0.0f;

                if (OnFinishedEvent != null)
                    OnFinishedEvent(gameObject);

                // Listeners are cleared after firing, so each startAnimation needs its own
                // subscription.
                OnFinishedEvent = null;

                // Destroy(this) removes only this component, not the GameObject.
                if (autoRemove)
                    Destroy(this);
            }
        }
    }

    public void startAnimation(Vector3 a, Vector3 b, float time, bool remove = false)
    {
        timeElapsed = 0.0f;
        timeTotal = time;
        autoRemove = remove;
        animating = true;

        p0 = a;
        p1 = b;
    }

    /// <summary>
    /// Restarts any animation already on the object. Its progress is lost, but its subscribers are
    /// kept.
    /// </summary>
    static public MoveAnimation CreateOrAdd(GameObject go, Vector3 a, Vector3 b, float time, bool remove = false)
    {
        MoveAnimation comp = go.GetComponent<MoveAnimation>();
        if (comp == null) comp = go.AddComponent<MoveAnimation>();
        comp.startAnimation(a, b, time, remove);
        return comp;
    }

    static public MoveAnimation CreateOrAdd(GameObject go, Vector3 b, float time, bool remove = false)
    {
        MoveAnimation comp = go.GetComponent<MoveAnimation>();
        if (comp == null) comp = go.AddComponent<MoveAnimation>();

        // Starts from wherever the object is now.
        var a = comp.transform.position;
        comp.startAnimation(a, b, time, remove);
        return comp;
    }
}
