/*
 * Tests the AE UI layer under a simulated engine by building components on fresh GameObjects,
 * driving them through Input fields, direct tk2dUIManager calls or a set number of Engine.Run
 * frames, and checking sprites, transforms, colours and callbacks. Every test first resets the
 * engine or game world, so no objects, input flags or manager state carry over from another test.
 * Static helpers build the shared fixtures (drag slots, popups, lists, drop-down lists, progress
 * bars, tooltips) and turn world points into screen points for the test camera. Within a test the
 * order of calls matters, since each assertion reads the state left by the frames run before it.
 */
using System.Collections.Generic;
using System.Linq;
using AE;
using UnityEngine;
using Xunit;

public class UiFrameworkTests
{
    /// <summary>
    /// Maps a world point to pixels by scaling from the screen centre by half the screen height per
    /// 5 units: on a screen 720 pixels high, worldX 3 lands 3 / 5 × 360 = 216 pixels right of
    /// centre.
    /// </summary>
    static Vector2 ScreenAt(float worldX, float worldY = 0f)
    {
        // the test camera sits at the origin: 5 world units are half the screen's height
        return new Vector2(Screen.width / 2f + worldX / 5f * (Screen.height / 2f), Screen.height / 2f + worldY / 5f * (Screen.height / 2f));
    }

    // a tap of the mouse at a world point under the test camera, over three frames (down, held, up)
    internal static void Tap(float worldX, float worldY)
    {
        Input.mousePosition = ScreenAt(worldX, worldY);
        // Down is set for the first frame only, while MouseButtons stays set through the middle
        // frame, so the code under test sees the press edge, the hold and the release edge each on
        // a frame of its own.
        Input.MouseButtonsDown[0] = Input.MouseButtons[0] = true;
        Engine.Run(1);
        Input.MouseButtonsDown[0] = false;
        Engine.Run(1);
        Input.MouseButtons[0] = false;
        Input.MouseButtonsUp[0] = true;
        Engine.Run(1);
        // Up is cleared afterwards so the next frame run does not see a second release.
        Input.MouseButtonsUp[0] = false;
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

        // Press and Release go straight to the manager and bypass Input; while the item is held
        // the button shows tk2dSpriteClicked, and after release it must show the sprite set at
        // creation again.
        tk2dUIManager.Instance.Press(button.uiItem, Vector2.zero);
        Assert.Equal("bt_down", button.rend2.CurrentSprite.name);
        tk2dUIManager.Instance.Release(Vector2.zero, button.uiItem);

        // The handler has run exactly once, and only after the release.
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

        // With Active off, a click on the manager must not reach del_OnClick.
        button.Active = false;
        tk2dUIManager.Instance.Click(button.uiItem);
        Assert.Equal(0, clicks);

        button.Active = true;
        // With double clicks allowed, two clicks in a row with no frames between them count as one
        // click, not two.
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

        // The tween lasts one second: the test expects 15 frames to leave it partway, strictly
        // between 1 and 9, with no finish callback yet.
        Engine.Run(15);
        Assert.InRange(t.localPosition.x, 1f, 9f);
        Assert.Equal(0, finished);

        // Thirty more frames pass the full second, so the object rests at the end of its range and
        // the callback has run exactly once.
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
        // Adding TutorialFade hides its GameObject straight away.
        Assert.False(go.activeSelf);

        // Show starts from full transparency and reaches full opacity within 20 frames.
        fade.Show();
        Assert.Equal(0f, sprite.color.a);
        Engine.Run(20);
        Assert.Equal(1f, sprite.color.a, 3);

        // After Hide the object stays active while it fades; it becomes inactive only once alpha
        // reaches 0, 20 frames later.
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
        // The tween is stepped by hand with _Step, not through Engine.Run, so the time that passes
        // is exact.
        tween.Start();

        // Five steps of 0.25 s make 1.25 s, a quarter second past the length. OneWay clamps at x
        // 10 and stops. Loop is a quarter of the way into its next pass, so x is 2.5 and it keeps
        // playing. PingPong is a quarter second into a new half-second outward leg, so x is 0.25 /
        // 0.5 × 10 = 5, with the finish callback run twice by then. PingPongOnce is back at 0 and
        // stopped.
        for (int i = 0; i < 5; i++)
            tween._Step(0.25f);

        Assert.Equal(x, t.localPosition.x, 3);
        Assert.Equal(playing, tween.IsPlaying);
        Assert.Equal(ends, finished);
    }

