/*
 * Update offsets the object randomly around the position taken when a shake starts, shrinking the
 * offset linearly to zero over timeTotal, then puts it back.
 */
using UnityEngine;

// Shakes a slot's object around its place for a moment (a hit taken).
public class SlotShaker : MonoBehaviour {

    public float timeTotal = 0.3f;
    public float magnitude = 0.1f;

    private float timeLeft;
    private Vector3 restPosition;

    public void startShaking()
    {
        // The rest position is taken only when no shake is running, so a hit during a shake keeps
        // the first rest position instead of a shaken one.
        if (timeLeft <= 0)
        {
            restPosition = transform.localPosition;
        }
        timeLeft = timeTotal;
    }

    void Update()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft > 0)
            {
                float k = magnitude * timeLeft / timeTotal;
                Vector2 offset = Random.insideUnitCircle * k;
                transform.localPosition = restPosition + new Vector3(offset.x, offset.y, 0f);
            }
            else
            {
                transform.localPosition = restPosition;
            }
        }
    }
}
