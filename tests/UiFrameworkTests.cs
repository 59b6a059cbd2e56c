using System.Collections.Generic;
using AE;
using UnityEngine;
using Xunit;

public class UiFrameworkTests
{
    static Vector2 ScreenAt(float worldX)
    {
        // the test camera sits at the origin: 5 world units are half the screen's height
        return new Vector2(Screen.width / 2f + worldX / 5f * (Screen.height / 2f), Screen.height / 2f);
    }

    [Fact]
    public void ClickOnAButtonReachesItsHandlerAndShowsThePressedSprite()
    {
        Engine.Reset();
        var go = new GameObject("bt_ok");
        go.AddComponent<tk2dSprite>().SetSprite("bt_up");
        var button = go.AddComponent<AE.Button>();
        button.tk2dSpriteClicked = "bt_down";
        int clicks = 0;
        button.del_OnClick += () => clicks++;

        tk2dUIManager.Instance.Press(button.uiItem, Vector2.zero);
        Assert.Equal("bt_down", button.rend2.CurrentSprite.name);
        tk2dUIManager.Instance.Release(Vector2.zero, button.uiItem);

        Assert.Equal(1, clicks);
        Assert.Equal("bt_up", button.rend2.CurrentSprite.name);
    }

    [Fact]
    public void AnInactiveButtonTakesNoClickAndASecondQuickTapIsADoubleClickNotAClick()
    {
        Engine.Reset();
        var button = new GameObject("bt").AddComponent<AE.Button>();
        int clicks = 0;
        button.del_OnClick += () => clicks++;

        button.Active = false;
        tk2dUIManager.Instance.Click(button.uiItem);
        Assert.Equal(0, clicks);

        button.Active = true;
        button.allowDoubleClick = true;
        tk2dUIManager.Instance.Click(button.uiItem);
        tk2dUIManager.Instance.Click(button.uiItem);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void TweenMovesItsObjectOverFramesAndCallsBackAtItsEnd()
    {
        Engine.Reset();
        var t = new GameObject("label").transform;
        int finished = 0;
        Tween.Create(t, TweenParam.Position, 1f)
            .Range(Vector3.zero, new Vector3(10f, 0f, 0f))
            .SetOnFinish(anim => finished++)
            .Start();

        Engine.Run(15);
        Assert.InRange(t.localPosition.x, 1f, 9f);
        Assert.Equal(0, finished);

        Engine.Run(30);
        Assert.Equal(10f, t.localPosition.x, 3);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void TutorialFadeFadesInThenOutAndHidesItselfAtTheEnd()
    {
        Engine.Reset();
        var go = new GameObject("fade");
        go.AddComponent<tk2dSlicedSprite>();
        go.AddComponent<tk2dUIItem>();
        var fade = go.AddComponent<TutorialFade>();
        var sprite = go.GetComponent<tk2dSlicedSprite>();
        Assert.False(go.activeSelf);

        fade.Show();
        Assert.Equal(0f, sprite.color.a);
        Engine.Run(20);
        Assert.Equal(1f, sprite.color.a, 3);

        fade.Hide();
        Engine.Run(8);
        Assert.InRange(sprite.color.a, 0.01f, 0.99f);
        Assert.True(go.activeSelf);
        Engine.Run(12);
        Assert.Equal(0f, sprite.color.a, 3);
        Assert.False(go.activeSelf);
    }

    [Theory]
    [InlineData(TweenWrapMode.OneWay, 10f, false, 1)]
    [InlineData(TweenWrapMode.Loop, 2.5f, true, 1)]
    [InlineData(TweenWrapMode.PingPong, 5f, true, 2)]
    [InlineData(TweenWrapMode.PingPongOnce, 0f, false, 2)]
    public void TweenEndsWhereItsWrapModeSays(TweenWrapMode mode, float x, bool playing, int ends)
    {
        Engine.Reset();
        var t = new GameObject("icon").transform;
        int finished = 0;
        // one second in all (a ping-pong goes there in half of it and back in the other half)
        Tween tween = Tween.Create(t, TweenParam.Position, 1f)
            .Range(Vector3.zero, new Vector3(10f, 0f, 0f))
            .WrapMode(mode)
            .SetOnFinish(anim => finished++);
        tween.Start();

        for (int i = 0; i < 5; i++)
            tween._Step(0.25f);

        Assert.Equal(x, t.localPosition.x, 3);
        Assert.Equal(playing, tween.IsPlaying);
        Assert.Equal(ends, finished);
    }

    [Theory]
    [InlineData(-250f, 1)]
    [InlineData(-40f, 0)]
    public void PagerGoesToTheNextPageAfterALongDragAndBackAfterAShortOne(float dragPixels, int page)
    {
        Engine.Reset();
        var go = new GameObject("pager");
        go.SetActive(false);
        var pager = go.AddComponent<AEScrollPager>();
        pager.XorYAxis = true;
        pager.pageSize = 10f;
        pager.pageCount = 3;
        var changes = new List<int>();
        pager.del_OnChangePage = p => changes.Add(p);
        go.SetActive(true);

        Input.mousePosition = new Vector3(640f, 360f, 0f);
        Input.MouseButtonsDown[0] = true;
        Engine.Run(1);
        Input.MouseButtonsDown[0] = false;
        Input.MouseButtons[0] = true;
        Input.mousePosition = new Vector3(640f + dragPixels, 360f, 0f);
        Engine.Run(1);
        Input.MouseButtons[0] = false;
        Input.MouseButtonsUp[0] = true;
        Engine.Run(1);
        Input.MouseButtonsUp[0] = false;
        Engine.Run(30);

        Assert.Equal(page, pager.currentPage);
        Assert.Equal(page * 10f, go.transform.localPosition.x, 3);
        Assert.Equal(new[] { page }, changes);
        Assert.True(tk2dUIManager.Instance.InputEnabled);
    }

    class DropSlot : AEDragnDropItem
    {
        public readonly List<string> calls = new List<string>();

        protected override void DragEnd(bool isSource)
        {
            base.DragEnd(isSource);
            calls.Add(isSource ? "dropped" : "received");
        }

        protected override void DragCancel()
        {
            base.DragCancel();
            calls.Add("returned");
        }
    }

    static DropSlot NewSlot(string name, float x, AEDragnDropItem.DragDir dir, Camera cam)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        var slot = go.AddComponent<DropSlot>();
        slot.dragDir = dir;
        slot.camera = cam;
        slot.dragItem = new GameObject(name + "_drag").transform;
        slot.targets = new List<AEDragnDropItem>();
        go.SetActive(true);
        return slot;
    }

    [Theory]
    [InlineData(3f, "received", "dropped")]
    [InlineData(-3f, null, "returned")]
    public void DraggedItemLandsOnATargetOrReturns(float releaseX, string target, string source)
    {
        Engine.Reset();
        var cam = new GameObject("camera").AddComponent<Camera>();
        DropSlot from = NewSlot("from", 0f, AEDragnDropItem.DragDir.Send, cam);
        DropSlot to = NewSlot("to", 3f, AEDragnDropItem.DragDir.Receive, cam);
        from.targets.Add(to);
        tk2dUIItem item = from.GetComponent<tk2dUIItem>();

        tk2dUIManager.Instance.Press(item, ScreenAt(0f));
        Engine.Run(6);
        Assert.True(from.dragItem.gameObject.activeSelf);
        tk2dUIManager.Instance.Move(ScreenAt(releaseX), null);
        Engine.Run(1);
        Assert.Equal(releaseX, from.dragItem.position.x, 2);
        tk2dUIManager.Instance.Release(ScreenAt(releaseX), null);

        Assert.False(from.dragItem.gameObject.activeSelf);
        Assert.Equal(new[] { source }, from.calls);
        Assert.Equal(target == null ? new string[0] : new[] { target }, to.calls);
    }
}
