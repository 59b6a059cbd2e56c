/*
 * Builds small node graphs in code and drives them by hand. addNode creates the nodes, and Link
 * wires an output anchor of one node to an input anchor of another: Sync carries control, and
 * named anchors carry values. startGraph("Sync") runs the graph from its Start nodes, and
 * update(dt) advances timed nodes such as Delay, Signal and Foreach. Engine.Reset gives a fresh
 * world for each case; results are read back through getValue, isRunning and activeSelf.
 */
using System.Collections.Generic;
using UnityEngine;
using flowgraph.nodes.analitics;
using flowgraph.nodes.common;
using flowgraph.nodes.console;
using flowgraph.nodes.data;
using flowgraph.nodes.logic;
using flowgraph.nodes.text;
using flowgraph.nodes.saga.scene;
using flowgraph.nodes.saga.tutorial;
using flowgraph.nodes.unity;
using Xunit;

public class FlowgraphTests
{
    /// <summary>
    /// Advances the graph by fixed steps of dt seconds without running engine frames: 4 frames of
    /// 0.1 come to 0.4 s.
    /// </summary>
    static void Run(Graph graph, int frames, float dt = 0.1f)
    {
        for (int i = 0; i < frames; i++)
            graph.update(dt);
    }

    [Fact]
    public void AGraphStartedBySyncWaitsItsDelayThenShowsTheBannerAndFormatsTheWinner()
    {
        Engine.Reset();
        var banner = new GameObject("Banner");
        banner.SetActive(false);
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var delay = graph.addNode<Delay>();
        // At 0.1 s per frame, the 0.5 s delay is still waiting after 4 frames and done by the 6th.
        delay.Time = 0.5f;
        var bannerData = graph.addNode<Prefab>("Banner");
        bannerData.value = banner;
        var show = graph.addNode<SetActive>();
        var winner = graph.addNode<StringMy>();
        winner.value = "Hero";
        var format = graph.addNode<Format>();
        format.format = "{0} wins";
        start.Link(delay, "Sync", "Sync");
        delay.Link(show, "Sync", "Sync");
        // Data links carry values: the banner goes into SetActive's Object, and the winner's text
        // into Format's argument 0.
        bannerData.Link(show, "Value", "Object");
        show.Link(format, "Sync", "Sync");
        winner.Link(format, "Value", "0");

        graph.startGraph("Sync");
        Run(graph, 4);
        Assert.False(banner.activeSelf);
        // Format has no value until Sync reaches it.
        Assert.Null(format.getValue("Value"));

        Run(graph, 2);
        Assert.True(banner.activeSelf);
        Assert.Equal("Hero wins", format.getValue("Value"));
        Assert.False(delay.isRunning);
    }

    [Fact]
    public void IfElseSyncsOnTrueOrElseByComparingItsInputs()
    {
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var a = graph.addNode<Float>("A");
        var b = graph.addNode<Float>("B");
        a.value = 3f;
        b.value = 5f;
        var ifElse = graph.addNode<IfElse>();
        ifElse.operation = IfElse.Operation.Lower;
        // A's anchor type is set to Float, the type of both values linked in.
        ifElse.getInput("A").anchorType = AnchorType.Float;
        var yes = graph.addNode<Format>("yes");
        yes.format = "lower";
        var no = graph.addNode<Format>("no");
        no.format = "not lower";
        start.Link(ifElse, "Sync", "Sync");
        a.Link(ifElse, "Value", "A");
        b.Link(ifElse, "Value", "B");
        ifElse.Link(yes, "OnTrue", "Sync");
        ifElse.Link(no, "Else", "Sync");

        graph.startGraph("Sync");
        // 3 < 5, so only the OnTrue branch has run, and it ran within startGraph.
        Assert.Equal("lower", yes.getValue("Value"));
        Assert.Null(no.getValue("Value"));

        a.value = 7f;
        // 7 is not lower than 5, so the second start takes Else.
        graph.startGraph("Sync");
        Assert.Equal("not lower", no.getValue("Value"));
    }

