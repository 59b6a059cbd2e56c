using UnityEngine;
using Spine;

/// The level-up animation played over the whole screen when the player reaches a new level during a quest
/// (SceneAdventures.RefreshLevelPanel). Play shows the new level and calls back once the animation has ended.
public class LevelUpAnimHandler : MonoBehaviour {

	public SkeletonAnimation anim;
	public TMPro.TextMeshPro lb_level;

	static LevelUpAnimHandler instance;
	AE.voidEmpty onComplete;

	public static LevelUpAnimHandler Instance {
		get {
			if (instance == null) {
				instance = ((GameObject)GameObject.Instantiate(ResourcesLoader.Load<GameObject>("LevelUpAnim.prefab", ResourcesLoaderType.LoadablePrefabs))).GetComponent<LevelUpAnimHandler>();
				instance.transform.parent = CameraManager.self.overAll.transform;
				instance.transform.localPosition = Vector3.zero;
			}
			return instance;
		}
	}

	public static void Destroy() {
		if (instance != null) {
			GameObject.Destroy(instance.gameObject);
			instance = null;
		}
	}

	void OnDestroy() {
		instance = null;
	}

	public void Play(int level, AE.voidEmpty onComplete) {
		this.onComplete = onComplete;
		lb_level.text = level.ToString();

		gameObject.SetActive(true);
		AESoundManager.Instance.PlaySFX("level_up", false, 0.1f);

		anim.AnimationName = "animation";
		anim.state.Complete += onAnimComplete;
	}

	private void onAnimComplete (Spine.AnimationState state, int trackIndex, int loopCount) {
		state.Complete -= onAnimComplete;

		anim.AnimationName = string.Empty;
		gameObject.SetActive(false);

		if (onComplete != null) {
			AE.voidEmpty del = onComplete;
			onComplete = null;
			del();
		}
	}
}
