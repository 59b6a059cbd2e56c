// The start, doing Unity's part: registers the build's scene list and the game's prefabs, loads scene 0 or the scene
// named on the command line, and runs the frame loop for the frames asked.   dotnet run --project Player [scene] [frames]
// A scene is its root objects, each carrying one of the scene's scripts in its plainest form (Engine.AddViewChildren);
// there is no other scene content.
using System;
using UnityEngine;

static class Program
{
    // build settings: scene name, then its root objects: a script, or the scripts that one object carries
    static readonly object[][] Scenes =
    {
        new object[] { "Init", typeof(SceneInit) },
        new object[] { "scene_intro", typeof(SceneIntro) },
        new object[] { "Login", typeof(LoginScene) },
        new object[] { "Map", typeof(MapIScene), typeof(AETopMenu), typeof(AETopMenuStamina), typeof(AETopMenuGems), typeof(AETopMenuLevel),
            typeof(FastMenu), typeof(AEUnitInfo), typeof(SceneBackgroundController), typeof(CameraManager), typeof(UILoadPanel),
            typeof(SplashOverlay), typeof(SceneBattle), typeof(BattleHandlerGenerator), typeof(EventSystemHelper),
            new[] { typeof(AEPopup), typeof(MapCityPopup) }, new[] { typeof(AEPopup), typeof(StaminaRefillPopup) },
            // the chambers that Chamber switches
            typeof(SceneMap), typeof(SceneAdventures), typeof(SceneSquad), typeof(SceneInventory), typeof(SceneBlacksmith), typeof(SceneShop),
            typeof(SceneMercenaries), typeof(SceneTavern), typeof(SceneTemple), typeof(SceneTraining), typeof(SceneVault), typeof(SceneLottery),
            typeof(SceneTournament) },
        new object[] { "scene_pve", typeof(BattleScene) },
        new object[] { "scene_cutscene", typeof(SceneCutscene) },
    };

    static int Main(string[] args)
    {
        GamePrefabs.Register();
        int index = 0;
        for (int i = 0; i < Scenes.Length; i++)
        {
            object[] scene = Scenes[i];
            if (args.Length > 0 && args[0] == (string)scene[0])
                index = i;
            Engine.AddScene((string)scene[0], () =>
            {
                for (int s = 1; s < scene.Length; s++)
                {
                    // its fields are set before it wakes, as a scene's are when Unity loads it
                    Type[] scripts = scene[s] as Type[] ?? new[] { (Type)scene[s] };
                    var root = new GameObject(scripts[scripts.Length - 1].Name);
                    root.SetActive(false);
                    foreach (Type script in scripts)
                        root.AddComponent(script);
                    Engine.AddViewChildren(root, 0);
                    root.SetActive(true);
                }
            });
        }
        if (args.Length > 0 && args[0] != (string)Scenes[index][0])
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
}
