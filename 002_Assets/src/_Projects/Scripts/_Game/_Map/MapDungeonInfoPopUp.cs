/*
 * Fills and shows a dungeon details popup. ShowQuestDesc stores the encounter and the request
 * result, then fills the title, description, enemy level range, button label, reward and
 * collection lists and location art, and finally shows the AEPopup. The two scroll lists get their
 * row counts and rows from the stored result through delegates wired in Awake. ShowRewardInfo and
 * ShowCollectionInfo cross-fade a detail panel in place of its list, and the matching Hide methods
 * reverse that. While the popup is open, one coroutine auto-scrolls the description until it is
 * touched and another pulses the difficulty label's glow until the popup hides.
 */
using UnityEngine;
using System.Collections.Generic;
using Saga.Common;
using AE;

public class MapDungeonInfoPopUp : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this popup wakes and after it is
    /// destroyed.
    /// </summary>
    public static MapDungeonInfoPopUp self;

    public TMPro.TextMeshPro lb_title;
    public tk2dUIScrollableArea scrollDesc;
    public TMPro.TextMeshPro lb_desc;
    public TMPro.TextMeshPro lb_dificulty;
    public TMPro.TextMeshPro lb_bt_go_tp;
    public SpriteRenderer npc_bg;
    public SpriteRenderer npc_icon;

    public AEScrollViewHandler scrollViewLastRewards;
    public AEScrollViewHandler scrollViewCollections;

    public GameObject lb_collections_comming_soon;

    /// <summary>
    /// Root of the reward detail panel, swapped with scrollViewLastRewards by ShowRewardInfo and
    /// HideRewardInfo.
    /// </summary>
    public GameObject rii;
    public TMPro.TextMeshPro rii_title;
    public TMPro.TextMeshPro rii_count;
    /// <summary>
    /// Pool of description labels; ShowRewardInfo fills one per description string, stacks each
    /// under the previous one and deactivates the rest. Strings beyond the pool's length are not
    /// shown.
    /// </summary>
    public TMPro.TextMeshPro[] rii_descs;
    public UniversalSprite rii_icon;
    public tk2dSprite rii_rarity;

    /// <summary>
    /// Root of the collection detail panel, swapped with scrollViewCollections by
    /// ShowCollectionInfo and HideCollectionInfo.
    /// </summary>
    public GameObject cii;
    public TMPro.TextMeshPro cii_title;
    public TMPro.TextMeshPro cii_desc;
    public UniversalSprite cii_icon;
    public tk2dSprite cii_rarity;

    public MapButton bt_temple;

    public AEPopup pop
    {
        get;
        private set;
    }

    /// <summary>
    /// Reads the stored result, so it throws a NullReferenceException until ShowQuestDesc has run.
    /// </summary>
    public int LastFloor
    {
        get { return result.floorReached; }
    }

    public string QuestID
    {
        get { return quest.QuestID; }
    }

    private EncounterInfo quest;
    private RequestDungeonPopupInfo.RequestDungeonPopupInfoResult result;

    /// <summary>
    /// The NPC icon's local position captured in Awake; ShowQuestDesc rewrites only its x, so the
    /// original y and z are kept for every NPC.
    /// </summary>
    private Vector3 npc_loc_pos;

    void Awake()
	{
        self = this;

        npc_loc_pos = npc_icon.transform.localPosition;

        pop = GetComponent<AEPopup>();
        pop.OnDidShow += delegate() {

            // Sizes the scroll content to the description's full height plus 0.5 of padding. It
            // runs after showing, once ShowQuestDesc has set and remeshed the text.
            scrollDesc.ContentLength = Utils.GetGameObjectBounds(lb_desc.transform).extents.y * 2 + 0.5f;
        };

        pop.OnWillShow += delegate() {

            // Every opening starts with both detail panels hidden instantly (no animation) and
            // both lists rebuilt from the current result.
            HideRewardInfo(false);
            HideCollectionInfo(false);

            scrollViewLastRewards.ReloadData();
            scrollViewCollections.ReloadData();
        };

        pop.OnDidHide += delegate() {

            // Only the glow loop is stopped here; the description scroll is stopped in OnDisable.
            StopCoroutine("coDiffGlow");
        };

        scrollDesc.backgroundUIItem.OnDown += OnDescScrollDown;

        // The delegates are wired before the first reload; result is still null here, so both
        // lists start with zero rows.
        scrollViewLastRewards.del_ItemsCount = LR_ItemsCount;
        scrollViewLastRewards.del_SetItemAtRow = LR_SetItemAtRow;
        scrollViewLastRewards.ReloadData();

        scrollViewCollections.del_ItemsCount = CItemsCount;
        scrollViewCollections.del_SetItemAtRow = CSetItemAtRow;
        scrollViewCollections.ReloadData();
    }

    void OnDisable()
    {
        StopCoroutine("coDescScroll");
    }

    void OnDestroy()
    {
        self = null;
    }

    #region Scroll
    /// <summary>
    /// Reset to false by each ShowQuestDesc. The first touch on the description background stops
    /// the auto-scroll and snaps the label to local y 0; later touches do nothing here.
    /// </summary>
    bool usedDescScroll;
    void OnDescScrollDown()
    {
        if (!usedDescScroll)
        {
            usedDescScroll = true;

            StopCoroutine("coDescScroll");
            Vector3 lb = lb_desc.transform.localPosition;
            lb.y = 0;
            lb_desc.transform.localPosition = lb;
        }
    }
    #endregion

    #region Last Rewards
    int LR_ItemsCount()
    {
        // Reports zero rows until a result exists, so a reload before ShowQuestDesc is harmless.
        return result == null ? 0 : result.rewards.Count;
    }

    void LR_SetItemAtRow(GameObject obj, int index)
    {
        // The index must be within result.rewards.
        obj.GetComponent<MapQuestInfoPopUpRewardButton>().SetItem(index, result.rewards[index]);
    }

    /// <summary>
    /// Reward buttons are disabled during the swap. The panel's children fade in while the list's
    /// children fade out over animTime; after that same delay the list is deactivated and the
    /// buttons are re-enabled.
    /// </summary>
    public void ShowRewardInfo(int index)
    {
        MapQuestInfoPopUpRewardButton.ToogleActiveAll(false);

        rii.gameObject.SetActive(true);

        var item = result.rewards[index];

        rii_title.text = LocalLang.findTextWithStringId(result.rewards[index].name);
        // Counts below 2 show nothing. For example, 1 gives an empty label and 3 gives "3".
        rii_count.text = item.itemCount < 2 ? string.Empty : item.itemCount.ToString();

        string[] descs;

        // Only pink unique equipment gets a multi-line description from Utils.GetEquipmentDesc;
        // every other item gets a single localized line.
        if (item.itemType == RewardItemType.UniqueEquipment && item.rarity == Rarity.PINK)
        {
            descs = Utils.GetEquipmentDesc(item);
        }
        else
        {
            descs = new string[] { LocalLang.findTextWithStringId(item.description) };
        }

        for (int i = 0; i < rii_descs.Length; i++)
        {
            if (i < descs.Length)
            {
                rii_descs[i].gameObject.SetActive(true);
                rii_descs[i].text = descs[i];

                if (i > 0)
                {
                    Vector3 pos = rii_descs[i].transform.localPosition;
                    // Places the label below the previous one: the previous y, minus its full
                    // height (twice the extent), minus a 0.1 gap. For example, a previous label at
                    // y -1 with extent 0.4 gives -1 - 0.8 - 0.1 = -1.9.
                    pos.y = rii_descs[i - 1].transform.localPosition.y - Utils.GetGameObjectBounds(rii_descs[i - 1].transform).extents.y * 2 - 0.1f;
                    rii_descs[i].transform.localPosition = pos;
                }

                // Remeshing now makes the bounds current, so the next iteration can measure this
                // label's height.
                rii_descs[i].ForceMeshUpdate();
            }
            else
            {
                rii_descs[i].gameObject.SetActive(false);
            }
        }

        rii_icon.SetSprite(Utils.GetSpriteIconByItemType(item.icon, item.itemType));
        Utils.SetRarity(rii_rarity, item.itemType, item.rarity);

        Utils.IterateChildren(rii.transform, delegate(Transform t)
        {
            Utils.Fade(t, true, animTime, 0, true);
        });

        Utils.IterateChildren(scrollViewLastRewards.transform, delegate(Transform t)
        {
            Utils.Fade(t, false, animTime, 0, true);
        });

        TweenEngine.Instance.InvokeDelayed(delegate()
        {
            scrollViewLastRewards.gameObject.SetActive(false);
            MapQuestInfoPopUpRewardButton.ToogleActiveAll(true);

            return false;
        }, animTime);
    }

    /// <summary>
    /// Fade duration and delay shared by all four show and hide methods.
    /// </summary>
    static float animTime = 0.25f;

    /// <summary>
    /// With animated false, the fades take 0 and the panel is deactivated after a 0 delay; this is
    /// how OnWillShow resets it.
    /// </summary>
    public void HideRewardInfo(bool animated)
    {
        MapQuestInfoPopUpRewardButton.ToogleActiveAll(false);

        Utils.IterateChildren(rii.transform, delegate(Transform t)
        {
            Utils.Fade(t, false, animated ? animTime : 0, 0, true);
        });

        TweenEngine.Instance.InvokeDelayed(delegate()
        {
            rii.gameObject.SetActive(false);
            MapQuestInfoPopUpRewardButton.ToogleActiveAll(true);

            return false;
        }, animated ? animTime : 0);

        // The list is reactivated at once so its fade-in can run alongside the panel's fade-out.
        scrollViewLastRewards.gameObject.SetActive(true);

        Utils.IterateChildren(scrollViewLastRewards.transform, delegate(Transform t)
        {
            Utils.Fade(t, true, animated ? animTime : 0, 0, true);
        });
    }
    #endregion

    #region Collections
    int CItemsCount()
    {
        // Zero rows until a result exists.
        return result == null ? 0 : result.collections.Count;
    }

    void CSetItemAtRow(GameObject obj, int index)
    {
        obj.GetComponent<MapQuestInfoPopUpCollectionButton>().SetItem(index, result.collections[index]);
    }

    public void ShowCollectionInfo(int index)
    {
        MapQuestInfoPopUpCollectionButton.ToogleActiveAll(false);

        cii.gameObject.SetActive(true);

        var item = result.collections[index];

        cii_title.text = LocalLang.findTextWithStringId(item.name);
        cii_desc.text = LocalLang.findTextWithStringId(item.description);
        // Collection icons are always resolved through the Exp item type's icon lookup, while the
        // rarity frame uses the item's own type.
        cii_icon.SetSprite(Utils.GetSpriteIconByItemType(item.icon, RewardItemType.Exp));
        Utils.SetRarity(cii_rarity, item.type, item.rarity);

        Utils.IterateChildren(cii.transform, delegate(Transform t)
        {
            Utils.Fade(t, true, animTime, 0, true);
        });

        Utils.IterateChildren(scrollViewCollections.transform, delegate(Transform t)
        {
            Utils.Fade(t, false, animTime, 0, true);
        });

        TweenEngine.Instance.InvokeDelayed(delegate()
        {
            scrollViewCollections.gameObject.SetActive(false);
            MapQuestInfoPopUpCollectionButton.ToogleActiveAll(true);

            return false;
        }, animTime);
    }

    /// <summary>
    /// Same sequence as HideRewardInfo, applied to the collection panel and list.
    /// </summary>
    public void HideCollectionInfo(bool animated)
    {
        MapQuestInfoPopUpCollectionButton.ToogleActiveAll(false);

        Utils.IterateChildren(cii.transform, delegate(Transform t)
        {
            Utils.Fade(t, false, animated ? animTime : 0, 0, true);
        });

        TweenEngine.Instance.InvokeDelayed(delegate()
        {
            cii.gameObject.SetActive(false);
            MapQuestInfoPopUpCollectionButton.ToogleActiveAll(true);

            return false;
        }, animated ? animTime : 0);

        scrollViewCollections.gameObject.SetActive(true);

        Utils.IterateChildren(scrollViewCollections.transform, delegate(Transform t)
        {
            Utils.Fade(t, true, animated ? animTime : 0, 0, true);
        });
    }
    #endregion

    /// <summary>
    /// Must run before the lists or the detail methods are used, since they all read the stored
    /// result. Show is called last, so the popup's OnWillShow reload and OnDidShow sizing see the
    /// new data.
    /// </summary>
    public void ShowQuestDesc(EncounterInfo quest, RequestDungeonPopupInfo.RequestDungeonPopupInfoResult result)
    {
        this.quest = quest;
        this.result = result;

        // True only when a stored teleported-dungeon id equals this quest's id; it chooses the
        // button label below.
        var teleported = UserPrefs.HasKey(UserPrefsKey.key_dungeon_teleported_id) && UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_id).Equals(quest.QuestID.ToString());

        // =================================================================================
        // Title
        // =================================================================================
        lb_title.text = LocalLang.findTextWithStringId(quest.Name);

        // =================================================================================
        // Description
        // =================================================================================
        scrollDesc.SetScrollPercentWithoutEvent(0);
        lb_desc.text = LocalLang.findTextWithStringId(quest.Description);
        // Remeshing updates the bounds that coDescScroll measures.
        lb_desc.ForceMeshUpdate();
        // Cleared so that the auto-scroll stays active for the newly shown quest until the next
        // touch.
        usedDescScroll = false;

        StartCoroutine("coDescScroll");

        // For example, minLvl 5 and maxLvl 9 give the localized prefix followed by " 5 - 9".
        lb_dificulty.text = LocalLang.findTextWithStringId("txt_id_level_enemy") + " " + result.minLvl + " - " + result.maxLvl;

        StartCoroutine("coDiffGlow");

        lb_bt_go_tp.text = LocalLang.findTextWithStringId(teleported ? "adv_pop_teleport_bt_teleport" : "pop_adv_info_bt_accept");

        // =================================================================================
        // Last reward
        // =================================================================================
        scrollViewLastRewards.ReloadData();
        scrollViewLastRewards.SetScrollPosition(0);

        // =================================================================================
        // Collections
        // =================================================================================

        if (result.collections.Count == 0)
        {
            // With no collections, the placeholder label replaces the list.
            lb_collections_comming_soon.SetActive(true);
            scrollViewCollections.gameObject.SetActive(false);
        }
        else
        {
            lb_collections_comming_soon.SetActive(false);
            scrollViewCollections.gameObject.SetActive(true);

            scrollViewCollections.ReloadData();
            scrollViewCollections.SetScrollPosition(0);
        }

        // =================================================================================
        // Location
        // =================================================================================
        npc_bg.sprite = SpriteManager.findManagerByNameOrAdd("thumbnails").findSpriteByName(quest.LocationImage);
        
        // Only updates the NPC art when the result names an NPC; otherwise the previously set
        // sprite and position stay.
        if (result.npc != null && result.npc.Length > 0)
        {
            Sprite icon;
            Sprite mask;
            SpriteManager.findManagerByNameOrAdd("npcs").findSpriteAndMaskByName(result.npc, out icon, out mask);

            Utils.SetSplitSprite(npc_icon, new SpriteSplit(icon, mask));

            // A name containing "left" in any case puts the icon at x -10.96; any other name puts
            // it at x 10.96. Utils.CalcNPCPosition then adjusts that position.
            npc_loc_pos.x = result.npc.ToLower().Contains("left") ? -10.96f : 10.96f;
            npc_icon.transform.localPosition = Utils.CalcNPCPosition(npc_icon, npc_loc_pos);
        }

        // The Go button is found by its action and disabled for completed quests.
        MapButton.FindByAction(MapButton.Action.DungeonGo).Active = quest.Status != QuestStatus.DONE;
        bt_temple.Active = AchievementsManager.Instance.IsUnlocked(AchievementIndex.UnlockTemple);

        gameObject.GetComponent<AEPopup>().Show();

        Tooltip tt = Tooltip.FindByID("dungeon");
        if (tt != null)
        {
            tt.Hide();
        }
    }

    /// <summary>
    /// Scrolls the label from y equal to minus the visible length up to max(0, text height -
    /// visible length), taking 2 time units per unit of distance. For example, visible 3 and height
    /// 5 move it from -3 to 2, a distance of 5 over 10 seconds of deltaTime. The loop ends when
    /// step clamps exactly to time; with a zero distance it never runs.
    /// </summary>
    System.Collections.IEnumerator coDescScroll()
    {
        Vector3 pos1 = lb_desc.transform.localPosition;
        pos1.y = -scrollDesc.VisibleAreaLength;
        lb_desc.transform.localPosition = pos1;

        Vector3 pos2 = pos1;
        pos2.y = Mathf.Max(0, Utils.GetGameObjectBounds(lb_desc.transform).extents.y * 2 - scrollDesc.VisibleAreaLength);

        float time = Vector3.Distance(pos1, pos2) * 2;
        float step = 0;

        while (step != time)
        {
            step = Mathf.Clamp(step + Time.deltaTime, 0, time);

            lb_desc.transform.localPosition = Vector3.Lerp(pos1, pos2, step / time);

            yield return new WaitForEndOfFrame();
        }
    }

    System.Collections.IEnumerator coDiffGlow()
    {
        while (true)
        {
            // Oscillates between 0 and 0.7 about every 1.8 seconds (pi / 1.75). It uses unscaled
            // time, so a zero timeScale does not freeze it. Writing to the shared font material
            // affects every label that uses that material.
            float val = Mathf.Abs(Mathf.Sin(Time.unscaledTime * 1.75f)) * 0.7f;
            lb_dificulty.fontSharedMaterial.SetFloat("_UnderlayDilate", val);

            yield return new WaitForEndOfFrame();
        }
    }
}
