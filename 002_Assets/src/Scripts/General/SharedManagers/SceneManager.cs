/*
 * Lazily created singleton that drives scene changes. changeSceneAsync stores the data for the
 * next scene in userData and records the target on the current IScene. It then either starts the
 * async level load at once, or flags the scene to wait for the load panel's fade, leaving the load
 * to resumeSavedChangeSceneAsync. changeSceneAsyncEx first redirects certain targets to tutorial
 * cutscenes. A static stack of ScenePair lets push and pop return to an earlier scene together
 * with its data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Scene manager.
/// 
/// This manager controls the scene flow.
/// 
/// </summary>
public class SceneManager {
    public delegate void SceneCallback(string sceneName);

	/// <summary>
	/// Data for the scene being entered, which it reads after loading (for example SceneCutscene).
	/// Every change overwrites it.
	/// </summary>
	public object userData;
	/// <summary>
	/// Set when an async change begins; used only for the load-time log.
	/// </summary>
	public DateTime _timer;

	public event SceneCallback OnSceneTransitionBegin;
	public event SceneCallback OnSceneTransitionEnd;
	public event SceneCallback OnSceneChanged;

    public class ScenePair
    {
        public string sceneId;
        public object userData;

        public ScenePair(string sid, object data = null)
        {
            sceneId = sid;
            userData = data;
        }
    }
    /// <summary>
    /// Static, but created in the instance constructor, so it is null until sharedManager is first
    /// read.
    /// </summary>
    public static Stack<ScenePair> sceneStack;

    private SceneManager ()
    {
        sceneStack = new Stack<ScenePair>();
    }
    
    private static SceneManager _instance = null;
    
    public static SceneManager sharedManager
    {
        get 
        {
            if (_instance == null)
            {
                _instance = new SceneManager();
            }
            return _instance;
        }
    }

    public void changeSceneAsync(string sceneID, object data = null)
    {
        MonoBehaviour.print("Changing scene asyc to " + sceneID);
        AE.Utils.print("Changing scene asyc to " + sceneID);

		var currentScene = IScene.CurrentScene;

		if (currentScene != null)
		{
            _timer = DateTime.Now;
			userData = data;
			currentScene.sceneNameForAsyncLoad = sceneID;

			if (OnSceneTransitionBegin != null)
				OnSceneTransitionBegin(sceneID);
            
            // Only these three load types show the panel on exit; any other type loads at once.
            if (currentScene.loadType == SceneLoadType.ShowOnExit || currentScene.loadType == SceneLoadType.ShowOnInitAndExit || 
                currentScene.loadType == SceneLoadType.DontAutoHideOnInit)
            {
                // If the panel is already visible there is no fade to wait for.
                if (UILoadPanel.IsVisible)
                {
                    currentScene.StartCoroutine(this.changeSceneCoroutine());
                }
                else
                {
                    // When set, IScene.overrideShowType replaces the scene's loadShowEnd for the
                    // panel style. The wait-or-not choice below still reads loadShowEnd.
                    if (IScene.overrideShowType != SceneLoadShowType.Undefined)
                        UILoadPanel.ShowOnExit(IScene.overrideShowType);
                    else
                        UILoadPanel.ShowOnExit(currentScene.loadShowEnd);


                    // Without ShowImmediate the load is deferred. The scene is flagged and told
                    // the fade started, and no coroutine is started here.
                    if ((currentScene.loadShowEnd & SceneLoadShowType.ShowImmediate) == 0)
                    {
                        currentScene._isChangingSceneToNextAndWaitingFadeEnd = true;
                        currentScene.OnLoadScreenFadeStart();
                        GameConsole.Log("SCENEMANAGER: Will wait FADE END");
                    }
                    else
                    {
                        currentScene.StartCoroutine(this.changeSceneCoroutine());
                    }
                }
            }
            else
            {
                currentScene.StartCoroutine(this.changeSceneCoroutine());
            }
        }
        else
        {
            GameConsole.LogError("Changing scene to " + sceneID + " FAILED. Currentscene is null!");
        }
    }

    public void changeSceneAsyncEx(string sceneID, object data = null)
    {
        MonoBehaviour.print("Changing scene asyc Ex to " + sceneID);
        AE.Utils.print("Changing scene asyc Ex to " + sceneID);

        // Detecta as transições que de scene para scene e altera-se o comportamento do transição
        if (sceneID == SceneIDs.PVE)
        {
            var battleInfo = data as BattleInfo;

            if (data != null)
            {
                // Maps subquest ids to the cutscene played before that battle. A match sends the
                // player to the Cutscene scene with PVE and the battle data as its next scene.
                // useEx stays false there, so the cutscene goes straight to PVE.
                var dict = new Dictionary<string, string>()
                {
                    { "tutor_encounter_01", "cutscene1/cutscene1" },
                };

                if (dict.ContainsKey(battleInfo.SubQuestId))
                {
                    SceneManager.sharedManager.changeSceneAsync(SceneIDs.Cutscene,
                        SceneCutscene.SceneCutsceneData.New(dict[battleInfo.SubQuestId],
                        sceneID, data));

                    return;
                }
            }
        }
        else if (sceneID == "Map")
        {
            // At State_05_00 this shows cutscene2 and advances to State_05_01. Because useEx is
            // true, leaving the cutscene comes back here: at State_05_01 it shows cutscene3 and
            // advances to State_06_00, after which Map loads normally.
            if (TutorialManager.Instance.CurrentStep == TutorialStep.State_05_00)
            {
                // mostrando tutorial do mapa
                SceneManager.sharedManager.changeSceneAsync(SceneIDs.Cutscene,
                    SceneCutscene.SceneCutsceneData.New("cutscene2/cutscene2",
                    sceneID, data, true));
                TutorialManager.Instance.SkipToStep(TutorialStep.State_05_01);
                return;
            }
            else if (TutorialManager.Instance.CurrentStep == TutorialStep.State_05_01)
			{
                // mostrando tutorial da Crew
                SceneManager.sharedManager.changeSceneAsync(SceneIDs.Cutscene,
                    SceneCutscene.SceneCutsceneData.New("cutscene3/cutscene3",
                        sceneID, data, true));
                TutorialManager.Instance.SkipToStep(TutorialStep.State_06_00);
                return;
            }
        }

        SceneManager.sharedManager.changeSceneAsync(sceneID, data);
    }

    public void changeSceneAsyncEx(string sceneID, object data, SceneLoadShowType type)
    {
        GameConsole.Log("Changing scene asyc Ex to " + sceneID);
        AE.Utils.print("Changing scene asyc Ex to " + sceneID);

        // Sets the static override before the change; it is not cleared here.
        IScene.overrideShowType = type;
        changeSceneAsyncEx(sceneID, data);
    }

	public void resumeSavedChangeSceneAsync()
	{
        GameConsole.Log("SCENEMANAGER: resumeSavedChangeSceneAsync");
		var currentScene = IScene.CurrentScene;

		if (currentScene != null)
		{
            GameConsole.Log("SCENEMANAGER: Start changeSceneCoroutine");
			currentScene.StartCoroutine(this.changeSceneCoroutine());
		}
	}

    private IEnumerator changeSceneCoroutine()
    {
        // Loads the name that changeSceneAsync stored on the scene that was current when the
        // coroutine started.
        AsyncOperation async = Application.LoadLevelAsync(IScene.CurrentScene.sceneNameForAsyncLoad);
        yield return async;

		DateTime _now = DateTime.Now;
		TimeSpan _time = _now - _timer;
        GameConsole.Log ("-->Scene " + GetType().Name + " loaded in " + _time.TotalSeconds + "(s)");
    }
    
    /// <summary>
    /// A synchronous load that raises no transition events and shows no load panel.
    /// </summary>
    public void changeScene(string sceneID, object data = null)
    {
        userData = data;
        Application.LoadLevel(sceneID);
    }

    /// <summary>
    /// Saves the current level name and its userData so that popScene can return with the same
    /// data.
    /// </summary>
    public void pushScene(string sceneID, object data = null)
    {
        var currentId = Application.loadedLevelName;
        var userData = this.userData;
        var pair = new ScenePair(currentId, userData);
        sceneStack.Push(pair);
        changeScene(sceneID, data);
    }
    
    public void popScene()
    {
        // Does nothing when the stack is empty.
        if (sceneStack.Count > 0) {
            var backPair = sceneStack.Pop();
            changeScene(backPair.sceneId, backPair.userData);
        }
    }

    public void pushSceneAsync(string sceneID, object data = null)
    {
        // save on stack
        var currentId = Application.loadedLevelName;
        var currentUserData = userData;
        var pair = new ScenePair(currentId, currentUserData);
        sceneStack.Push(pair);
        changeSceneAsync(sceneID, data);
    }
    
    public void popSceneAsync()
    {
        // Does nothing when the stack is empty; otherwise it returns asynchronously to the saved
        // scene with its data.
        if (sceneStack.Count > 0) {
            var pair = sceneStack.Pop();
            changeSceneAsync(pair.sceneId, pair.userData);
        }
    }
    
    public void resetStack()
    {
        sceneStack.Clear();
    }       

	public void callSceneTransitionBegin(string sceneId)
    {
		if (OnSceneTransitionBegin != null)
			OnSceneTransitionBegin(sceneId);
    }

    public void callSceneTransitionEnd(string sceneId)
    {
		if (OnSceneTransitionEnd != null)
			OnSceneTransitionEnd(sceneId);
    }

	public void callSceneChanged(string sceneId)
    {
		if (OnSceneChanged != null)
			OnSceneChanged(sceneId);
    }
}
