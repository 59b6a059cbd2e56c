/*
 * Keeps one lazily created portal-animation object and plays one of two Spine animations on it,
 * chosen by direction. The object is built from a prefab and parented at the origin of the camera
 * manager's overAll transform. Show clones the matching sample on first use, activates it, starts
 * its animation and subscribes to Complete. The Complete handler unsubscribes and clears
 * IsPlaying, so Show calls made during playback are ignored. Hide clears and deactivates the last
 * shown clone but leaves IsPlaying to that handler. Destroy and OnDestroy both clear the static
 * reference, so the next Instance access builds a new object.
 */
using UnityEngine;
using Spine;

public class TeleportAnimHandler : MonoBehaviour {

	public SkeletonAnimation sample_from_dung;
	public SkeletonAnimation sample_to_dung;

	SkeletonAnimation from_dung;
	SkeletonAnimation to_dung;

	static TeleportAnimHandler instance;
	SkeletonAnimation current;
	bool lastFromDungeon;

	public static bool IsInstantiated {
		get;
		private set;
	}
	
	public static TeleportAnimHandler Instance {
		get {
			if (instance == null) {
				instance = ((GameObject)GameObject.Instantiate(ResourcesLoader.Load<GameObject>("PortalAnim.prefab", ResourcesLoaderType.LoadablePrefabs))).GetComponent<TeleportAnimHandler>();
				instance.transform.parent = CameraManager.self.overAll.transform;
				instance.transform.localPosition = Vector3.zero;
				IsInstantiated = true;
			}			
			return instance;
		}		
	}
	
	public static void Destroy() {
		if (instance != null) {
			GameObject.Destroy(instance.gameObject);
			IsInstantiated = false;
			instance = null;
		}
	}
	
	public bool IsPlaying {
		get;
		private set;
	}
	
	void Awake(){

		IsPlaying = false;
	}
	
	void OnDestroy() {
		IsInstantiated = false;
		instance = null;
	}

	SkeletonAnimation GetAnim(bool fromDungeon){

		if (fromDungeon) {

			if (from_dung == null) {
				from_dung = GameObject.Instantiate<SkeletonAnimation>(sample_from_dung);
				from_dung.transform.parent = transform;
				// Both clones sit at the same offset below this object's origin.
				from_dung.transform.localPosition = new Vector3(0f, -20.48f, 0f);
			}

			return from_dung;
		}
		
		if (to_dung == null) {
			to_dung = GameObject.Instantiate<SkeletonAnimation>(sample_to_dung);
			to_dung.transform.parent = transform;
			to_dung.transform.localPosition = new Vector3(0f, -20.48f, 0f);
		}
		
		return to_dung;
	}


	private void onAnimComplete (Spine.AnimationState state, int trackIndex, int loopCount) {

		state.Complete -= onAnimComplete;

		IsPlaying = false;
	}

	public void Show(bool fromDungeon){

		if(!IsPlaying){

			IsPlaying = true;

			lastFromDungeon = fromDungeon;

			AESoundManager.Instance.PlaySFX ("portal_enter", false, 0.1f);

			current = GetAnim(fromDungeon);
			current.gameObject.SetActive(true);
			current.AnimationName = "animation";
			current.state.Complete += onAnimComplete;
		}
	}

	public void Hide(){

		if (current != null) {

			current.AnimationName = string.Empty;
			current.gameObject.SetActive(false);
		}
	}
}
