/*
 * Checks the game's server traffic through GameServer.Calls, where each call has a name as Key and
 * a JSON body as Value. GameWorld.ServerDocument sets what the test server answers, including
 * error answers. UnifiedRequest.Instance gathers input fields and request modes and sends them as
 * one call, and the parsed answer reaches its callback. Failing calls are retried and then end in
 * UIErrorPanel, with or without a Retry button. Tests record the call count first so they read
 * only the calls they cause.
 */
using System;
using System.Threading;
using AE;
using flowgraph.nodes.common;
using flowgraph.nodes.data;
using flowgraph.nodes.saga.cloud;
using SagaServer;
using UnityEngine;
using Xunit;

// Talking to the game server (UnifiedRequest, SagaRequest retries, the error panel), player-state sync, login data.
public class ServerTests
{
    [Fact]
    public void AUnifiedRequestCarriesItsModesAndFieldsInOneCallAndHandsTheParsedAnswerToItsCallbackOnTheMainThread()
    {
        GameWorld.Reset();
        GameWorld.Scene();
        // The callback's thread id is compared with this one to show the answer is handed over on
        // the main thread.
        int mainThread = Thread.CurrentThread.ManagedThreadId;
        DBOutput answer = null;
        int callbackThread = 0;
        int calls = GameServer.Calls.Count;

        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, "p42");
        UnifiedRequest.Instance.AppendInputField(InputParam.CountryCode, "DE");
        // Both modes go in one call; the body's mode field lists them by number, joined with a
        // comma.
        UnifiedRequest.Instance.AppendRequest(RequestMode.StatusBarInfo, RequestMode.MapInfo);
        UnifiedRequest.Instance.Send(data => { answer = data; callbackThread = Thread.CurrentThread.ManagedThreadId; });

