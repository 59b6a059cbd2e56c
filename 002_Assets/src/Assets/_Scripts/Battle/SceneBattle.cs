/*
 * Drives the switch between map and battle. Enter shows a full-screen loading screen, disables the
 * map scene, frees unused assets, reloads the loadable-prefab bundles and creates the battle root
 * if it is missing. Exit destroys the battle root, clears battle caches and reloads bundles, then
 * re-enables the map. Both run as coroutines that poll a flag set by the bundle reload callback.
 * Every fourth exit reloads all bundle types instead of only the battle ones.
 */
using UnityEngine;
using System.Collections;

public class SceneBattle : MonoBehaviour
{
	public enum ExitMode {
		Default,
		Win,
		Lose
	}

	public static SceneBattle self;

	public GameObject battleRootSample;
	GameObject battleRoot;

	public BattlePrefabHelper battleHelper { get; private set; }

	public Camera battleCamera { get; private set; }

	/// <summary>
	/// True from Enter until the exit coroutine has finished unloading.
	/// </summary>
	public bool Active { get; private set; }

	void Awake() {
		self = this;
	}

	void OnDestroy() {
		self = null;
	}

	public void Enter() {
		Active = true;
		AE.Utils.print("Start Loading Battle Frame : " + Time.frameCount);
		EventSystemHelper.Instance.eventSystem.enabled = false;
		LoadingScreen.Instance.Show(LoadingScreen.Mode.FullScreen, LoadingScreen.TransitionMode.Fade);
		StartCoroutine(coEnter());
	}

	IEnumerator coEnter() {
		// Delays 0.6 s after the loading screen is shown before the map is torn down.
		yield return new WaitForSeconds(0.6f);

		MapIScene.self.enabled = false;
		Chamber.ExitMap();

		AE.Utils.print("===============BATTLE===================>>>> Clear PrefabManagers!");

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		// Loadable prefab singletons are destroyed before their bundles are unloaded and reloaded.
		DestroyLoadablePrefabs();

		bool reloadAssetBundles = false;
		AssetBundleHolder.Instance.UnloadReload(() => { reloadAssetBundles = true; }, ResourcesLoaderType.LoadablePrefabs);
		// Polls every 0.1 s until the UnloadReload callback sets the flag; if it never fires, the
		// coroutine never proceeds.
		while(!reloadAssetBundles) {
			yield return new WaitForSeconds(0.1f);
		}

		// The battle root is instantiated only when none exists, so repeated entries reuse it
		// until Exit destroys it.
		if(battleRoot == null) {
			battleRoot = Instantiate(battleRootSample) as GameObject;
			battleRoot.transform.parent = transform;
			battleRoot.transform.localPosition = Vector3.zero;
			battleCamera = battleRoot.GetComponent<Camera>();
			battleHelper =  battleRoot.GetComponent<BattlePrefabHelper>();
			Input2D.Instance.enabled = false;
		}
	}

	public void Exit(ExitMode mode) {
		// In tutorial step State_05_00 no loading screen is shown here; for that same step coExit
		// hides it at the end.
		if(TutorialManager.Instance.CurrentStep != TutorialStep.State_05_00)
			LoadingScreen.Instance.Show(LoadingScreen.Mode.FullScreen, LoadingScreen.TransitionMode.Fade);
		battleHelper.battleIScene.enabled = false;
		EventSystemHelper.Instance.eventSystem.enabled = false;

		// Clears the stored encounter id so no last started encounter stays recorded.
		if(UserPrefs.HasKey(UserPrefsKey.key_last_started_encounter_id)) {
			UserPrefs.RemoveKey(UserPrefsKey.key_last_started_encounter_id);
		}

		StartCoroutine(coExit(mode));
	}

	IEnumerator coExit(ExitMode mode) {
		AE.Utils.print("===============BATTLE===================>>>> Start Exit Battle");

		yield return new WaitForSeconds(0.5f);
		
		switch(mode) {
			case ExitMode.Win:
			case ExitMode.Lose:
				break;
			default:	// Default
				break;
		}

		// The battle root is destroyed after a 0.25 s delay, and the following 0.4 s wait lets
		// that happen before battle resources are cleared.
		Destroy(battleRoot, 0.25f);

		yield return new WaitForSeconds(0.4f);

		//Destroy ressources
		BattleSlotMonster.DestroyAll();
		BattleHandlerGenerator.self.Regenerate();

		AE.Utils.print("===============BATTLE===================>>>> Clear PrefabManagers!");
		PrefabManager.Clear();
		AE.Utils.print("===============BATTLE===================>>>> Clear ResourseAsyncLoaders!");
		ResourseAsyncLoader.Clear();
		AE.Utils.print("===============BATTLE===================>>>> SpriteManagers!");
		SpriteManager.DestroyRoot();
		AE.Utils.NullifySpriteRenderers();

		AE.Utils.print("===============BATTLE===================>>>> Unload Battle Asset Bundles!");
		bool reloadAssetBundles = false;

		// Counts exits; when battlesPast reaches 4 it resets to 0, destroys loadable prefabs and
		// reloads every loader type, otherwise only battleground, monster, thumbnail and full-icon
		// bundles.
		battlesPast++;
		if(battlesPast == reloadAllAssetBundlesAfterBattles) {
			battlesPast = 0;
			DestroyLoadablePrefabs();
			AssetBundleHolder.Instance.UnloadReload(() => { reloadAssetBundles = true; }, ResourcesLoaderTypeHelper.Array());
		} else {
			
			AssetBundleHolder.Instance.UnloadReload(() => { reloadAssetBundles = true; }, ResourcesLoaderType.BattleGrounds, ResourcesLoaderType.Monsters, ResourcesLoaderType.ThumbMonsters, ResourcesLoaderType.CharactersFullIcon);
		}

		// Unlike coEnter, this polls once per frame.
		while(!reloadAssetBundles)
			yield return new WaitForEndOfFrame();

		AE.Utils.print("===============BATTLE===================>>>> Resources.UnloadUnusedAssets && System.GC.Collect!");

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		Active = false;
		AE.Utils.print("===============BATTLE===================>>>> End Exit Battle");
		
		yield return new WaitForSeconds(0.4f);
		MapIScene.self.enabled = true;

		if(TutorialManager.Instance.CurrentStep == TutorialStep.State_05_00)
			LoadingScreen.Instance.Hide(LoadingScreen.Mode.None, LoadingScreen.TransitionMode.None);
	}

	/// <summary>
	/// Static, so the count carries over across SceneBattle instances.
	/// </summary>
	static int battlesPast = 0;
	static int reloadAllAssetBundlesAfterBattles {
		get {
			return 4;
		}
	}

	static readonly string[] unloadableSpriteManagers = {
		"SoundManager-Battle",
		"monsters-effects",
		"units-effects",
		"potions-effects",
		"loot-items/loot-items",
		"collections",
		"eq_slots",
		"cooldown",
		"monsters-thumbnails",
		"effects"
	};
	/// <summary>
	/// Calls the static Destroy of the sound, music and several animation and popup handlers; used
	/// before bundle reloads in Enter and on every fourth Exit.
	/// </summary>
	void DestroyLoadablePrefabs() {
		AESoundManager.Destroy();
		BackgroundMusic.Destroy();
		TeleportAnimHandler.Destroy();
		CutSceneHandler.Destroy();
		LotteryPopupLoot.Destroy();
		LotteryChestAnimHandler.Destroy();
	}
}