    [Fact]
    public void ATweenBehaviourDisabledAfterItsTweenEndedLeavesTheTweenThatReusedItRunning()
    {
        Engine.Reset();
        var badge = new GameObject("badge");
        badge.AddComponent<TweenBehaviour>();
        Engine.Run(45);     // its one-way tween of a second ends and goes back to the pool
        var t = new GameObject("label").transform;
        // Per the test name, this new tween reuses the pooled one the badge's behaviour started.
        Tween.Create(t, TweenParam.Position, 1f).Range(Vector3.zero, new Vector3(10f, 0f, 0f)).Start();

        // Disabling the badge must not stop the tween that now runs for the label, which still has
        // to reach x 10.
        badge.SetActive(false);
        Engine.Run(45);
        Assert.Equal(10f, t.localPosition.x, 3);
    }

    [Theory]
    [InlineData(-250f, 1)]
    [InlineData(-40f, 0)]
    public void PagerGoesToTheNextPageAfterALongDragAndBackAfterAShortOne(float dragPixels, int page)
    {
        Engine.Reset();
        var go = new GameObject("pager");
        // The pager stays inactive until axis, page size, page count and handler are set, and is
        // only activated afterwards.
        go.SetActive(false);
        var pager = go.AddComponent<AEScrollPager>();
        pager.XorYAxis = true;
        pager.pageSize = 10f;
        pager.pageCount = 3;
        var changes = new List<int>();
        pager.del_OnChangePage = p => changes.Add(p);
        go.SetActive(true);

        // The mouse is pressed at one point, moved by dragPixels during the held frame, then
        // released, each on a frame of its own.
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
        // Thirty frames let the pager settle on its page.
        Engine.Run(30);

        // A drag of 250 pixels to the left moves on to page 1, placing the pager at x 10, while a
        // drag of 40 pixels falls back to page 0 at x 0.
        Assert.Equal(page, pager.currentPage);
        Assert.Equal(page * 10f, go.transform.localPosition.x, 3);
        // The page handler runs exactly once even when the pager returns to the page it started
        // on.
        Assert.Equal(new[] { page }, changes);
        // Input must be enabled again once the page is reached.
        Assert.True(tk2dUIManager.Instance.InputEnabled);
    }

    /// <summary>
    /// Records which drag callbacks reach each slot, and in what order, after the base class has
    /// handled them.
    /// </summary>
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

    /// <summary>
    /// Each slot gets a 2 × 2 collider centred at x, so a slot at 3 covers x 2 to 4: a release at 3
    /// lands inside it, while one at -3 lands outside every slot.
    /// </summary>
    static DropSlot NewSlot(string name, float x, AEDragnDropItem.DragDir dir, Camera cam)
    {
        var go = new GameObject(name);
        // The object is activated only once direction, camera, drag item and target list are set.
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
        // After six frames of holding the press, the drag item must be shown.
        Engine.Run(6);
        Assert.True(from.dragItem.gameObject.activeSelf);
        tk2dUIManager.Instance.Move(ScreenAt(releaseX), null);
        Engine.Run(1);
        // The drag item follows the pointer to the release point, to two decimals.
        Assert.Equal(releaseX, from.dragItem.position.x, 2);
        tk2dUIManager.Instance.Release(ScreenAt(releaseX), null);

        // On release the drag item is hidden whether the drop succeeded or not.
        Assert.False(from.dragItem.gameObject.activeSelf);
        Assert.Equal(new[] { source }, from.calls);
        // The target hears "received" only when the item was dropped on it, and the source hears
        // either "dropped" or "returned", each exactly once.
        Assert.Equal(target == null ? new string[0] : new[] { target }, to.calls);
    }

    // a popup as the screens hold one: a dark background that takes clicks, and the content it shows
    static AEPopup NewPopup(string id)
    {
        var go = new GameObject("popup_" + id);
        go.SetActive(false);
        var pop = go.AddComponent<AEPopup>();
        pop.id = id;
        // The background needs a sprite whose alpha can be faded, plus a collider and a UI item so
        // clicks on it reach the popup.
        pop.backgroud = new GameObject("background");
        pop.backgroud.transform.SetParent(go.transform, false);
        pop.backgroud.AddComponent<tk2dSprite>();
        pop.backgroud.AddComponent<BoxCollider2D>();
        pop.backgroud.AddComponent<tk2dUIItem>();
        pop.content = new GameObject("content").transform;
        pop.content.SetParent(go.transform, false);
        go.SetActive(true);
        Engine.Run(1);
        return pop;
    }

