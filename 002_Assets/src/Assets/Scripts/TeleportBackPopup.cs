/*
 * Popup, reached through the static self set in Awake, for the saved teleported dungeon. Show
 * fills the description and opens the AEPopup. Teleport moves the saved id into the started-quest
 * key, deletes the saved id and loads the Adventures scene.
 */
using UnityEngine;
using TMPro;

public class TeleportBackPopup : MonoBehaviour {

	public TextMeshPro lb_desc;

	public Color c_teleport;

	public static TeleportBackPopup self;

	AEPopup pop;

	// Use this for initialization
	void Awake () {

		self = this;

		pop = GetComponent<AEPopup>();
	}

	void OnDestroy(){

		self = null;
	}

	public void Show(){

		// The template gets the color hex, the stored floor plus one, the stored count text and
		// the localized name for the stored id, in that order.
		lb_desc.text = AE.Utils.ReplaceStrings(LocalLang.findTextWithStringId("pop_teleport_back_lb_desc") ,AE.Utils.ColorToHex(c_teleport), (UserPrefs.GetIntByKey(UserPrefsKey.key_dungeon_teleported_floor) + 1).ToString(), UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_floor_count), LocalLang.findTextWithStringId(UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_tid)));

		pop.Show();
	}

	public void ButtonClick(TeleportBackPopupButton.Action action) {

		switch (action) {
			case TeleportBackPopupButton.Action.Cancel:

				pop.Hide();	

				break;

			case TeleportBackPopupButton.Action.Teleport:
			
				UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_id));

				UserPrefs.RemoveKey(UserPrefsKey.key_dungeon_teleported_id);

				AE.Utils.LoadLevelAsync("Adventures", SceneAdventures.self != null, null);

				pop.Hide();

				break;
		}
	}
}
