/*
 * Wraps the AEPopup on the same object. Show localizes the given title and description string ids
 * before showing, and Hide hides it. Both rely on Awake having cached the popup.
 */
using UnityEngine;

public class MapLastQuestPopup : MonoBehaviour {

    public TMPro.TextMeshPro lb_title;
    public TMPro.TextMeshPro lb_desc;
    public TMPro.TextMeshPro lb_difficulty;
    public tk2dSprite quest_icon;
    public SpriteRenderer npc_icon;
    public SpriteRenderer npc_bg;

    AEPopup pop;

    void Awake()
    {
        pop = GetComponent<AEPopup>();
    }

    public void Show(string title, string desc)
    {
        lb_title.text = LocalLang.findTextWithStringId(title);
        lb_desc.text = LocalLang.findTextWithStringId(desc);

        pop.Show();
    }

    public void Hide()
    {
        pop.Hide();
    }
}
