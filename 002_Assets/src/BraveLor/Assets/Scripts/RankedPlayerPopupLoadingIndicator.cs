/*
 * Drives the pull-to-load spinner at the end of the leaderboard. val maps overscroll past the end,
 * from 0 to 6 units, onto 0..1, so 3 units past gives 0.5. val is 0 when no more data exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankedPlayerPopupLoadingIndicator : MonoBehaviour {
    public Image circle1;
    public Image circle2;
    public Vector3 pos1;
    public Vector3 pos2;
    private float max = 6f;

    public AEScrollViewHandler scroll;
    public RankedPlayerPopupItemUI currentPlayer;

    public float length;
    public float pos;
    public float vislen;
    public float diff;
    public float val;

    void Update () {
        length = scroll.ContentLength;
        pos = scroll.ContentPosition;
        vislen = scroll.ScrollView.VisibleAreaLength;
        diff = length - vislen;

        val = Mathf.Clamp(pos - diff, 0, max) / max;
        val = RankedPlayerPopup.self.HasMore ? val : 0;
        Color col = circle1.color;
        col.a = val;
        circle1.color = col;
        circle2.color = col;
        transform.localPosition = Vector3.Lerp(pos1, pos2, val);
        if(val != 0) {
            circle1.rectTransform.Rotate(0, 0, Time.deltaTime * 60);
            circle2.rectTransform.Rotate(0, 0, Time.deltaTime * -90);
        }
        Utils.IterateChildren(currentPlayer.transform, delegate (Transform t) {
            Utils.SetUIElementAlpha(t, 1 - val * 3);
        }, int.MaxValue);
        currentPlayer.bg_name.CommonAlpha = 1 - val * 3;
        // At full pull the current-player card is already invisible, having faded out by val 1/3.
        // The scroll drag is released and the next page requested; the popup ignores repeats while
        // a request is pending.
        if(val == 1) {
            RankedPlayerPopup.self.scrollView.ScrollView.backgroundUIItem.Release();
            if (RankedPlayerPopup.self.HasMore)
            {
                RankedPlayerPopup.self.GetMorePlayers();
            }
        }
    }
}
