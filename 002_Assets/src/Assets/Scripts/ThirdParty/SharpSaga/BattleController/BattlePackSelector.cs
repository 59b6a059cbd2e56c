/*
 * Keeps one background pack under this object: changePack replaces it with the skin's prefab from
 * the BattleGrounds resources and randomizes its UIPack, and keeps the current one when the skin
 * is unchanged; finished is called right away in every case.
 */
using UnityEngine;

// Puts under the battle's "pack" object the background pack picked by the location's skin.
public class BattlePackSelector : MonoBehaviour {

    public delegate void Handler();

    public UIPack currentUIPack;

    private string currentSkin;

    public void changePack(string skin, Handler finished) {
        // An empty or unknown skin logs an error and leaves currentUIPack null, so the same skin
        // is loaded again on the next call.
        if (currentSkin != skin || currentUIPack == null) {
            if (currentUIPack != null) {
                Destroy(currentUIPack.gameObject);
                currentUIPack = null;
            }

            currentSkin = skin;
            var prefab = string.IsNullOrEmpty(skin) ? null : ResourcesLoader.Load<GameObject>(skin, ResourcesLoaderType.BattleGrounds);
            if (prefab != null) {
                var pack = Instantiate(prefab) as GameObject;
                pack.transform.SetParent(transform, false);
                currentUIPack = pack.GetComponent<UIPack>();
                if (currentUIPack != null) {
                    currentUIPack.Randomize();
                }
            }
            else {
                Debug.LogErrorFormat("Battle pack '{0}' not found!", skin);
            }
        }

        if (finished != null) {
            finished();
        }
    }
}
