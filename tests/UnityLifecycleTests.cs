/*
 * Tests three timed components under a frame loop that Engine.Run advances. Each test calls
 * Engine.Reset first so objects from earlier tests do not linger in the shared world. Each test
 * then checks a midway state before the final one.
 */
using UnityEngine;
using Xunit;

// The engine's state is one world per process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UnityLifecycleTests
{
    [Fact]
    public void ScaleAnimationStartsUpdatesAndRemovesItselfUnderTheFrameLoop()
    {
        Engine.Reset();
        var go = new GameObject("unit");
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        ScaleAnimation.CreateOrAdd(go, 0.5f, new Vector3(2f, 2f, 2f), true);

        // Three frames in, the scale lies strictly between start and target, so the change is
        // spread over frames.
        Engine.Run(3);
        Assert.True(go.transform.localScale.x > 1f && go.transform.localScale.x < 2f);

        Engine.Run(15);
        Assert.True(go.transform.localScale == new Vector3(2f, 2f, 2f));
        // Once done, the component must also have removed itself.
        Assert.Null(go.GetComponent<ScaleAnimation>());
    }

    [Fact]
    public void DeactivateWithDelayHidesItsObjectOnceItsTimeIsOver()
    {
        Engine.Reset();
        var parent = new GameObject("panel");
        var go = new GameObject("hint");
        go.transform.SetParent(parent.transform);
        DeactivateWithDelay.CreateOrAdd(go, 0.2f);

        Engine.Run(3);
        Assert.True(go.activeSelf);
        Engine.Run(5);
        Assert.False(go.activeSelf);
        // Deactivation leaves the object under its parent at child index zero.
        Assert.Equal("hint", parent.transform.GetChild(0).name);
    }

    [Fact]
    public void LockAnimUnlocksThroughItsCoroutineAndHidesAtItsEnd()
    {
        Engine.Reset();
        var go = new GameObject("lock");
        // Kept inactive until lockTop is assigned, so activation finds the sprite in place.
        go.SetActive(false);
        var anim = go.AddComponent<LockAnim>();
        anim.lockTop = new GameObject("top").AddComponent<tk2dSprite>();
        anim.lockTop.transform.SetParent(go.transform);
        go.SetActive(true);

        anim.Show(true, 0.2f);
        Engine.Run(15);
        Assert.True(go.activeSelf);
        Assert.True(anim.lockTop.transform.localEulerAngles == Vector3.zero);

        Engine.Run(60);
        Assert.False(go.activeSelf);
        // The range absorbs float drift around 330 degrees.
        Assert.InRange(anim.lockTop.transform.localEulerAngles.z, 329f, 331f);
    }
}
