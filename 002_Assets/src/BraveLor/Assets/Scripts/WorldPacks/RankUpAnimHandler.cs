/*
 * Plays a one-shot full-screen rank-up banner: a dimmed background, the new rank number and title,
 * then the rank icon, with a sound and a spine animation. Instance creates it lazily from a
 * Resources prefab under the camera's overAll layer. Show starts the coRun timeline, and
 * del_OnFinished is called once when it ends.
 */
using UnityEngine;
using AE;

public class RankUpAnimHandler : MonoBehaviour {
    public tk2dSlicedSprite background;
    public tk2dSprite icon;
    public SkeletonAnimation anim;
    public TMPro.TextMeshPro lb_rank;
    public TMPro.TextMeshPro lb_rank_up;
    public TMPro.TextMeshPro lb_rank_title;
    public voidEmpty del_OnFinished;

    private static RankUpAnimHandler instance = null;
    public static RankUpAnimHandler Instance {
        get {
            if(instance == null) {
                instance = (RankUpAnimHandler) Instantiate(Resources.Load<RankUpAnimHandler>("RankingUpAnimation"));
                instance.transform.parent = CameraManager.self.overAll.transform;
                instance.transform.localPosition = Vector3.zero;
            }
            return instance;
        }
    }

    /// <summary>
    /// Inside, Destroy with an argument resolves to Object.Destroy; the cached instance is dropped
    /// so the next Instance call builds a new one.
    /// </summary>
    public static void Destroy () {
        if (instance != null)
        {
            Destroy (instance.gameObject);
            instance = null;
        }
    }

    private Vector3 pos_rank;
    void Awake() {
        // Width is set from the screen aspect so the bar spans the screen: 1920x1080 with a height
        // of 10 gives a width of about 17.8.
        background.dimensions = new Vector2((float)Screen.width / (float)Screen.height * background.dimensions.y, background.dimensions.y);
        background.gameObject.SetActive(false);
        icon.gameObject.SetActive(false);
        anim.gameObject.SetActive(false);
        lb_rank.gameObject.SetActive(false);
        lb_rank_up.gameObject.SetActive(false);
        lb_rank_title.gameObject.SetActive(false);
        // Resting place of the rank label, used as the end point of its slide-in each time the
        // animation plays.
        pos_rank = lb_rank.transform.localPosition;
    }

    private bool playing = false;
    public void Show(Ranking.Rank rank) {
        // Calls while an animation runs are ignored; playing is cleared at the end of coRun.
        if(playing == false) {
            // play sound
            AESoundManager.Instance.PlaySFX("rank_up", false, 0f);
            playing = true;
            lb_rank.text = rank.rank.ToString();
            lb_rank_title.text = LocalLang.findTextWithStringId(rank.title);
            icon.SetSprite(rank.icon);
            background.gameObject.SetActive(true);
            background.color = Color.clear;
            anim.gameObject.SetActive(true);
            anim.AnimationName = "animation";
            StartCoroutine(coRun());
        }
    }

    System.Collections.IEnumerator coRun() {
        // Timeline from the start: the background darkens to 75% black over 0.25 s. At 0.5 s the
        // rank number slides up 2 units and fades in, while the title pulses to 1.4x and back.
        Tween.Create(background.transform, TweenParam.tk2dSpriteColor, .25f).RangeEnd(new Color(0, 0, 0, .75f)).LerpMode(TweenMode.SlowStartEnd).Start();
        yield return new WaitForSeconds(.5f);
        lb_rank.gameObject.SetActive(true);
        lb_rank.transform.localPosition = pos_rank + Vector3.down * 2;
        lb_rank.transform.localScale = Vector3.one;
        lb_rank.color = Color.clear;
        lb_rank_up.gameObject.SetActive(true);
        lb_rank_up.color = Color.white;
        lb_rank_title.gameObject.SetActive(true);
        lb_rank_title.color = Color.white;
        Tween.Create(lb_rank.transform, TweenParam.Position, .25f).RangeEnd(pos_rank).LerpMode(TweenMode.Smooth).Start();
        Tween.Create(lb_rank.transform, TweenParam.Scale, .25f).RangeEnd(Vector3.one).LerpMode(TweenMode.Smooth).Start();
        Tween.Create(lb_rank.transform, TweenParam.TextMeshProColor, .25f).RangeEnd(Color.white).LerpMode(TweenMode.Smooth).Start();
        Tween.Create(lb_rank_title.transform, TweenParam.Scale, .25f).Range(Vector3.one, Vector3.one * 1.4f).WrapMode(TweenWrapMode.PingPongOnce).LerpMode(TweenMode.Smooth).Start();

        yield return new WaitForSeconds(1.25f);
        // At 1.75 s the number fades out, and the icon scales down from 1.4x while fading in.
        Tween.Create(lb_rank.transform, TweenParam.TextMeshProColor, .2f).RangeEnd(Color.clear).LerpMode(TweenMode.SlowStartEnd).SetOnFinish(delegate(Tween anim) {
            lb_rank.gameObject.SetActive(false);
        }).Start();

        icon.gameObject.SetActive(true);
        icon.color = Color.clear;
        Tween.Create(icon.transform, TweenParam.Scale, .25f).Range(Vector3.one * 1.4f, Vector3.one).LerpMode(TweenMode.SlowEnd).Start();
        Tween.Create(icon.transform, TweenParam.tk2dSpriteColor, .2f).RangeEnd(Color.white).LerpMode(TweenMode.SlowStartEnd).Start();

        yield return new WaitForSeconds(1.6f);
        // At 3.35 s the icon, title and rank-up label fade out; each label deactivates when its
        // own fade finishes.
        Tween.Create(icon.transform, TweenParam.tk2dSpriteColor, .5f).RangeEnd(Color.clear).LerpMode(TweenMode.SlowStartEnd).Start();
        Tween.Create(lb_rank_title.transform, TweenParam.TextMeshProColor, .2f).RangeEnd(Color.clear).LerpMode(TweenMode.SlowStartEnd).SetOnFinish(delegate(Tween anim) {
            lb_rank_title.gameObject.SetActive(false);
        }).Start();
        Tween.Create(lb_rank_up.transform, TweenParam.TextMeshProColor, .2f).RangeEnd(Color.clear).LerpMode(TweenMode.SlowStartEnd).SetOnFinish(delegate(Tween anim) {
            lb_rank_up.gameObject.SetActive(false);
        }).Start();

        yield return new WaitForSeconds(.65f);
        // At 4.0 s the background fades, and at 4.25 s everything is hidden and reset.
        Tween.Create(background.transform, TweenParam.tk2dSpriteColor, .25f).RangeEnd(Color.clear).LerpMode(TweenMode.SlowStartEnd).Start();
        yield return new WaitForSeconds(.25f);
        icon.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
        anim.AnimationName = null;
        anim.gameObject.SetActive(false);
        playing = false;
        // The finish callback fires once and is then cleared, so it must be set again before each
        // Show that needs it.
        if(del_OnFinished != null) {
            del_OnFinished();
            del_OnFinished = null;
        }
    }
}
