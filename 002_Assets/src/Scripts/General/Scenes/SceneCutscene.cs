/*
 * Plays a cutscene scene. After the first frame it reads SceneCutsceneData from
 * SceneManager.userData, or builds a default that plays cutscene2 and then goes to Map. It loads
 * the cutscene prefab from Resources asynchronously, instantiates it, shows its localized text and
 * marks the scene ready. OnSkip then moves on to the next scene once, choosing changeSceneAsyncEx
 * or changeSceneAsync by the data's useEx flag.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Scene cutscene.
/// 
/// This scene launchs a cutscene, the player can't press back or anything, and later will go to the next scene that
/// contains a field nextSceneName, the next scene data is defined with the field "nextSceneData". 
/// 
/// </summary>
public class SceneCutscene : IScene
{
    public CutsceneText cutsceneText;
    public GameObject cutscene;
    public bool sent;
    private SceneCutsceneData data;

	public string default_cutscene = "cutscene2/cutscene2";

	public override void OnFirstFrameDone()
	{
		base.OnFirstFrameDone();

		// SceneManager.changeSceneAsync stores the data passed with the scene change in userData.
		// A value of any other type becomes null here and falls back to the default.
		data = SceneManager.sharedManager.userData as SceneCutsceneData;

		if (data == null) {
			data = new SceneCutsceneData ();
			data.cutsceneName = default_cutscene;
			data.nextSceneName = "Map";
			data.nextSceneData = null;
		}

		if (!string.IsNullOrEmpty(data.cutsceneName))
		{
            BeginLoadCutscene(data.cutsceneName);
        } else
		{
			UnityEngine.Debug.LogErrorFormat("Cutscene name can not be null!");
		}
	}

    private void BeginLoadCutscene(string cutsceneName)
    {
        StartCoroutine(LoadCutscene(cutsceneName));
    }

	private IEnumerator LoadCutscene(string cutsceneName)
	{
		var request = Resources.LoadAsync<GameObject>(cutsceneName);
		yield return request;

		OnCutsceneLoaded (request.asset as GameObject);
	}

	void OnCutsceneLoaded(GameObject cutscene)
	{
        // The prefab must carry a Canvas and a CutsceneHelper; the helper's text id is looked up
        // in LocalLang.
        this.cutscene = Instantiate (cutscene);
        this.cutscene.GetComponent <Canvas>().worldCamera = Camera.main;
		var helper = this.cutscene.GetComponent<CutsceneHelper> ();
        var textId = helper.textStringId;

        cutsceneText.initWithText(LocalLang.findTextWithStringId(textId));

		sent = false;

        setReady();
	}

	public void OnSkip()
	{
        // sent stops a second skip from starting a second scene change.
        if (!sent)
        {
            sent = true;
            // overrideShowType is read by SceneManager when it shows the load panel.
            overrideShowType = SceneLoadShowType.Transparent;
            // The Map tutorial cutscenes set useEx, so leaving cutscene2 goes back through
            // changeSceneAsyncEx. At step State_05_01 that call shows cutscene3 before Map. Battle
            // cutscenes leave useEx false and go straight to their battle.
            if (data.useEx)
            {
                SceneManager.sharedManager.changeSceneAsyncEx(data.nextSceneName, data.nextSceneData);
            } else
            {
                var battleInfo = data.nextSceneData as BattleInfo;
                // The first tutorial battle also uses a continuous progress bar.
                if (battleInfo != null && battleInfo.SubQuestId == "tutor_encounter_01")
                {
                    overrideShowType = SceneLoadShowType.ContinuousProgressBar | SceneLoadShowType.Transparent;
                }
                SceneManager.sharedManager.changeSceneAsync(data.nextSceneName, data.nextSceneData);
            }
        }
	}

    public class SceneCutsceneData
    {
        public string cutsceneName;
        public string nextSceneName;
        public object nextSceneData;
        public bool useEx;

        public static SceneCutsceneData New(string cutsceneName, string nextSceneName, object nextSceneData, bool useEx=false)
        {
            return new SceneCutsceneData()
            {
                nextSceneName = nextSceneName,
                nextSceneData = nextSceneData,
                cutsceneName = cutsceneName,
                useEx = useEx
            };
        }
    }
}
