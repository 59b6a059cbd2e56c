using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene base.
/// 
/// The script on the root of every Unity scene of the game (SceneIntro, LoginScene, SceneCutscene, BattleScene...).
/// Unity's messages drive the hooks the scenes override: init when the scene is enabled, initDelayed before its first
/// frame, update each frame, OnFirstFrameDone once the first frame is over, dealloc when it is disabled or left,
/// onPause when the application is paused or resumed.
/// 
/// The loading panel (UILoadPanel) follows loadType:
///  - ShowOnExit: the panel covers the change to the next scene, and goes once that scene has done its first frame;
///  - ShowOnInitAndExit: the panel is shown when the scene starts too, and goes when the scene says it is ready (setReady);
///  - DontAutoHideOnInit: the panel of the previous scene stays until the scene says it is ready (setReady).
/// A change of scene that waits for the panel to fade in (SceneManager.changeSceneAsync) goes on from OnLoadScreenFadeEnd.
/// 
/// </summary>
public class IScene : MonoBehaviour
{
	// The scene that runs now (null between scenes)
	public static IScene CurrentScene = null;

	// Callbacks of requests answered on a worker thread (SagaRequest), run on the main thread by the scene's update
	public static readonly ConcurrentQueue<KeyValuePair<Action<SagaRequest>, SagaRequest>> ExecuteOnMainThread = new ConcurrentQueue<KeyValuePair<Action<SagaRequest>, SagaRequest>>();

	// Show type of the loading panel for the next change of scene only, instead of the scene's loadShowEnd
	public static SceneLoadShowType overrideShowType = SceneLoadShowType.Undefined;

	public SceneLoadType loadType = SceneLoadType.ShowOnExit;
	public SceneLoadShowType loadShowEnd = SceneLoadShowType.Undefined;

	// The scene that SceneManager loads once the loading panel is shown
	public string sceneNameForAsyncLoad;

	// SceneManager waits for the loading panel to fade in before it loads sceneNameForAsyncLoad
	public bool _isChangingSceneToNextAndWaitingFadeEnd = false;

	void OnEnable()
	{
		init();
	}

	void Start()
	{
		initDelayed();
	}

	void Update()
	{
		update();
	}

	void OnDisable()
	{
		dealloc();
	}

	void OnApplicationPause(bool pause)
	{
		onPause(pause);
	}

	/// <summary>
	/// The scene is enabled: it becomes the current scene, and shows the loading panel if it shows one on init.
	/// </summary>
	public virtual void init()
	{
		CurrentScene = this;

		// the override was for the change of scene that brought us here
		overrideShowType = SceneLoadShowType.Undefined;

		if (loadType == SceneLoadType.ShowOnInitAndExit && !UILoadPanel.IsVisible)
		{
			UILoadPanel.ShowOnEnter(loadShowEnd);
		}
	}

	/// <summary>
	/// Called before the first frame of the scene; OnFirstFrameDone follows at the end of that frame.
	/// </summary>
	public virtual void initDelayed()
	{
		StartCoroutine(waitFirstFrame());
	}

	IEnumerator waitFirstFrame()
	{
		yield return new WaitForEndOfFrame();

		OnFirstFrameDone();
	}

	/// <summary>
	/// Each frame: runs the request callbacks that wait for the main thread.
	/// </summary>
	public virtual void update()
	{
		RunMainThreadCalls();
	}

	/// <summary>
	/// Runs the request callbacks that wait for the main thread; the request component (SagaRequestComponent) runs
	/// them too, for the map scene has no IScene.
	/// </summary>
	public static void RunMainThreadCalls()
	{
		KeyValuePair<Action<SagaRequest>, SagaRequest> call;
		while (ExecuteOnMainThread.TryDequeue(out call))
		{
			call.Key(call.Value);
		}
	}

	/// <summary>
	/// The scene is disabled or left.
	/// </summary>
	public virtual void dealloc()
	{
		if (CurrentScene == this)
		{
			CurrentScene = null;
		}
	}

	/// <summary>
	/// The application is paused or resumed: the timers of the graphs stop meanwhile.
	/// </summary>
	public virtual void onPause(bool pause)
	{
		if (pause)
		{
			flowgraph.nodes.timer.StartTimer.pauseAllTimers();
		}
		else
		{
			flowgraph.nodes.timer.StartTimer.unpauseAllTimers();
		}
	}

	/// <summary>
	/// The first frame of the scene is done: a panel that only covered the change of scene goes (not one that covers
	/// a change the scene has started already).
	/// </summary>
	public virtual void OnFirstFrameDone()
	{
		GameConsole.Log("SCENE: " + GetType().Name + " first frame done");

		if (loadType == SceneLoadType.ShowOnExit && UILoadPanel.IsVisible && string.IsNullOrEmpty(sceneNameForAsyncLoad))
		{
			UILoadPanel.Hide();
		}
	}

	/// <summary>
	/// The scene is ready to be seen: the loading panel goes.
	/// </summary>
	public void setReady()
	{
		GameConsole.Log("SCENE: " + GetType().Name + " ready");

		if (UILoadPanel.IsVisible)
		{
			UILoadPanel.Hide();
		}
	}

	public virtual void OnLoaderVisibilityChanged(bool visible)
	{
		GameConsole.Log("LOAD: panel " + (visible ? "shown" : "hidden") + " over " + GetType().Name);
	}

	/// <summary>
	/// The loading panel starts to fade in before a change of scene.
	/// </summary>
	public virtual void OnLoadScreenFadeStart()
	{
		// no loading panel could be made: no fade will end, so the change goes on at once
		if (UILoadPanel.Current == null)
		{
			OnLoadScreenFadeEnd();
		}
	}

	/// <summary>
	/// The loading panel has faded in: a change of scene that waited for it goes on.
	/// </summary>
	public virtual void OnLoadScreenFadeEnd()
	{
		if (_isChangingSceneToNextAndWaitingFadeEnd)
		{
			_isChangingSceneToNextAndWaitingFadeEnd = false;
			SceneManager.sharedManager.resumeSavedChangeSceneAsync();
		}
	}

	/// <summary>
	/// The parameter at index of a console command, or defaultValue when the command has fewer.
	/// </summary>
	public static string getParsValue(string[] pars, int index, string defaultValue)
	{
		if (pars != null && index >= 0 && index < pars.Length)
		{
			return pars[index];
		}
		return defaultValue;
	}
}
