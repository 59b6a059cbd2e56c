/*
 * Points every active screen-space-camera canvas under this object at the battle camera, but only
 * once the full-screen loading screen has gone.
 */
using UnityEngine;
using System.Collections;

public class BattlePrefabHelper : MonoBehaviour {

	public Camera battleCamera;

	public BattleScene battleIScene;

	// Use this for initialization
	void Start () {
		
	}

	public void SetCanvasesCamera() {
		StartCoroutine(coSetCanvasesCamera());
	}

	IEnumerator coSetCanvasesCamera() {

		// Waits frame by frame while the loading overlay is shown; canvases are assigned only
		// afterwards.
		while(LoadingScreen.Instance.parent_fullscreen.activeSelf) {
			yield return new WaitForEndOfFrame();
		}

		AE.Utils.IterateChildren(transform, (Transform t) => {
			var c = t.GetComponent<Canvas>();
			if (c != null && c.gameObject.activeInHierarchy && c.renderMode == RenderMode.ScreenSpaceCamera) {
				c.worldCamera = battleCamera;
			}
		});
	}
}
