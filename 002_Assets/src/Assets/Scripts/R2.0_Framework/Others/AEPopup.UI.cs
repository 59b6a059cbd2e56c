/*
 * Shows and hides a modal popup built from a dimming background and a content transform, using a
 * pop (scale) animation or a fade animation. Each instance adds itself to a shared static list in
 * Awake and removes itself in OnDestroy, so the lookups by id or index and AnyVisible see every
 * live popup. Show and Hide call _onpopstart before the tween starts; it blocks input and sets the
 * visible flag. The tween's finish callback then calls _onpopend, which restores input, fires the
 * Did events and, after a hide, deactivates the objects.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using AE;

public class AEPopup : MonoBehaviour
{
    public enum AnimationMode
    {
        Pop = 0,
        Fade = 1
    }
	
    /// <summary>
    /// These are durations in seconds for the pop scale tween and the fade tween.
    /// </summary>
    public static readonly float timePop = 0.15f;
    public static readonly float timeFade = 0.25f;

    public string id = "id";

    public GameObject backgroud;

    public Transform content;

    /// <summary>
    /// When true, a click on the background closes the popup.
    /// </summary>
    public bool HideableByVoidClick = true;

    public voidEmpty OnWillHide;
    public voidEmpty OnDidHide;
    public voidEmpty OnWillShow;
    public voidEmpty OnDidShow;

    private bool visible;

    private PopupRecord record;

    /// <summary>
    /// Starts as Pop, the enum's zero value. Each Show or Hide overload that takes a mode replaces
    /// it, and later calls without a mode reuse the last one.
    /// </summary>
    private AnimationMode visibleMode;
    /// <summary>
    /// Background tint when fully shown: black at 75% opacity.
    /// </summary>
    private static readonly Color bgVisibleColor = new Color(0f, 0f, 0f, 0.75f);

    private class PopupRecord
    {
        public string id;
        public AEPopup popup;

        public PopupRecord(string id, AEPopup popup)
        {
            this.id = id;
            this.popup = popup;
        }
    }

    private static List<PopupRecord> list = new List<PopupRecord>();

    void Awake()
    {
        visible = false;
        record = new PopupRecord(id, this);

        list.Add(record);

		var sprite = this.backgroud.GetComponent<tk2dSprite>();
		// Keeps the sprite's height scale and sets its width to height times the screen aspect
		// ratio. For example, scale.y 10 on a 1920x1080 screen gives x of about 17.78.
		sprite.scale = new Vector3(sprite.scale.y * ((float)Screen.width / (float)Screen.height), sprite.scale.y, sprite.scale.z);

		(backgroud.GetComponent<Collider2D>() as BoxCollider2D).size = sprite.scale * 0.08f;
    }

    // Use this for initialization
    void Start()
    {
        content.gameObject.SetActive(false);

        // Background clicks arrive through tk2dUIItem and only hide the popup while
        // HideableByVoidClick is set.
        backgroud.GetComponent<tk2dUIItem>().OnClick += () =>
        {
            if (HideableByVoidClick)
                Hide();
        };

        backgroud.SetActive(false);
    }

    void OnDestroy()
    {
        OnWillShow = null;
        OnDidShow = null;
        OnWillHide = null;
        OnDidHide = null;

        // Removing the record stops the static lookups from returning a destroyed popup.
        list.Remove(record);
    }

    #region SHOW
    public bool Visible
    {
        get
        {
            return visible;
        }
    }

    public void Show(AnimationMode mode)
    {
        visibleMode = mode;

        Show();
    }

    private float popMinScale = 0.25f;

    public void Show()
    {
        // visible turns true in _onpopstart, before the animation ends, so a second Show during
        // the opening tween does nothing.
        if (!visible)
        {
            AESoundManager.Instance.PlaySFX("popup_open");
            _onpopstart(true);

            switch (visibleMode)
            {
                case AnimationMode.Pop:
                    backgroud.GetComponent<tk2dSprite>().color = Color.clear;
                    Tween.Create(backgroud.transform, TweenParam.tk2dSpriteColor, timePop).RangeEnd(bgVisibleColor).LerpMode(TweenMode.Smooth).Start();

                    // The content grows from 0.25 to full scale over 0.15 s while the background
                    // tints in. The end of the scale tween triggers _onpopend.
                    content.localScale = Vector3.one * popMinScale;
                    Tween.Create(content, TweenParam.Scale, timePop).RangeEnd(Vector3.one).SetOnFinish((anim) =>
                            { _onpopend(true); }).LerpMode(TweenMode.Smooth).Start();

                    break;
                case AnimationMode.Fade:
                    backgroud.GetComponent<tk2dSprite>().color = Color.clear;
                    Tween.Create(backgroud.transform, TweenParam.tk2dSpriteColor, timeFade).RangeEnd(bgVisibleColor).LerpMode(TweenMode.Smooth).SetOnFinish(
                        (anim) => { _onpopend(true); }).Start();

                    // In Fade mode the end of the background tween triggers _onpopend, and all
                    // children of the content fade at the same time.
                    fade(true);

                    break;
            }
        }
    }
    #endregion

    #region HIDE
    public void Hide(AnimationMode mode)
    {
        visibleMode = mode;

        Hide();
    }

    public void Hide()
    {
        if (visible)
        {
            AESoundManager.Instance.PlaySFX("popup_close");
            _onpopstart(false);

            switch (visibleMode)
            {
                case AnimationMode.Pop:
                    backgroud.GetComponent<tk2dSprite>().color = bgVisibleColor;
                    Tween.Create(backgroud.transform, TweenParam.tk2dSpriteColor, timePop).RangeEnd(Color.clear).LerpMode(TweenMode.Smooth).Start();

                    // The content shrinks to 0.25 scale; _onpopend sets it back to one before it
                    // deactivates the content.
                    content.localScale = Vector3.one;
                    Tween.Create(content, TweenParam.Scale, timePop).RangeEnd(Vector3.one* popMinScale).SetOnFinish(
                            (anim) => { _onpopend(false); }).LerpMode(TweenMode.Smooth).Start();

                    break;
                case AnimationMode.Fade:
                    backgroud.GetComponent<tk2dSprite>().color = bgVisibleColor;
                    Tween.Create(backgroud.transform, TweenParam.tk2dSpriteColor, timeFade).RangeEnd(Color.clear).LerpMode(TweenMode.Smooth).SetOnFinish(
                        (anim) => { _onpopend(false); }).Start();

                    fade(false);

                    break;
            }
        }
    }
    #endregion

    #region AUXILIARY METHODS    

    public static AEPopup GetPopUpByID(string id)
    {
        // Returns the first registered popup whose id matches, or null if none does.
        foreach (PopupRecord it in list)
        {
            if (id.Equals(it.id))
            {
                return it.popup;
            }
        }
        return null;
    }

    public static AEPopup GetPopUpByIndex(int index)
    {
        // An index out of range returns null rather than throwing.
        if (index >= 0 && index < list.Count)
        {
            return list[index].popup;
        }

        return null;
    }

    public static int PopUpCount
    {
        get
        {
            return list.Count;
        }
    }

    public static bool AnyVisible
    {
        get
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].popup.Visible)
                    return true;
            }

            return false;
        }
    }

    private void _onpopstart(bool show)
    {
        // Logs an analytics screen view named "popup_" plus the id, for every popup except the one
        // whose id is "buy_premium".
        if(id != "buy_premium")
			GoogleAnaliticsComponent.Instance.LogScreen("popup_" + id);

        // Input stays off until _onpopend runs at the end of the tween.
        R.InputEnabled = false;
        visible = show;

        if (show && OnWillShow != null)
        {
            OnWillShow();
        }
        else if (!show && OnWillHide != null)
        {
            OnWillHide();
        }

        // On show, the objects are switched on before the tween so it can be seen. On hide, they
        // stay active until _onpopend.
        if (show)
        {
            backgroud.SetActive(true);
            content.gameObject.SetActive(true);
        }
    }

    private void _onpopend(bool show)
    {
        R.InputEnabled = true;
        visible = show;

        if (!show)
        {
            backgroud.SetActive(false);
            content.localScale = Vector3.one;

            content.gameObject.SetActive(false);
        }

        if (show && OnDidShow != null)
        {
            OnDidShow();
        }
        else if (!show && OnDidHide != null)
        {
            OnDidHide();
        }
    }

    private void fade(bool visible)
    {
        // Runs AE.Utils.Fade on each child of the content over the fade duration.
        AE.Utils.IterateChildren(content, (t) => { AE.Utils.Fade(t, visible, timeFade); });
    }

    #endregion
}
