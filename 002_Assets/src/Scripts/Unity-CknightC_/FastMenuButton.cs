/*
 * Takes its icon, label and extras from an Action set through SetAction. Each instance joins a
 * static list on Awake and leaves it on OnDestroy, so GetByAction can find the first live button
 * with a given action. Press and release tint the icon grey and back. A click hides the glow and
 * forwards to FastMenu.self.ButtonClick, and toggling Active swaps the icon for the locker. Some
 * actions add extra state: City may pulse a glow, Inventory and Squad attach the red badges,
 * Teleport shows a one-time tooltip, and LeaveQuestComplete builds a pulsing overlay sprite.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;
using AE;

public class FastMenuButton : Button
{
    public enum Action
    {
        Squad,
        Inventory,
        City,
        Settings,
        Teleport,
        Leave,
        Map,
        ShowCityCategoryButtons,
        LeaveQuestComplete,
        /// <summary>
        /// Alias: LeaveQuestNotComplete has the same value as Leave, so it compares equal to Leave
        /// and takes the Leave case in every switch.
        /// </summary>
        LeaveQuestNotComplete = Leave,
    }

	public Action action;
    public tk2dBaseSprite glow;
    /// <summary>
    /// icon and label are found in Awake; glow_finished is created on first use by
    /// LeaveQuestComplete and reused afterwards.
    /// </summary>
    tk2dBaseSprite icon;
    TextMeshPro label;
    tk2dSprite glow_finished;

    public GameObject locker;

    protected override void Awake()
    {
        // The children must be named "icon" and "txt". If either is missing, FindChild returns
        // null and the GetComponent call throws before base.Awake runs.
        icon = transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
        label = transform.FindChild("txt").GetComponent<TextMeshPro>();
        glow.gameObject.SetActive(false);

        base.Awake();

        bts.Add(this);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        bts.Remove(this);
    }

    protected override void OnDown()
    {
        base.OnDown();
		
        // A 0.15 s smooth tint toward grey on press; OnUp tints back to white over the same time.
        Tween.Create(icon.transform, TweenParam.tk2dSpriteColor, 0.15f)
            .RangeEnd(Color.grey)
			.LerpMode(TweenMode.Smooth)
	        .Start();
    }

    protected override void OnUp()
    {
        base.OnUp();

        Tween.Create(icon.transform, TweenParam.tk2dSpriteColor, 0.15f)
            .RangeEnd(Color.white)
            .LerpMode(TweenMode.Smooth)
            .Start();
    }

    protected override void OnClick()
    {
        base.OnClick();

        glow.gameObject.SetActive(false);
        FastMenu.self.ButtonClick(action);
    }

    protected override void OnToogleActive(bool active)
    {
        base.OnToogleActive(active);

        // Inactive buttons hide the icon and show the locker.
        locker.SetActive(!active);
        icon.gameObject.SetActive(active);
    }

    /// <summary>
    /// Shared registry of live buttons. GetByAction returns the first registered button with a
    /// matching action, or null.
    /// </summary>
    static List<FastMenuButton> bts = new List<FastMenuButton>();
    public static FastMenuButton GetByAction(Action action)
    {
        foreach (FastMenuButton bt in bts)
        {
            if (bt.action == action)
                return bt;
        }

        return null;
    }


    /// <summary>
    /// Before switching, clears what the previous action left: City's glow tween, and
    /// LeaveQuestComplete's overlay and its tween. Active is applied last and defaults to true.
    /// </summary>
    public void SetAction(Action action, bool active = true)
    {
        if (this.action == FastMenuButton.Action.City)
        {
            // With false, GlowToogle only stops and hides the existing glow tween.
            GlowToogle(false);
        }

        if (this.action == FastMenuButton.Action.LeaveQuestComplete)
        {
            // The overlay object stays active but becomes fully transparent.
            glow_finished.color = Color.clear;
            Tween tween = Tween.GetAnimationByID("leave_quest_complete_glow");
            if (tween != null)
                tween.Stop();
        }

        this.action = action;
        switch (action)
        {
            case Action.City:
                icon.SetSprite("a029");
                label.text = LocalLang.findTextWithStringId("fast_menu_city"); ;
                GlowToogle(AchievementsManager.Instance.HasAnyNonAnimatedCityScreens);
                break;

            case Action.Inventory:
                icon.SetSprite("a112");
                label.text = LocalLang.findTextWithStringId("fast_menu_inventory");

                // The badge was created by FastMenu.Awake. When there are new items, it animates
                // the count and follows this button's renderer.
                RedNotifier red = RedNotifier.FindByID("new_equipment");
                if (NewEquipmentManager.Instance.ItemsCount != 0)
                {
                    red.gameObject.SetActive(true);
                    red.AnimateNumber(NewEquipmentManager.Instance.ItemsCount);
                    red.GetComponent<StickToRenderer>().target = GetComponent<Renderer>();
                }
                else
                {
                    red.gameObject.SetActive(false);
                }
                break;

            case Action.Leave:
                icon.SetSprite("a091");
                label.text = LocalLang.findTextWithStringId("fast_menu_back");
                break;

            case Action.Settings:
                icon.SetSprite("a028");
                label.text = LocalLang.findTextWithStringId("fast_menu_settings");
                break;

            case Action.Squad:
                icon.SetSprite("a031");
                label.text = LocalLang.findTextWithStringId("fast_menu_squad");

                red = RedNotifier.FindByID("new_seeker");
                if (NewSeekerManager.Instance.ItemsCount != 0)
                {
                    red.gameObject.SetActive(true);
                    red.AnimateNumber(NewSeekerManager.Instance.ItemsCount);
                    red.GetComponent<StickToRenderer>().target = GetComponent<Renderer>();
                }
                else
                {
                    red.gameObject.SetActive(false);
                }
                break;

            case Action.Teleport:
                icon.SetSprite("a104");
                label.text = LocalLang.findTextWithStringId("fast_menu_teleport");

                // The flag is saved before the tooltip shows, so the teleport tooltip appears only
                // while the stored preference is false.
                if (!UserPrefs.GetBoolWithKey(UserPrefsKey.key_tooltip_teleport))
                {
                    UserPrefs.SetBoolWithKey(UserPrefsKey.key_tooltip_teleport, true);
                    TutorialBehaviour.self.ShowTeleportToolTip(trans);
                }

                break;

            case Action.Map:
                icon.SetSprite("a033");
                label.text = LocalLang.findTextWithStringId("fast_menu_map");
                break;

            case Action.ShowCityCategoryButtons:
                icon.SetSprite("a139");
                label.text = LocalLang.findTextWithStringId("fast_menu_rooms");
                break;

            case Action.LeaveQuestComplete:
                icon.SetSprite("a137");

                // The overlay is a copy of the icon, offset 0.001 toward negative z and switched
                // to sprite a138. It is built once and reused.
                if (glow_finished == null)
                {
                    glow_finished = Instantiate(icon) as tk2dSprite;
                    glow_finished.name = "glow_finished";
                    glow_finished.transform.parent = icon.transform.parent;
                    glow_finished.transform.position = icon.transform.position + Vector3.back * 0.001f;
                    glow_finished.SetSprite("a138");
                }

                // Starts as transparent yellow and pulses to opaque yellow every 2 s in ping-pong.
                // The ID lets SetAction find and stop the pulse later.
                Color color = new Color(1, 1, 0);
                color.a = 0;

                glow_finished.gameObject.SetActive(true);
                glow_finished.color = color;

                Tween.Create(glow_finished.transform, TweenParam.tk2dSpriteColor, 2f)
                    .RangeEnd(new Color(1, 1, 0))
                        .WrapMode(TweenWrapMode.PingPong)
                        .LerpMode(TweenMode.SlowStartEnd)
                        .SetID("leave_quest_complete_glow")
                        .Start();

                label.text = LocalLang.findTextWithStringId("fast_menu_leave_quest_complete");
                break;
        }

        Active = active;
    }

    /// <summary>
    /// Stops any tween found under ID "achiev_city_glow" and deactivates its object. When start is
    /// true, it shows the glow and pulses its alpha between 0 and 1 every 2 s.
    /// </summary>
    void GlowToogle(bool start)
    {
        Tween tween = Tween.GetAnimationByID("achiev_city_glow");
        if (tween != null)
        {
            // In the code here, only glow tweens use this ID, so this hides the glow sprite.
            tween.transform.gameObject.SetActive(false);
            tween.Stop();
        }

        if (start)
        {
            glow.gameObject.SetActive(true);

            Color col = glow.color;
            Color col2 = col;
            col.a = 0f;
            col2.a = 1f;
            // Full alpha is set first; the tween then runs from the alpha-0 copy to the alpha-1
            // copy.
            glow.color = col2;

            Tween.Create(glow.transform, TweenParam.tk2dSpriteColor, 2f)
                .Range(col, col2)
                .SetID("achiev_city_glow")
                .WrapMode(TweenWrapMode.PingPong)
                .Start();
        }
    }
}