    [Fact]
    public void ForeachStepsOneItemOfItsDataListPerFrameThenFinishes()
    {
        Engine.Reset();
        var done = new GameObject("Done");
        done.SetActive(false);
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var items = graph.addNode<Data>("items");
        var loop = graph.addNode<Foreach>();
        var text = graph.addNode<ToString>();
        var doneData = graph.addNode<Prefab>();
        doneData.value = done;
        var show = graph.addNode<SetActive>();
        start.Link(loop, "Sync", "Sync");
        items.Link(loop, "Value", "Array");
        loop.Link(text, "OnStep", "Sync");
        loop.Link(text, "Item", "data");
        loop.Link(show, "OnFinished", "Sync");
        doneData.Link(show, "Value", "Object");

        // The Data node titled items reads the value set on the graph under that name.
        graph.setDataValue("items", new List<string> { "a", "b", "c" });
        graph.startGraph("Sync");
        // Foreach steps one item per update (a, then b, then c), and OnFinished fires in the same
        // update as the last item.
        Run(graph, 1);
        Assert.Equal("a", text.getValue("result"));
        Run(graph, 1);
        Assert.Equal("b", text.getValue("result"));
        Assert.False(done.activeSelf);
        Run(graph, 1);
        Assert.Equal("c", text.getValue("result"));
        Assert.True(done.activeSelf);
        Assert.False(loop.isRunning);
    }

    [Fact]
    public void WhileAndDestroyObjectTakeWhatIsWiredToTheirInputs()
    {
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var items = graph.addNode<Data>("items");
        var loop = graph.addNode<While>();
        var text = graph.addNode<ToString>();
        start.Link(loop, "Sync", "Sync");
        items.Link(loop, "Value", "Array");
        loop.Link(text, "OnStep", "Sync");
        loop.Link(text, "Item", "data");

        graph.setDataValue("items", new[] { "a", "b" });
        graph.startGraph("Sync");
        // Unlike Foreach, While steps its first item within startGraph, and its Length output
        // holds the list's count.
        Assert.Equal("a", text.getValue("result"));
        Assert.Equal(2, loop.getValue("Length"));

        Engine.Reset();
        var banner = new GameObject("Banner");
        graph = ScriptableObject.CreateInstance<Graph>();
        var bannerData = graph.addNode<Prefab>();
        bannerData.value = banner;
        var destroy = graph.addNode<DestroyObject>();
        graph.addNode<Start>().Link(destroy, "Sync", "Sync");
        bannerData.Link(destroy, "Value", "Object");
        graph.startGraph("Sync");
        // Object.Destroy takes effect at the end of a frame, so one engine frame runs before the
        // check; banner == null uses Unity's destroyed-object equality.
        Engine.Run(1);
        Assert.True(banner == null);
    }

    [Fact]
    public void ASignalFiresAfterItsTimeAndAStopNodeEndsIt()
    {
        Engine.Reset();
        var flag = new GameObject("Flag");
        flag.SetActive(false);
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var signal = graph.addNode<Signal>();
        // At 0.25 s per frame, three frames make 0.75 s and the fourth fires the 1 s signal.
        signal.Time = 1f;
        var stop = graph.addNode<Stop>();
        // The Stop node ends the node set in nodeToGo, here the signal itself, and then syncs on.
        stop.nodeToGo = signal;
        var flagData = graph.addNode<Prefab>();
        flagData.value = flag;
        var show = graph.addNode<SetActive>();
        start.Link(signal, "Sync", "Sync");
        signal.Link(stop, "Sync", "Sync");
        stop.Link(show, "Sync", "Sync");
        flagData.Link(show, "Value", "Object");

        graph.startGraph("Sync");
        Run(graph, 3, 0.25f);
        Assert.False(flag.activeSelf);
        Run(graph, 1, 0.25f);
        Assert.True(flag.activeSelf);
        Assert.False(signal.isRunning);

        flag.SetActive(false);
        // Two more seconds pass without a second firing, since the signal has been stopped.
        Run(graph, 8, 0.25f);
        Assert.False(flag.activeSelf);
    }

    [Fact]
    public void SyncNodesReachesTheNodesOfATitleAndStopEndsTheRunningNodes()
    {
        Engine.Reset();
        var pausePanel = new GameObject("PausePanel");
        pausePanel.SetActive(false);
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var delay = graph.addNode<Delay>();
        delay.Time = 0.2f;
        var panelData = graph.addNode<Prefab>();
        panelData.value = pausePanel;
        var onPause = graph.addNode<SetActive>("OnPause");
        var later = graph.addNode<Format>();
        later.format = "too late";
        start.Link(delay, "Sync", "Sync");
        delay.Link(later, "Sync", "Sync");
        panelData.Link(onPause, "Value", "Object");

        graph.startGraph("Sync");
        // syncNodes sends Sync to the node titled OnPause, which has no link from Start.
        graph.syncNodes("OnPause", "Sync");
        Assert.True(pausePanel.activeSelf);

        // Stop ends the graph together with its running delay, so 'later' is never reached.
        graph.Stop();
        Assert.False(graph.isRunning);
        Assert.False(delay.isRunning);
        Run(graph, 5);
        Assert.Null(later.getValue("Value"));
    }

