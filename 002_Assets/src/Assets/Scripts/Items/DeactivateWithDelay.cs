/*
 * Switches its GameObject off once timeTotal seconds have passed, counting either scaled or
 * unscaled time. The timer starts on enable when playOnStart is set, or through startAnimation and
 * CreateOrAdd.
 */
using UnityEngine;

public class DeactivateWithDelay : MonoBehaviour
{
    public bool playOnStart = false;

    public bool unscaledTime = false;

    public float timeTotal = 0.5f;

    private float timeElapsed = 0.0f;

    private bool animating = false;

    void OnEnable()
    {
        if (playOnStart)
        {
            timeElapsed = 0f;
            animating = true;
        }
    }
    
    void Update()
    {
        if (animating)
        {
            // Unscaled time keeps counting while Time.timeScale is 0, as during a pause.
            if (unscaledTime)
            {
                timeElapsed += Time.unscaledDeltaTime;
            }
            else
            {
                timeElapsed += Time.deltaTime;
            }

            float lerp = Mathf.Clamp01(timeElapsed / timeTotal);
            if (lerp == 1f)
            {
                animating = false;
                timeElapsed = 0;

                this.gameObject.SetActive(false);
            }
        }
    }

    public void startAnimation(float time)
    {
        this.timeElapsed = 0;
        this.timeTotal = time;
        this.animating = true;
    }

    /// <summary>
    /// Reuses an existing component on the object or adds one, then restarts the timer with the
    /// given time.
    /// </summary>
    public static DeactivateWithDelay CreateOrAdd(GameObject go, float time)
    {
        DeactivateWithDelay component = go.GetComponent<DeactivateWithDelay>();
        if (component == null)
        {
            component = go.AddComponent<DeactivateWithDelay>();
        }
        component.startAnimation(time);
        return component;
    }
}