        Assert.True(GameWorld.RunUntil(() => answer != null));
        Assert.Equal(mainThread, callbackThread);
        Assert.Equal(calls + 1, GameServer.Calls.Count);
        var body = GameServer.Calls[calls].Value;
        Assert.Equal("1,2", body["mode"].Value);
        Assert.Equal("p42", body["pid"].Value);
        Assert.Equal("DE", body["ccode"].Value);
        Assert.Equal("Wanderer", answer.StatusBarInfo.name.ToString());
        Assert.Equal(20f, answer.StatusBarInfo.StaminaCurrent);
        Assert.Equal("t01_tutor_00", answer.MapInfo.LastQuestID);
        // Requesting is false once the answer has been handed over.
        Assert.False(UnifiedRequest.Requesting);
    }

    [Fact]
    public void TheMapSceneSyncsThePlayerStateAndFillsTheTopMenuStamina()
    {
        // After MapTests.PlayersMap, PlayerData must hold the synced state, and the top menu's
        // stamina label shows current over max, 20/20.
        MapTests.PlayersMap();
        Assert.True(PlayerData.Initialized);
        Assert.Equal(50, (int)PlayerData.StatusBarInfo.gems);
        Assert.Equal(2, PlayerData.Inventory.items.Count);
        Assert.Equal(2, PlayerData.Squad.units.Count);
        Assert.Equal("t01_tutor_00", PlayerData.MapInfo.LastQuestID);
        Assert.NotNull(PlayerData.GoblinChest);
        Assert.Equal(20f, StaminaManager.Instance.StaminaMax);
        Assert.True(GameWorld.RunUntil(() => AETopMenuStamina.self.lb_stamina.text == "20/20"));
    }

    static UnifiedRequest SendStaminaRequest(Action<DBOutput> callback)
    {
        // Uses the shared UnifiedRequest.Instance and returns it, so a test can call restart on
        // the request it sent.
        UnifiedRequest request = UnifiedRequest.Instance;
        request.AppendInputField(InputParam.PlayerID, "p42");
        request.AppendRequest(RequestMode.GetStamina);
        request.Send(callback);
        return request;
    }

    [Fact]
    public void AFailedRequestIsTriedThreeTimesThenTheErrorPanelOffersARetryThatSendsItAgain()
    {
        GameWorld.Reset();
        GameWorld.Scene();
        // The stamina call gets an error answer from the server for as long as this document is in
        // place.
        GameWorld.ServerDocument("server", "{\"errors\": {\"70\": 401}}");
        int calls = GameServer.Calls.Count;
        DBOutput answer = null;

        SendStaminaRequest(data => answer = data);
        UIErrorPanel panel = UIErrorPanel.Current;
        Assert.True(GameWorld.RunUntil(() => panel.panelNetworkError.gameObject.activeSelf));
        // Five more frames after the panel shows still leave exactly three calls, so nothing
        // further is sent while the panel is up.
        Engine.Run(5);
        Assert.Equal(calls + 3, GameServer.Calls.Count);
        Assert.Null(answer);
        Assert.Equal(LocalLang.findTextWithStringId("txt_msg_request_failure"), panel.panelNetworkError.textDescription.text);
        Assert.True(panel.panelNetworkError.buttonRetry.gameObject.activeSelf);

        // The error entry is cleared before Retry is tapped, so the resent request succeeds and
        // the original callback gets the answer.
        GameWorld.ServerDocument("server", "{}");
        panel.panelNetworkError.buttonRetry.OnPointerClick(null);     // the player taps Retry
        Assert.True(GameWorld.RunUntil(() => answer != null));
        Assert.Equal(20f, answer.Stamina.staminaCurrent);
        Assert.False(panel.panelNetworkError.gameObject.activeSelf);
    }

    [Fact]
    public void MaintenanceEndsInTheErrorPanelWithoutRetry()
    {
        GameWorld.Reset();
        GameWorld.Scene();
        GameWorld.ServerDocument("server", "{\"errors\": {\"70\": 880}}");
        UIErrorPanel panel = UIErrorPanel.Current;

        SendStaminaRequest(null);
        Assert.True(GameWorld.RunUntil(() => panel.panelNetworkError.gameObject.activeSelf));
        Assert.Equal(LocalLang.findTextWithStringId("txt_msg_server_maintenance"), panel.panelNetworkError.textDescription.text);
        // No Retry button is offered for this error.
        Assert.False(panel.panelNetworkError.buttonRetry.gameObject.activeSelf);
    }

    [Fact]
    public void ARequestSentAgainAfterItWasAnsweredIsRefusedAsRepeatedAndTheGameMustRestart()
    {
        GameWorld.Reset();
        GameWorld.Scene();
        UIErrorPanel panel = UIErrorPanel.Current;
        DBOutput answer = null;
        UnifiedRequest request = SendStaminaRequest(data => answer = data);
        Assert.True(GameWorld.RunUntil(() => answer != null));

        request.restart();                                  // its id goes again: the server has answered it
        Assert.True(GameWorld.RunUntil(() => panel.panelNetworkError.gameObject.activeSelf));
        Assert.Equal(LocalLang.findTextWithStringId("txt_msg_request_restart"), panel.panelNetworkError.textDescription.text);
        Assert.False(panel.panelNetworkError.buttonRetry.gameObject.activeSelf);
    }

    [Fact]
    public void APvABattleNodeSendsThePlayerAndTheRivalAndOutputsTheBattleInfoTheServerAnswers()
    {
        GameWorld.Reset();
        GameWorld.Scene();
        // Single quotes keep the JSON readable inside a C# string, and Replace turns them into the
        // double quotes JSON needs.
        GameWorld.ServerDocument("requestBattlePvA", "{'battleInfo':{'playerUnits':[{'name':'rival','slot':'Front'}]}}".Replace('\'', '"'));
        PlayerInfo.sharedInstance.playerId = "p42";
        var graph = ScriptableObject.CreateInstance<Graph>();
        var rival = graph.addNode<StringMy>();
        rival.value = "p7";
        var pva = graph.addNode<RequestPvABattle>();
        // The StringMy node feeds the rival id p7 into the node's playerId input; the player's own
        // id comes from PlayerInfo, set above.
        rival.Link(pva, "Value", "playerId");
        graph.addNode<Start>().Link(pva, "Sync", "Sync");
        int calls = GameServer.Calls.Count;

        graph.startGraph("Sync");
        Assert.True(GameWorld.RunUntil(() => pva.getValue("battleInfo") != null));
        var sent = GameServer.Calls[calls];
        // The call is named after the request and carries the player's own id as pid0 and the
        // rival's as pid1.
        Assert.Equal("requestBattlePvA p42 p7", sent.Key + " " + sent.Value["pid0"].Value + " " + sent.Value["pid1"].Value);
        Assert.Equal("rival", ((BattleInfo)pva.getValue("battleInfo")).PlayerUnits[0].Name.ToString());
    }
}