    // a SetActive node that shows `target` when synced
    static SetActive Shows(Graph graph, GameObject target)
    {
        // A Prefab node holds the object and feeds it to the SetActive's Object input.
        var data = graph.addNode<Prefab>();
        data.value = target;
        var show = graph.addNode<SetActive>();
        data.Link(show, "Value", "Object");
        return show;
    }

    static GameObject Hidden(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    [Fact]
    public void AFlowgraphSceneStartsItsGraphOnItsFirstFrameRunsItEachFrameAndStopsItWhenTheSceneGoes()
    {
        Engine.Reset();
        GameObject title = Hidden("Title"), menu = Hidden("Menu");
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var wait = graph.addNode<Delay>();
        wait.Time = 0.2f;
        var waitMore = graph.addNode<Delay>();
        waitMore.Time = 1f;
        SetActive showTitle = Shows(graph, title), showMenu = Shows(graph, menu);
        start.Link(wait, "Sync", "Sync");
        wait.Link(showTitle, "Sync", "Sync");
        showTitle.Link(waitMore, "Sync", "Sync");
        waitMore.Link(showMenu, "Sync", "Sync");
        GameObject root = Hidden("scene");
        root.AddComponent<FlowgraphScene>().graph = graph;
        // Activating the root doesn't start the graph yet; the graph starts on the first engine
        // frame.
        root.SetActive(true);
        Assert.False(graph.isRunning);

        // Eight frames pass the 0.2 s wait, show the title and start the 1 s wait.
        Engine.Run(8);
        Assert.True(title.activeSelf);
        Assert.True(waitMore.isRunning);

        // Destroying the scene root stops the graph and its wait, so 40 more frames never show the
        // menu.
        Object.Destroy(root);
        Engine.Run(1);
        Assert.False(graph.isRunning);
        Assert.False(waitMore.isRunning);
        Engine.Run(40);
        Assert.False(menu.activeSelf);
    }

    [Fact]
    public void AnExecuteNodeRunsItsChildGraphAndGoesOnWhenTheChildReachesItsEnd()
    {
        Engine.Reset();
        GameObject done = Hidden("Done");
        var child = ScriptableObject.CreateInstance<Graph>();
        var childStart = child.addNode<Start>();
        var childWait = child.addNode<Delay>();
        childWait.Time = 0.3f;
        childStart.Link(childWait, "Sync", "Sync");
        // The child ends 0.3 s after its start, through an End node.
        childWait.Link(child.addNode<End>(), "Sync", "Sync");
        var graph = ScriptableObject.CreateInstance<Graph>();
        var execute = graph.addNode<Execute>();
        execute.childGraph = child;
        SetActive showDone = Shows(graph, done);
        graph.addNode<Start>().Link(execute, "Sync", "Sync");
        execute.Link(showDone, "Sync", "Sync");

        graph.startGraph("Sync");
        // Syncing Execute starts the child graph at once.
        Assert.True(child.isRunning);
        Run(graph, 2);
        Assert.False(done.activeSelf);

        // The third update of 0.1 s finishes the child's 0.3 s wait. Its End then syncs Execute
        // onward, and the parent keeps running.
        Run(graph, 1);
        Assert.True(done.activeSelf);
        Assert.False(child.isRunning);
        Assert.False(execute.isRunning);
        Assert.True(graph.isRunning);
    }

    [Fact]
    public void AnEndThatDoesNotSyncStopsTheChildAndItsNodeAndAnEndOfTheMainGraphStopsIt()
    {
        Engine.Reset();
        GameObject after = Hidden("After");
        var child = ScriptableObject.CreateInstance<Graph>();
        var end = child.addNode<End>();
        // With SyncNode false, reaching this End stops the child without syncing the Execute node
        // onward.
        end.SyncNode = false;
        var childWait = child.addNode<Delay>();
        childWait.Time = 5f;
        var childStart = child.addNode<Start>();
        childStart.Link(childWait, "Sync", "Sync");
        // Start syncs both the wait and the End, so the child stops in the same call that starts
        // it.
        childStart.Link(end, "Sync", "Sync");
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var execute = graph.addNode<Execute>();
        execute.childGraph = child;
        var wait = graph.addNode<Delay>();
        wait.Time = 5f;
        var soon = graph.addNode<Delay>();
        soon.Time = 0.15f;
        start.Link(execute, "Sync", "Sync");
        start.Link(wait, "Sync", "Sync");
        start.Link(soon, "Sync", "Sync");
        soon.Link(graph.addNode<End>(), "Sync", "Sync");
        execute.Link(Shows(graph, after), "Sync", "Sync");

        graph.startGraph("Sync");
        // Within startGraph, the child, its wait and Execute have all stopped and 'after' is never
        // shown, while the parent's 5 s wait runs on.
        Assert.False(child.isRunning);
        Assert.False(childWait.isRunning);
        Assert.False(execute.isRunning);
        Assert.False(after.activeSelf);
        Assert.True(wait.isRunning);

        // After 0.2 s, the 0.15 s delay reaches the main End, which stops the whole graph along
        // with its long wait.
        Run(graph, 2);
        Assert.False(graph.isRunning);
        Assert.False(wait.isRunning);
    }

    [Fact]
    public void ConsoleLogWritesItsTextToTheLogAndGoesOn()
    {
        Engine.Reset();
        GameObject next = Hidden("Next");
        var graph = ScriptableObject.CreateInstance<Graph>();
        var text = graph.addNode<StringMy>();
        text.value = "entering the dungeon";
        var log = graph.addNode<ConsoleLog>();
        text.Link(log, "Value", "text");
        graph.addNode<Start>().Link(log, "Sync", "Sync");
        log.Link(Shows(graph, next), "Sync", "Sync");
        var logged = new List<string>();
        System.Action<string, string, LogType> listen = (message, stack, type) => logged.Add(message);
        Application.logMessageReceived += listen;
        // The log is checked with the debug console on. The flag and the listener are undone in
        // finally, even if the start throws.
        GameConsole.isDebugOn = true;
        try
        {
            graph.startGraph("Sync");
        }
        finally
        {
            GameConsole.isDebugOn = false;
            Application.logMessageReceived -= listen;
        }

        Assert.Contains("entering the dungeon", logged);
        Assert.True(next.activeSelf);
    }

    /// <summary>
    /// Collects the analytics log lines written while the graph starts, then removes the listener.
    /// </summary>
    static List<string> AnalyticsEvents(Graph graph)
    {
        var sent = new List<string>();
        System.Action<string, string, LogType> listen = (message, stack, type) =>
        {
            if (message.StartsWith("GoogleAnalyticsV3.LogEvent"))
                sent.Add(message);
        };
        Application.logMessageReceived += listen;
        try
        {
            graph.startGraph("Sync");
        }
        finally
        {
            Application.logMessageReceived -= listen;
        }
        return sent;
    }

    [Fact]
    public void LogEventSendsItsFieldsWithTheLinkedInputsInTheirPlace()
    {
        GameWorld.Reset();
        var graph = ScriptableObject.CreateInstance<Graph>();
        var logEvent = graph.addNode<LogEvent>();
        logEvent.category = "battle";
        logEvent.action = "unset";
        var action = graph.addNode<StringMy>();
        action.value = "won";
        var value = graph.addNode<Number>();
        value.value = 3;
        action.Link(logEvent, "Value", "action");
        value.Link(logEvent, "Value", "value");
        graph.addNode<Start>().Link(logEvent, "Sync", "Sync");

        // The linked inputs replace the fields they are wired to: 'won' replaces 'unset', the
        // value is 3, and the label is empty.
        Assert.Equal(new[] { "GoogleAnalyticsV3.LogEvent(battle, won, , 3)" }, AnalyticsEvents(graph));
    }

    [Fact]
    public void LogEventOnceSendsItsEventOnlyTheFirstTimeEvenAfterARestart()
    {
        GameWorld.Reset();
        var graph = ScriptableObject.CreateInstance<Graph>();
        var logEvent = graph.addNode<LogEventOnce>();
        logEvent.category = "tutorial";
        logEvent.action = "first_battle";
        graph.addNode<Start>().Link(logEvent, "Sync", "Sync");

        Assert.Single(AnalyticsEvents(graph));
        // Reloading PlayerPrefs stands for a restart; the second start sends nothing.
        PlayerPrefs.Reload();
        Assert.Empty(AnalyticsEvents(graph));
    }

    // the scene list "Login" (a FlowgraphScene whose graph syncs `node` at its start), "Map" and "scene_cutscene"; Login loaded
    static void LoginSceneSyncing(Node node)
    {
        // The node's own graph gets a Start linked to it, so the node runs as the Login scene's
        // graph starts.
        Graph graph = node.graph;
        graph.addNode<Start>().Link(node, "Sync", "Sync");
        Engine.AddScene("Login", () =>
        {
            GameObject root = Hidden("login");
            root.AddComponent<FlowgraphScene>().graph = graph;
            root.SetActive(true);
        });
        Engine.AddScene("Map", () => new GameObject("map"));
        Engine.AddScene("scene_cutscene", () => new GameObject("cutscene"));
        // Scene 0 is Login, the first one added.
        Engine.LoadScene(0);
    }

    [Fact]
    public void AChangeSceneNodeLeavesTheSceneOfItsGraphForTheChosenOne()
    {
        Engine.Reset();
        var graph = ScriptableObject.CreateInstance<Graph>();
        var change = graph.addNode<ChangeScene>();
        change.sceneId = ESceneIDs.Map;
        LoginSceneSyncing(change);

        // Loading a scene takes frames, so up to 120 are run.
        Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "Map", 120));
        Assert.NotNull(GameObject.Find("map"));
        // After the change the map's root is present and the login root is gone.
        Assert.Null(GameObject.Find("login"));
    }

    [Fact]
    public void ACutsceneNodePlaysItsCutsceneSceneAndHandsItTheSceneToGoToNextWithItsData()
    {
        Engine.Reset();
        var graph = ScriptableObject.CreateInstance<Graph>();
        var cutscene = graph.addNode<Cutscene>();
        cutscene.cutsceneName = "cutscene1/cutscene1";
        cutscene.nextSceneId = ESceneIDs.PVE;
        var data = graph.addNode<StringMy>();
        data.value = "tutor_encounter_01";
        data.Link(cutscene, "Value", "data");
        LoginSceneSyncing(cutscene);

        Assert.True(GameWorld.RunUntil(() => Application.loadedLevelName == "scene_cutscene", 120));
        var next = Assert.IsType<SceneCutscene.SceneCutsceneData>(SceneManager.sharedManager.userData);
        Assert.Equal("cutscene1/cutscene1", next.cutsceneName);
        // The PVE id is handed over by its scene name, scene_pve, and the linked text goes along
        // as its data.
        Assert.Equal("scene_pve", next.nextSceneName);
        Assert.Equal("tutor_encounter_01", next.nextSceneData);
    }

    [Fact]
    public void ACutsceneNodeLeadingToASceneThatIsNotThereSyncsOnSceneNotFoundAndStays()
    {
        Engine.Reset();
        var graph = ScriptableObject.CreateInstance<Graph>();
        var cutscene = graph.addNode<Cutscene>();
        // 99 names no scene.
        cutscene.nextSceneId = (ESceneIDs)99;
        var notFound = graph.addNode<Format>();
        notFound.format = "no such scene";
        cutscene.Link(notFound, "OnSceneNotFound", "Sync");
        LoginSceneSyncing(cutscene);

        Engine.Run(10);
        Assert.Equal("no such scene", notFound.getValue("Value"));
        // The cutscene is never loaded: the graph syncs OnSceneNotFound and Login stays loaded.
        Assert.Equal("Login", Application.loadedLevelName);
    }

    [Fact]
    public void CheckTutorialStateSyncsOnActiveWhileTheCurrentStepIsInItsRangeElseOnInactive()
    {
        GameWorld.Reset();
        var graph = ScriptableObject.CreateInstance<Graph>();
        var check = graph.addNode<CheckTutorialState>();
        check.from = TutorialStep.State_05_00;
        check.to = TutorialStep.State_06_00;
        var active = graph.addNode<Format>("active");
        var inactive = graph.addNode<Format>("inactive");
        active.format = inactive.format = "synced";
        check.Link(active, "OnActive", "Sync");
        check.Link(inactive, "OnInactive", "Sync");
        graph.addNode<Start>().Link(check, "Sync", "Sync");

        // State_06_00 is the range's upper end and still counts as inside it.
        TutorialManager.Instance.SkipToStep(TutorialStep.State_06_00);
        graph.startGraph("Sync");
        Assert.Equal("synced", active.getValue("Value"));
        Assert.Null(inactive.getValue("Value"));

        // The next step, 06_01, falls outside the range, so OnInactive syncs.
        TutorialManager.Instance.SkipToStep(TutorialStep.State_06_01);
        graph.startGraph("Sync");
        Assert.Equal("synced", inactive.getValue("Value"));
    }
}
