/*
 * Shows a lock and can animate it: after an optional delay it shakes, turns its top piece and the
 * lock, slides the lock down and right, fades it, then deactivates it. Show resets both rotations
 * before each run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AE;

public class LockAnim : MonoBehaviour {
    public tk2dSprite lockTop;

    void Awake() {
        AE.Utils.FadeRecursive(transform, false, 0, 0);
    }

    public void Show(bool animate = false, float delay = 0) {
        gameObject.SetActive(true);
        // Clears the -10 and -30 degree turns a previous animation leaves behind.
        transform.localEulerAngles = Vector3.zero;
        lockTop.transform.localEulerAngles = Vector3.zero;
        AE.Utils.FadeRecursive(transform, true, 0, 0);

        if (animate) {
            StartCoroutine(coAnim(delay));
        }
    }

    IEnumerator coAnim(float delay) {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        AE.Utils.ShakeTransform(transform, (Random.insideUnitCircle.normalized) * .3f, .45f, 7, 0);
        yield return new WaitForSeconds(.5f);

        AE.Tween.Create(lockTop.transform, AE.TweenParam.Rotation, .75f).Range(Vector3.zero, Vector3.forward * -30f).LerpMode(AE.TweenMode.SlowEnd).Start();
        AE.Tween.Create(transform, AE.TweenParam.Rotation, .75f).Range(Vector3.zero, Vector3.forward * -10f).LerpMode(AE.TweenMode.SlowEnd).Start();
        // The end point is taken from the current localPosition, which Show never resets, so each
        // run moves the lock another (.5, -.5) further.
        AE.Tween.Create(transform, AE.TweenParam.Position, .75f).RangeEnd(transform.localPosition + new Vector3(.5f, -.5f, 0)).LerpMode(AE.TweenMode.SlowEnd).Start();

        yield return new WaitForSeconds(.1f);
        AE.Utils.FadeRecursive(transform, false, .75f, 0);

        // Matches the .75 second fade length before the object is deactivated.
        yield return new WaitForSeconds(.75f);
        gameObject.SetActive(false);
    }
}
