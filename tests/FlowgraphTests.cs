using System.Collections.Generic;
using UnityEngine;
using flowgraph.nodes.common;
using flowgraph.nodes.data;
using flowgraph.nodes.logic;
using flowgraph.nodes.text;
using flowgraph.nodes.unity;
using Xunit;

public class FlowgraphTests
{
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
        bannerData.Link(show, "Value", "Object");
        show.Link(format, "Sync", "Sync");
        winner.Link(format, "Value", "0");

        graph.startGraph("Sync");
        Run(graph, 4);
        Assert.False(banner.activeSelf);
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
        Assert.Equal("lower", yes.getValue("Value"));
        Assert.Null(no.getValue("Value"));

        a.value = 7f;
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

        graph.setDataValue("items", new List<string> { "a", "b", "c" });
        graph.startGraph("Sync");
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
    public void ASignalFiresAfterItsTimeAndAStopNodeEndsIt()
    {
        Engine.Reset();
        var flag = new GameObject("Flag");
        flag.SetActive(false);
        var graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var signal = graph.addNode<Signal>();
        signal.Time = 1f;
        var stop = graph.addNode<Stop>();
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
        graph.syncNodes("OnPause", "Sync");
        Assert.True(pausePanel.activeSelf);

        graph.Stop();
        Assert.False(graph.isRunning);
        Assert.False(delay.isRunning);
        Run(graph, 5);
        Assert.Null(later.getValue("Value"));
    }
}
