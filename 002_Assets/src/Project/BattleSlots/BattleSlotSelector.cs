/*
 * Animates an Image's colour between two colours each frame, fading in, out, or in and back out.
 * After each pass it restarts or stops. startAnimation resets the timer and stores the colours and
 * remaining repeats. Update consumes them and calls stopAnimation when no repeats are left.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleSlotSelector : MonoBehaviour
{
    public Image image;

    private int repeatCount;
    private SelectorAnimations animation;

    private float timeElapsed;
    private float timeTotal;

    private Color colorA;
    private Color colorB;

    private void Awake()
    { }

    private void Update()
    {
        if (animation != SelectorAnimations.None)
        {
            this.timeElapsed += Time.deltaTime;
            // progress runs from 0 to 1 over timeTotal and is clamped, so a frame that overshoots
            // lands exactly on the end colour.
            float progress = Mathf.Clamp01(timeElapsed / timeTotal);

            // The linear progress in time.
            if (this.animation == SelectorAnimations.FadeOut)
            {
                progress = 1f - progress;
            }
            else if (this.animation == SelectorAnimations.FadeInOut)
            {
                // FadeInOut folds time into a triangle. With timeTotal 0.5, elapsed 0.125 gives
                // 0.25 and then 0.5, while elapsed 0.375 gives 0.75 and then 1 - 0.5 = 0.5.
                if (progress < 0.5f)
                {
                    progress *= 2;
                }
                else
                {
                    progress = 1 - ((progress - 0.5f) * 2);
                }
            }

            this.image.color = Color.Lerp(colorA, colorB, progress);
            if (timeElapsed >= timeTotal)
            {
                // A negative count repeats forever because count-1 stays negative. A count of n
                // plays n more passes before stopping; for example, 2 gives three passes in all.
                if (repeatCount <= -1 || repeatCount > 0)
                {
                    this.startAnimation(animation, colorA, colorB, timeTotal, repeatCount-1);
                }
                else
                {
                    this.stopAnimation();
                }
            }
        }
    }

    public void startAnimation(SelectorAnimations type, Color a, Color b, float t = 0.5f, int count = 0)
    {
        this.animation = type;
        this.timeElapsed = 0;
        this.timeTotal = t;
        this.colorA = a;
        this.colorB = b;
        this.repeatCount = count;
    }

    public void stopAnimation()
    {
        this.animation = SelectorAnimations.None;
    }

    public void startAnimation(SelectorAnimations type, Color c, float t = 0.15f, int count = 0)
    {
        // The image's current colour is used as the start, so a new animation continues from
        // wherever the previous one left off.
        this.startAnimation(type, this.image.color, c, t, count);
    }
}
