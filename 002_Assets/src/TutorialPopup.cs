/*
 * Shows a tutorial dialog through its AEPopup, with a title, a description and either the ciril
 * sprite or a named NPC sprite, and publishes itself through the static self. Calling Show while
 * the popup is visible stores the arguments and hides it. on_did_hide then shows the stored text,
 * so one dialog replaces another only after the hide finishes.
 */
using UnityEngine;
using TMPro;

public class TutorialPopup : MonoBehaviour {

	public TextMeshPro lb_title;
	public TextMeshPro lb_desc;
	public SpriteRenderer ciril;
	public SpriteRenderer npc;
	public static TutorialPopup self;
	bool reShow;
	string reTid, reDid, reNpc;

	public AEPopup pop { get; private set; }

	void Awake() {
		self = this;
		pop = GetComponent<AEPopup>();
		pop.OnDidHide += on_did_hide;
	}	
	void OnDestroy() {
		self = null;	
	}
	void on_did_hide () {
		if( reShow ) {
			reShow = false;
			Show(reTid,reDid,reNpc);
		}
	}

	public void Show(string tid = "id_dummy_character",string did = null,string npc = null) {
		if( pop.Visible ) {
			reShow = true;
			reTid = tid; reDid = did; reNpc = npc;
			pop.Hide();
			return;
		}

		lb_title.text = LocalLang.findTextWithStringId(tid);

		if( npc == null ) {
			this.npc.enabled = false;
			ciril.enabled = true;
		} else {
			this.npc.enabled = true;
			ciril.enabled = false;
			SpriteSplit spsplit = new SpriteSplit();
			SpriteManager.findManagerByNameOrAdd("npcs").findSpriteAndMaskByName(npc,out spsplit.rgb,out spsplit.a);
			AE.Utils.SetSplitSprite(this.npc,spsplit);
		}

		if( did == null ) {
			// With no description id, only steps 06_01 and 06_03 set a text; other steps keep the
			// previous description.
			switch( TutorialManager.Instance.CurrentStep ) {
				case TutorialStep.State_06_01:
					lb_desc.text = LocalLang.findTextWithStringId("txt_tutor_state_6_01_1");
					break;
				case TutorialStep.State_06_03:
					lb_desc.text = LocalLang.findTextWithStringId("txt_tutor_state_6_03_1");
					break;
			}
		} else {
			lb_desc.text = LocalLang.findTextWithStringId(did);
		}

		pop.Show(AEPopup.AnimationMode.Fade);
	}
	public void Hide() {
		if( pop.Visible ) {
			pop.Hide();
		} else if( pop.OnDidHide != null ) {
			pop.OnDidHide();
		}
	}
}
