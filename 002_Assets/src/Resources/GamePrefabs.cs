using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The prefabs that the code loads by name (Resources.Load, ResourcesLoader), in their plainest working form: an object
/// carrying the scripts, with one child object for each object their fields point at (Engine.AddPrefab), dressed with
/// the parts that the widgets among them need (Dress). The start and the tests register them, as Unity serves the
/// project's Resources folder; the start dresses its scenes' objects the same way.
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
		"PopUp-LotteryLoot", new[] { typeof(AEPopup), typeof(LotteryPopupLoot) },
		"PortalAnim", new[] { typeof(TeleportAnimHandler) },
		"LevelUpAnim", new[] { typeof(LevelUpAnimHandler) },
		"LotteryChestAnims", new[] { typeof(LotteryChestAnimHandler), typeof(BoxCollider2D) },
		"blacksmith_craft_anim", new[] { typeof(BlacksmithCraftAnimation) },
		"temple_animation", new[] { typeof(TempleAnimation) },
		"ToolTip", new[] { typeof(Tooltip) },
		"cutscene1/cutscene1", new[] { typeof(Canvas), typeof(CutsceneHelper) },
		"cutscene2/cutscene2", new[] { typeof(Canvas), typeof(CutsceneHelper) },
		"cutscene3/cutscene3", new[] { typeof(Canvas), typeof(CutsceneHelper) },
		// the monster skin that the tests' data name (blank art: a skeleton without animations), tapped on its collider
		"monsters/orc/orc", new[] { typeof(SkeletonAnimation), typeof(MonsterSkinOptions), typeof(BoxCollider2D), typeof(ITouchable2D) },
	};

	public static void Register()
	{
		for (int i = 0; i < prefabs.Length; i += 2)
			Dress(Engine.AddPrefab((string)prefabs[i], (Type[])prefabs[i + 1]));
		// the sprite managers that SpriteManager.findManagerByNameOrAdd loads from their bundle (their sprites are art)
		foreach (string manager in new[] { "blueprints", "consumables", "equippment", "essences", "inventory", "unique-items", "skills", "thumbnails", "npcs", "persistent_actions_icons" })
			Engine.AddPrefab("sprite_managers/" + manager, typeof(SpriteManager));
		Row<LotteryPopupLootItemUI>(Resources.Load<LotteryPopupLoot>("PopUp-LotteryLoot").scroll);
		// the premium store: its category tabs, its scroll view fitted to the screen, a pack's row (its buy button, the free
		// gems' watch button and timer)
		BuyPremiumPopUp store = Resources.Load<BuyPremiumPopUp>("OpenIABEventManager");
		store.bt_cgems.action = BuyPremiumPopUpButton.Action.CategoryGems;
		store.bt_ckeys.action = BuyPremiumPopUpButton.Action.CategoryKeys;
		store.bt_cdeals.action = BuyPremiumPopUpButton.Action.CategoryDeals;
		store.scrollView.gameObject.AddComponent<AEFitScreenLayoutAddon>();
		BuyPremiumPopupItem pack = Row<BuyPremiumPopupItem>(store.scrollView);
		pack.bt_watch.AddComponent<BuyPremiumPopUpButton>().action = BuyPremiumPopUpButton.Action.WatchVideoFreeGems;
		pack.lb_watch_timer.transform.SetParent(Child(pack.panel_free_gems, "timer").transform, false);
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

		// saved hidden: the request panel shows its error panel when a request fails, its update panel when the build is old
		UIErrorPanel requestPanel = Resources.Load<GameObject>("_SagaRequestComponent").GetComponent<UIErrorPanel>();
		requestPanel.panelNetworkError.gameObject.SetActive(false);
		requestPanel.panelNetworkUpdate.gameObject.SetActive(false);
	}

	/// <summary>
	/// What a prefab or a scene object carries beside its scripts' fields, for the widgets among them to wake: a scroll
	/// view's layout (room for every row), touch item, collider and content; a popup's background (sprite, collider,
	/// touch item) with the rest of the popup in its content; a drop-down list's collider; a bar's fill; a loading
	/// panel's fade clips, its hint and progress bar fading with animators of their own (UILoadPanel.showOnExit).
	/// </summary>
	public static void Dress(GameObject root)
	{
		foreach (AEScrollViewHandler s in root.GetComponentsInChildren<AEScrollViewHandler>(true))
		{
			if (s.GetComponent<tk2dUILayout>() == null)
			{
				tk2dUILayout layout = s.gameObject.AddComponent<tk2dUILayout>();
				layout.bMin = new Vector3(-50, -50, 0);
				layout.bMax = new Vector3(50, 50, 0);
			}
			Add<tk2dUIItem>(s.gameObject);
			Add<BoxCollider2D>(s.gameObject);
			tk2dUIScrollableArea area = s.GetComponent<tk2dUIScrollableArea>();
			area.contentContainer = area.contentContainer ?? Child(s.gameObject, "content");
		}
		foreach (AEPopup p in root.GetComponentsInChildren<AEPopup>(true))
		{
			foreach (Transform part in p.transform.Cast<Transform>().ToArray())
				if (part.gameObject != p.backgroud && part != p.content)
					part.SetParent(p.content, false);
			Add<tk2dSprite>(p.backgroud);
			Add<BoxCollider2D>(p.backgroud);
			Add<tk2dUIItem>(p.backgroud);
		}
		foreach (AEDropDownList d in root.GetComponentsInChildren<AEDropDownList>(true))
			Add<BoxCollider2D>(d.gameObject);
		foreach (HPBarHandler h in root.GetComponentsInChildren<HPBarHandler>(true))
			h.fill = h.fill ?? Child(h.gameObject, "fill").transform;
		foreach (AEProgressBar b in root.GetComponentsInChildren<AEProgressBar>(true))
			if (b.foreground != null)
				b.foreground.SetSprite("bar");
		foreach (UILoadPanel l in root.GetComponentsInChildren<UILoadPanel>(true))
		{
			Add<LoadPanelFade>(l.gameObject);
			l.itemInfo.animator = Add<Animator>(l.itemInfo.gameObject);
			Add<Animator>(l.progressBar.gameObject);
		}
	}

	/// <summary>
	/// The sample row of a scroll view, carrying the row's script T in its plainest form, dressed.
	/// </summary>
	public static T Row<T>(AEScrollViewHandler scroll) where T : Component
	{
		T row = Add<T>(scroll.scrollViewItemSample);
		Engine.AddViewChildren(row.gameObject, 0);
		Dress(row.gameObject);
		return row;
	}

	/// <summary>
	/// The object at path under parent, made where missing.
	/// </summary>
	public static GameObject Child(GameObject parent, string path)
	{
		Transform t = parent.transform;
		foreach (string name in path.Split('/'))
		{
			Transform c = t.Find(name);
			if (c == null)
			{
				c = new GameObject(name).transform;
				c.SetParent(t, false);
			}
			t = c;
		}
		return t.gameObject;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.GetComponent<T>() ?? go.AddComponent<T>();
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
