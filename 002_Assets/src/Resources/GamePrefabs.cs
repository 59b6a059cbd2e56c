using System;
using UnityEngine;

/// <summary>
/// The prefabs that the code loads by name (Resources.Load, ResourcesLoader), in their plainest working form: an object
/// carrying the scripts, with one child object for each object their fields point at (Engine.AddPrefab). The start
/// and the tests register them, as Unity serves the project's Resources folder.
/// </summary>
public static class GamePrefabs
{
	static readonly object[] prefabs =
	{
		"_SagaRequestComponent", new[] { typeof(UIErrorPanel), typeof(SagaRequestComponent) },
		"_google-analitics", new[] { typeof(GoogleAnaliticsComponent) },
		"_load-panel", new[] { typeof(UILoadPanel), typeof(LoadPanelFade) },
		"EventSystem", new[] { typeof(UnityEngine.EventSystems.EventSystem) },
		"tutorial_hand", new[] { typeof(TutorialHandControl) },
		"tutorial_fade", new[] { typeof(TutorialFade) },
		"red_notifier", new[] { typeof(RedNotifier) },
		"RankingUpAnimation", new[] { typeof(RankUpAnimHandler) },
		"PopUp-FullLoading+Camera", new[] { typeof(AELoadingScreenFull) },
		"OpenIABEventManager", new[] { typeof(BuyPremiumPopUp) },
		"CutSceneHandler", new[] { typeof(CutSceneHandler) },
		"PopUp-LotteryLoot", new[] { typeof(LotteryPopupLoot) },
		"PortalAnim", new[] { typeof(TeleportAnimHandler) },
		"LevelUpAnim", new[] { typeof(LevelUpAnimHandler) },
		"LotteryChestAnims", new[] { typeof(LotteryChestAnimHandler), typeof(BoxCollider2D) },
		"blacksmith_craft_anim", new[] { typeof(BlacksmithCraftAnimation) },
		"temple_animation", new[] { typeof(TempleAnimation) },
		"ToolTip", new[] { typeof(Tooltip) },
		"cutscene1/cutscene1", new[] { typeof(Canvas), typeof(CutsceneHelper) },
		"cutscene2/cutscene2", new[] { typeof(Canvas), typeof(CutsceneHelper) },
		"cutscene3/cutscene3", new[] { typeof(Canvas), typeof(CutsceneHelper) },
	};

	public static void Register()
	{
		for (int i = 0; i < prefabs.Length; i += 2)
			Engine.AddPrefab((string)prefabs[i], (Type[])prefabs[i + 1]);
		// the tutorial's cutscenes tell their texts; the map's five are blank, each ended by its skip button (CutSceneSkip)
		for (int i = 1; i <= 3; i++)
			Resources.Load<CutsceneHelper>("cutscene" + i + "/cutscene" + i).textStringId = "txt_cutscene_0" + i;
		CutSceneHandler cutSceneHandler = Resources.Load<CutSceneHandler>("CutSceneHandler");
		cutSceneHandler.cutscenes = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject cutscene = cutSceneHandler.cutscenes[i] = new GameObject("CutScene" + (i + 1));
			cutscene.transform.SetParent(cutSceneHandler.transform, false);
			cutscene.SetActive(false);
			cutscene.AddComponent<tk2dUIItem>();
			cutscene.AddComponent<CutSceneSkip>();
		}

		// the loading panel's hint and progress bar fade with animators of their own (UILoadPanel.showOnExit)
		UILoadPanel loadPanel = Resources.Load<UILoadPanel>("_load-panel");
		loadPanel.itemInfo.animator = loadPanel.itemInfo.gameObject.AddComponent<Animator>();
		loadPanel.progressBar.gameObject.AddComponent<Animator>();

		// saved hidden: the request panel shows its error panel when a request fails, its update panel when the build is old
		UIErrorPanel requestPanel = Resources.Load<GameObject>("_SagaRequestComponent").GetComponent<UIErrorPanel>();
		requestPanel.panelNetworkError.gameObject.SetActive(false);
		requestPanel.panelNetworkUpdate.gameObject.SetActive(false);
	}
}

/// <summary>
/// The loading panel's fade clips, in their plainest form: once the panel's animator is set visible, the fade in takes
/// fadeTime (none when set immediate) and ends with the clip's event OnFadeEnd; once set hidden, the fade out ends with
/// OnHidden, as the animation events of the prefab call them in Unity.
/// </summary>
public class LoadPanelFade : MonoBehaviour
{
	public float fadeTime = 0.25f;

	UILoadPanel panel;
	bool visible;
	float elapsed = -1f;

	void Awake()
	{
		panel = GetComponent<UILoadPanel>();
	}

	void Update()
	{
		bool nowVisible = panel.animator.GetBool("visible");
		if (nowVisible != visible)
		{
			visible = nowVisible;
			elapsed = 0f;
		}
		if (elapsed < 0f)
			return;
		elapsed += Time.unscaledDeltaTime;
		if (elapsed >= fadeTime || panel.animator.GetBool("immediate"))
		{
			elapsed = -1f;
			if (visible)
				panel.OnFadeEnd();
			else
				panel.OnHidden();
		}
	}
}