    [Fact]
    public void APopupGrowsIntoViewOverItsDarkenedBackgroundThenShrinksAwayAndCallsBackAtEachEnd()
    {
        GameWorld.Reset();
        AEPopup pop = NewPopup("craft");
        var calls = new List<string>();
        pop.OnDidShow += () => calls.Add("shown");
        pop.OnDidHide += () => calls.Add("hidden");
        var background = pop.backgroud.GetComponent<tk2dSprite>();
        Assert.False(pop.content.gameObject.activeSelf);

        // Looked up by its id to show that the popup created above is registered under it.
        AEPopup.GetPopUpByID("craft").Show();
        Assert.True(pop.content.gameObject.activeSelf);
        // Input stays disabled while the popup grows and is enabled again once it has fully
        // appeared.
        Assert.False(tk2dUIManager.Instance.InputEnabled);
        Engine.Run(2);
        // After two frames the content has partly grown; after five more it is at full scale, with
        // the background at alpha 0.75 and OnDidShow run once.
        Assert.InRange(pop.content.localScale.x, 0.26f, 0.99f);
        Engine.Run(5);
        Assert.Equal(1f, pop.content.localScale.x, 3);
        Assert.Equal(0.75f, background.color.a, 3);
        Assert.Equal(new[] { "shown" }, calls);
        Assert.True(tk2dUIManager.Instance.InputEnabled);
        Assert.True(AEPopup.AnyVisible);

        pop.Hide();
        // Seven frames of hiding fade the background to 0, deactivate both content and background
        // and run OnDidHide exactly once.
        Engine.Run(7);
        Assert.Equal(0f, background.color.a, 3);
        Assert.False(pop.content.gameObject.activeSelf);
        Assert.False(pop.backgroud.activeSelf);
        Assert.Equal(new[] { "shown", "hidden" }, calls);
        Assert.False(AEPopup.AnyVisible);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void AClickBesideThePopupHidesItUnlessItIsNotHideableSo(bool hideable, bool staysVisible)
    {
        GameWorld.Reset();
        AEPopup pop = NewPopup("inv_full");
        pop.HideableByVoidClick = hideable;
        pop.Show();
        Engine.Run(6);

        // A click on the background stands for a click beside the popup content.
        tk2dUIManager.Instance.Click(pop.backgroud.GetComponent<tk2dUIItem>());
        Engine.Run(6);
        // With HideableByVoidClick set, the popup is hidden with its content off; without it, both
        // stay shown.
        Assert.Equal(staysVisible, pop.Visible);
        Assert.Equal(staysVisible, pop.content.gameObject.activeSelf);
    }

    [Fact]
    public void NavigationShowsAPushedPopupOnceTheCurrentOneHasGoneAndAPullBringsThePreviousBack()
    {
        GameWorld.Reset();
        AEPopup first = NewPopup("unit_info"), second = NewPopup("buy_unit");
        var nav = new AEPopupNavigation();

        nav.Push("unit_info");
        Engine.Run(6);
        // A popup pushed while another is shown is not made visible at once.
        nav.Push("buy_unit");
        Assert.False(second.Visible);
        // Six frames later the first popup's content is off and the pushed one's is on, at index 1
        // of the navigation.
        Engine.Run(6);
        Assert.False(first.content.gameObject.activeSelf);
        Assert.True(second.content.gameObject.activeSelf);
        Assert.Equal("buy_unit", nav.GetPopUpByIndex(1));

        Engine.Run(6);
        // Pull hides the top popup and, 12 frames later, the previous one is visible again while
        // index 1 is empty.
        nav.Pull();
        Engine.Run(12);
        Assert.True(first.Visible);
        Assert.False(second.Visible);
        Assert.Null(nav.GetPopUpByIndex(1));
    }

    // a vertical list 10 units high (y 0 to -10) whose rows, 2 units each, show "item <row>" of a list of `count` items
    static AEScrollViewHandler NewList(System.Func<int> count, List<int> filled)
    {
        var go = new GameObject("list");
        go.SetActive(false);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<tk2dUIItem>();
        var layout = go.AddComponent<tk2dUILayout>();
        layout.bMin = new Vector3(0f, -10f, 0f);
        layout.bMax = new Vector3(4f, 0f, 0f);
        var area = go.AddComponent<tk2dUIScrollableArea>();
        area.contentContainer = new GameObject("content");
        area.contentContainer.transform.SetParent(go.transform, false);
        var list = go.AddComponent<AEScrollViewHandler>();
        list.itemExtend = 1f;
        list.rowSpacing = 0f;
        list.scrollViewItemSample = new GameObject("row");
        list.scrollViewItemSample.AddComponent<TMPro.TextMeshPro>();
        // The count is read through the delegate on each call, so a test can shrink the list later
        // by changing the variable.
        list.del_ItemsCount = () => count();
        list.del_SetItemAtRow = (cell, row) =>
        {
            cell.GetComponent<TMPro.TextMeshPro>().text = "item " + row;
            // Every row that is filled is logged, so a test can check which rows were refilled
            // after a scroll.
            filled.Add(row);
        };
        go.SetActive(true);
        Engine.Run(1);
        return list;
    }

    static List<string> RowsOnScreen(AEScrollViewHandler list)
    {
        var rows = new List<string>();
        foreach (TMPro.TextMeshPro label in list.ScrollView.contentContainer.GetComponentsInChildren<TMPro.TextMeshPro>())
        {
            Vector3 at = label.transform.position;
            if (at.y < 0f && at.y > -10f && at.z < 100f)   // put-away rows go far behind the camera
                rows.Add(label.text);
        }
        // Sorts by the number after "item " (the first five characters), so "item 10" comes after
        // "item 2", which a plain string sort would not do.
        rows.Sort((a, b) => int.Parse(a.Substring(5)).CompareTo(int.Parse(b.Substring(5))));
        return rows;
    }

    [Fact]
    public void AListFillsTheRowsInViewThroughItsScreensHandlerAndRefillsThemAsItScrolls()
    {
        Engine.Reset();
        var filled = new List<int>();
        AEScrollViewHandler list = NewList(() => 20, filled);
        // Ten units of view at 2 units per row show rows 0 to 4, and the container holds six
        // cells, one more than are in view.
        Assert.Equal(new[] { "item 0", "item 1", "item 2", "item 3", "item 4" }, RowsOnScreen(list));
        Assert.Equal(6, list.ScrollView.contentContainer.transform.childCount);

        filled.Clear();
        list.SetScrollToItem(10);
        Engine.Run(1);
        Assert.Equal(new[] { "item 10", "item 11", "item 12", "item 13", "item 14" }, RowsOnScreen(list));
        // Scrolling to row 10 refills the five rows in view and the spare sixth, 10 to 15, while
        // the cell count stays at 6, so cells are reused rather than added.
        Assert.Equal(new[] { 10, 11, 12, 13, 14, 15 }, filled.OrderBy(r => r));
        Assert.Equal(6, list.ScrollView.contentContainer.transform.childCount);
    }

    [Fact]
    public void WhenItsItemsDwindleAListPutsItsSpareRowsAwayAndComesBackWithinItsLength()
    {
        Engine.Reset();
        int count = 20;
        AEScrollViewHandler list = NewList(() => count, new List<int>());
        list.SetScrollToItem(10);
        Engine.Run(1);

        count = 3;
        // One frame is enough for the list to notice the new count.
        Engine.Run(1);
        Assert.Equal(new[] { "item 0", "item 1", "item 2" }, RowsOnScreen(list));
        // With 3 items the list is back at position 0 and shows rows 0 to 2, while the row sample
        // stays active.
        Assert.Equal(0f, list.ContentPosition);
        Assert.True(list.scrollViewItemSample.activeSelf);

        count = 0;
        Engine.Run(1);
        Assert.Empty(RowsOnScreen(list));
        // With no items no row is in view, and the sample itself is deactivated.
        Assert.False(list.scrollViewItemSample.activeSelf);
    }

    // a list of difficulties under the test camera: rows 1.2 units high, their centres at y -1, -2.2 and -3.4
    static AEDropDownList NewDropDown(List<int> chosen)
    {
        // A camera is created so that Tap's world-to-screen mapping applies, and the list is made
        // its child.
        var cam = new GameObject("camera").AddComponent<Camera>();
        var go = new GameObject("difficulty");
        go.SetActive(false);
        go.transform.SetParent(cam.transform, false);
        go.AddComponent<BoxCollider2D>();
        var list = go.AddComponent<AEDropDownList>();
        list.background = go.AddComponent<tk2dSlicedSprite>();
        list.itemSample = new GameObject("label").AddComponent<TMPro.TextMeshPro>();
        list.size_pixels = new Vector2(200f, 50f);
        list.margins_pixels = new Vector2(10f, 10f);
        list.del_OnSelectedIndexChanged = i => chosen.Add(i);
        go.SetActive(true);
        list.SetItems(new[] { "Easy", "Normal", "Hard" });
        return list;
    }

    static List<string> Labels(AEDropDownList list)
    {
        // Only labels whose renderer is enabled are counted, so entries hidden while the list is
        // folded are left out.
        return list.GetComponentsInChildren<TMPro.TextMeshPro>().Where(t => t.GetComponent<Renderer>().enabled).Select(t => t.text).ToList();
    }

    [Fact]
    public void ADropDownListUnfoldsOnATapAndATapOnAnEntryChoosesItAndFoldsItBack()
    {
        Engine.Reset();
        var chosen = new List<int>();
        AEDropDownList list = NewDropDown(chosen);
        // Folded, the list shows only its selected entry, which starts as the first one.
        Assert.Equal(new[] { "Easy" }, Labels(list));

        // A tap at y -1 hits the first row's centre and unfolds all three entries, with the
        // selected one drawn in color_selected.
        Tap(0f, -1f);
        Assert.Equal(new[] { "Easy", "Normal", "Hard" }, Labels(list));
        Assert.Equal(list.color_selected, list.GetComponentsInChildren<TMPro.TextMeshPro>()[0].color);

        // A tap at y -3.4 hits the third row, which selects "Hard", reports index 2 once and folds
        // the list again.
        Tap(0f, -3.4f);
        Assert.Equal(new[] { "Hard" }, Labels(list));
        Assert.Equal("Hard", list.SelectedValue);
        Assert.Equal(new[] { 2 }, chosen);
    }

    [Fact]
    public void ATapBesideAnUnfoldedDropDownListFoldsItBackWithItsChoiceKept()
    {
        Engine.Reset();
        var chosen = new List<int>();
        AEDropDownList list = NewDropDown(chosen);
        Tap(0f, -1f);
        Assert.Equal(3, Labels(list).Count);

        // A point at x 4.5, y 3 lies outside the list, so it folds without firing the selection
        // handler.
        Tap(4.5f, 3f);
        Assert.Equal(new[] { "Easy" }, Labels(list));
        Assert.Empty(chosen);
    }

    // a bar 260 pixels wide with margins of 5: its fill is 250 pixels wide when full
    static AEProgressBar NewBar(bool clipped)
    {
        var go = new GameObject("xp_bar");
        go.SetActive(false);
        var bar = go.AddComponent<AEProgressBar>();
        // The sliced sprite read here is the bar's own, present once AEProgressBar has been added.
        go.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(260f, 30f);
        // Margins of 5 on each side leave 260 − 5 − 5 = 250 pixels of fill when the bar is full.
        bar.pixelsBMarginLeft = bar.pixelsBMarginRight = 5;
        if (clipped)
            bar.foregroundClipped = new GameObject("fill").AddComponent<tk2dClippedSprite>();
        else
        {
            bar.foreground = new GameObject("fill").AddComponent<tk2dSlicedSprite>();
            bar.foreground.SetSprite("bar_fill");
        }
        go.SetActive(true);
        return bar;
    }

    [Fact]
    public void AProgressBarFillsOverFramesToWhereItIsAnimatedAndCallsBackAtTheStartAndTheEnd()
    {
        Engine.Reset();
        AEProgressBar bar = NewBar(false);
        var calls = new List<string>();
        bar.del_OnStartAnimProgress = () => calls.Add("start");
        bar.del_OnEndAnimProgress = () => calls.Add("end");
        // At zero progress the sliced fill is hidden.
        Assert.False(bar.foreground.gameObject.activeSelf);

        // Animates from 0 to 0.8 over half a second, ending at 0.8 × 250 = 200 pixels; the start
        // callback fires as the animation begins and the end callback once it is over.
        bar.AnimateProgress(0f, 0.8f, 0.5f);
        Engine.Run(7);
        Assert.True(bar.foreground.gameObject.activeSelf);
        Assert.InRange(bar.foreground.dimensions.x, 20f, 180f);
        Assert.Equal(new[] { "start" }, calls);

        Engine.Run(10);
        Assert.Equal(200f, bar.foreground.dimensions.x, 2);
        Assert.Equal(new[] { "start", "end" }, calls);
    }

    [Fact]
    public void AProgressIsKeptBetweenEmptyAndFullAndAnEmptyBarShowsNoFill()
    {
        Engine.Reset();
        AEProgressBar sliced = NewBar(false), clipped = NewBar(true);

        // 1.7 is clamped to 1: the sliced fill is 250 pixels wide and the clipped fill's right
        // clip is 1.
        sliced.Progress = clipped.Progress = 1.7f;
        Assert.Equal(1f, sliced.Progress);
        Assert.Equal(250f, sliced.foreground.dimensions.x, 2);
        Assert.Equal(1f, clipped.foregroundClipped.clipTopRight.x);

        // A negative value counts as empty: the sliced fill is hidden and the clipped fill's clip
        // is at 0.
        sliced.Progress = clipped.Progress = -0.2f;
        Assert.False(sliced.foreground.gameObject.activeSelf);
        Assert.Equal(0f, clipped.foregroundClipped.clipTopRight.x);
    }

    static Tooltip NewTooltip(string id, string text)
    {
        var go = new GameObject("tooltip_" + id);
        go.SetActive(false);
        var tip = go.AddComponent<Tooltip>();
        tip.id = id;
        Engine.AddViewChildren(go, 0);
        tip.Text = text;
        go.SetActive(true);     // awake once (so FindByID knows it), then hidden until shown
        go.SetActive(false);
        return tip;
    }

    [Fact]
    public void ATooltipFadesInWithItsTextAndATapAnywhereFadesItAway()
    {
        Engine.Reset();
        Tooltip tip = NewTooltip("trap", "Traps hurt the whole squad");

        // Looked up by id, the tooltip is active within three frames and still partly faded.
        Tooltip.FindByID("trap").Show(Tooltip.Mode.Info);
        Engine.Run(3);
        Assert.True(tip.gameObject.activeSelf);
        Assert.InRange(tip.lb_desc.color.a, 0.01f, 0.99f);
        // Showing it again mid-fade still ends fully opaque at scale 1.
        tip.Show(Tooltip.Mode.Info);     // shown again while it still grows
        Engine.Run(10);
        Assert.Equal(1f, tip.lb_desc.color.a, 3);
        Assert.Equal(1f, tip.transform.localScale.x, 3);
        // Info mode sets the icon sprite the test expects, and the text is the one set at
        // creation.
        Assert.Equal("a155", tip.icon.CurrentSprite.name);
        Assert.Equal("Traps hurt the whole squad", tip.lb_desc.text);

        // A single frame with the mouse down anywhere makes the tooltip inactive at once; it then
        // fades over the next frames and turns its object off after 14 frames in all.
        Input.MouseButtonsDown[0] = true;
        Engine.Run(1);
        Input.MouseButtonsDown[0] = false;
        Assert.False(tip.Active);
        Engine.Run(4);
        Assert.InRange(tip.lb_desc.color.a, 0.01f, 0.99f);
        Engine.Run(10);
        Assert.False(tip.gameObject.activeSelf);
    }

    [Fact]
    public void ATooltipDismissesItselfAfterItsTimeAndATapOnItCallsItsHandlerFirst()
    {
        Engine.Reset();
        Tooltip tip = NewTooltip("dungeon", "Enter the dungeon");
        tip.autoDismissTime = 1f;
        int clicks = 0;
        tip.del_OnClick = () => clicks++;

        // With autoDismissTime at 1 s, the tooltip is still active after 25 frames, is dismissed
        // by 35, and has its object turned off by 50.
        tip.Show(Tooltip.Mode.Tap);
        Engine.Run(25);
        Assert.True(tip.Active);
        Engine.Run(10);
        Assert.False(tip.Active);
        Engine.Run(15);
        Assert.False(tip.gameObject.activeSelf);

        tip.Show(Tooltip.Mode.Tap);
        Engine.Run(2);
        // A click on the tooltip's UI item calls del_OnClick once and dismisses the tooltip within
        // the same call.
        tk2dUIManager.Instance.Click(tip.uiItem);
        Assert.Equal(1, clicks);
        Assert.False(tip.Active);
    }
}
