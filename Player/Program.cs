// The start, doing Unity's part: registers the build's scene list (one root object per scene, carrying that scene's
// script once the script is in the build), loads scene 0 or the scene named on the command line, and runs the frame
// loop for the frames asked.   dotnet run --project Player [scene] [frames]
using System;
using UnityEngine;

static class Program
{
    // build settings: scene name, the script on its root object
    static readonly string[,] Scenes =
    {
        { "Init", "SceneInit" },
        { "scene_intro", "SceneIntro" },
        { "Login", "LoginScene" },
        { "Map", "MapIScene" },
        { "scene_pve", "BattleScene" },
        { "scene_cutscene", "SceneCutscene" },
    };

    static int Main(string[] args)
    {
        for (int i = 0; i < Scenes.GetLength(0); i++)
        {
            string scene = Scenes[i, 0];
            Type script = typeof(SceneIDs).Assembly.GetType(Scenes[i, 1]);
            if (script == null)
                Console.WriteLine("scene '" + scene + "': " + Scenes[i, 1] + " is not in the build yet");
            Engine.AddScene(scene, () =>
            {
                var root = new GameObject(scene);
                if (script != null)
                    root.AddComponent(script);
            });
        }
        int index = args.Length > 0 ? Array.FindIndex(Enumerable(), s => s == args[0]) : 0;
        if (index < 0)
        {
            Console.Error.WriteLine("no scene '" + args[0] + "' in the build settings");
            return 1;
        }
        int frames = args.Length > 1 ? int.Parse(args[1]) : 300;
        Engine.LoadScene(index);
        Engine.Run(frames);
        Console.WriteLine("ran " + frames + " frames; active scene '" + Engine.ActiveSceneName + "'");
        return 0;
    }

    static string[] Enumerable()
    {
        var names = new string[Scenes.GetLength(0)];
        for (int i = 0; i < names.Length; i++)
            names[i] = Scenes[i, 0];
        return names;
    }
}
