/*
 * Moves its object from its current position to a point along an arc: CreateOrAdd reuses or adds
 * the component and restarts it, and Update blends along the straight line each frame and lifts
 * the object sideways. At the end it stops, removing only this component when asked.
 */
using UnityEngine;

// Flies a trail (a projectile) to a point along an arc, in a given time.
public class TrailAnimation : MonoBehaviour {

    // the arc's height, as a part of the distance flown
    const float curveSize = 0.25f;

    private float timeTotal;
    private float curveSizeMultiplier;
    private bool autoRemove;

    private float timeElapsed;
    private bool animating;
    private Vector3 p0, p1;

    void Update() {
        if (animating) {
            timeElapsed += Time.deltaTime;

            // A time of zero or less puts the object at the end on the first frame.
            float t = timeTotal > 0 ? Mathf.Clamp01(timeElapsed / timeTotal) : 1f;
            Vector3 line = p1 - p0;
            Vector3 up = new Vector3(-line.y, line.x, 0f).normalized;
            // The lift is perpendicular to the line in the XY plane and peaks mid-flight: a 4-unit
            // flight with multiplier 1 rises 4 × 0.25 = 1 unit at t = 0.5 and 0 at both ends.
            float height = Mathf.Sin(t * Mathf.PI) * line.magnitude * curveSize * curveSizeMultiplier;
            transform.position = Vector3.Lerp(p0, p1, t) + up * height;

            if (t == 1.0f) {
                animating = false;

                if (autoRemove)
                    Destroy(this);
            }
        }
    }

    void startAnimation(Vector3 to, float time, float curveMultiplier, bool remove) {
        p0 = transform.position;
        p1 = to;
        timeTotal = time;
        timeElapsed = 0f;
        curveSizeMultiplier = curveMultiplier;
        autoRemove = remove;
        animating = true;
    }

    static public TrailAnimation CreateOrAdd(GameObject go, Vector3 to, float time, float curveMultiplier, bool remove = false) {
        TrailAnimation comp = go.GetComponent<TrailAnimation>();
        if (comp == null) comp = go.AddComponent<TrailAnimation>();
        comp.startAnimation(to, time, curveMultiplier, remove);
        return comp;
    }
}
