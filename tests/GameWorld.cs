using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// What the tests share: a fresh world (engine, preferences and the game-server stand-in's data in folders of their own),
// a scene that runs the request callbacks, and frames run until something has happened.
public static class GameWorld
{
    /// <summary>
    /// One folder per test process, so test runs in parallel processes never share preferences or
    /// server data.
    /// </summary>
    static readonly string root = Path.Combine(Path.GetTempPath(), "saga-tests-" + Environment.ProcessId);

    public static string ServerData { get { return Path.Combine(root, "server"); } }

    // Empty world; the server answers from a copy of the sample player's data.
    public static void Reset()
    {
        RunUntil(() => !AE.UnifiedRequest.Requesting, 100);     // the last world takes the answers it waits for
        Engine.Reset();
        Chamber.ExitMap();     // no chamber is current, as after the game's own way out of the map
        AE.Utils.sceneBackStack.Clear();     // nor a way back
        // Prefs and server data both live under root, so this one delete leaves nothing of the
        // last world on disk.
        if (Directory.Exists(root))
            Directory.Delete(root, true);
        Directory.CreateDirectory(ServerData);
        // The server answers from a copy, so ServerDocument can overwrite answers without touching
        // the sample files in the output folder.
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "ServerData")))
            File.Copy(file, Path.Combine(ServerData, Path.GetFileName(file)));
        Environment.SetEnvironmentVariable("SAGA_DATA_PATH", Path.Combine(root, "prefs"));
        Environment.SetEnvironmentVariable("SAGA_SERVER_DATA", ServerData);
        PlayerPrefs.Reload();
        GamePrefabs.Register();
        // request handling as a fresh start finds it: no listeners or callbacks left by the last world, an error panel
        SagaRequestHandler.Instance.OnRequestStarted = null;
        SagaRequestHandler.Instance.OnRequestFinished = null;
        IScene.ExecuteOnMainThread.Clear();
        SagaRequestHandler.Instance.reset();
        // A static property, hence the null target; it is set through reflection.
        typeof(AE.PlayerData).GetProperty("Initialized").SetValue(null, false);     // the player's state not synced yet
        typeof(MapChaptersManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);     // no chapter seen yet
    }

    // A document of the server's data: the answer to a mode ("1" for StatusBarInfo...) or server.json ("server").
    public static void ServerDocument(string name, string json)
    {
        File.WriteAllText(Path.Combine(ServerData, name + ".json"), json);
    }

    // A running scene, so that request callbacks (IScene.ExecuteOnMainThread) are run; the game reaches each of its
    // scenes through the loading panel, so it is there (hidden).
    public static IScene Scene()
    {
        UILoadPanel.CreateSelf();
        return new GameObject("scene").AddComponent<IScene>();
    }

    // The player taps `item` once the screen takes touches again (no popup opening or closing).
    public static void Tap(tk2dUIItem item)
    {
        // Fails the test if touches stay off for the default 600 frames, rather than clicking a
        // screen that ignores it.
        Assert.True(RunUntil(() => tk2dUIManager.Instance.InputEnabled));
        tk2dUIManager.Instance.Click(item);
    }

    // The exceptions logged while `run` runs.
    public static List<string> Exceptions(Action run)
    {
        var exceptions = new List<string>();
        // Only LogType.Exception is kept; errors and warnings logged during `run` are not counted.
        Action<string, string, LogType> listen = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += listen;
        try
        {
            run();
        }
        finally
        {
            // Unsubscribed even when `run` throws (a failed assert), so later logs never reach
            // this list.
            Application.logMessageReceived -= listen;
        }
        return exceptions;
    }

    // Runs frames until done (or maxFrames), giving the server's worker threads time to answer.
    public static bool RunUntil(Func<bool> done, int maxFrames = 600)
    {
        // done is checked before each step, so a condition that already holds costs no frame.
        for (int i = 0; i < maxFrames; i++)
        {
            if (done())
                return true;
            Engine.Step();
            Thread.Sleep(1);
        }
        // The last frame's effects still count: after maxFrames steps, done is checked once more.
        return done();
    }
}
