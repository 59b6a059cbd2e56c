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

        Engine.Run(3);
        Assert.True(go.transform.localScale.x > 1f && go.transform.localScale.x < 2f);

        Engine.Run(15);
        Assert.True(go.transform.localScale == new Vector3(2f, 2f, 2f));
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
        Assert.Equal("hint", parent.transform.GetChild(0).name);
    }
}
