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
		"_load-panel", new[] { typeof(UILoadPanel) },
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
		"LotteryChestAnims", new[] { typeof(LotteryChestAnimHandler) },
		"blacksmith_craft_anim", new[] { typeof(BlacksmithCraftAnimation) },
		"ToolTip", new[] { typeof(Tooltip) },
	};

	public static void Register()
	{
		for (int i = 0; i < prefabs.Length; i += 2)
			Engine.AddPrefab((string)prefabs[i], (Type[])prefabs[i + 1]);
	}
}
