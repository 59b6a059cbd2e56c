/*
 * Shows a scrollable leaderboard popup with two tabs, overall and by country, each backed by its
 * own DataSet of paged results fetched from the server. Show builds fresh DataSets and requests
 * the first page. The tab buttons switch category and fetch only if that tab is still empty, and
 * the loading indicator asks for further pages. The scroll view reads row count and row contents
 * through the delegates set in Awake. The viewer's own row is left blank while the separate
 * currentPlayer card follows it or docks in LateUpdate. GetPlayerInfo fetches and caches squad
 * details for a clicked row.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AE;

public class RankedPlayerPopup : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; buttons, rows and the loading indicator reach the
    /// popup through it, so one instance is expected at a time.
    /// </summary>
    public static RankedPlayerPopup self;
    public AEPopup pop { get; private set; }

    public AEScrollViewHandler scrollView;
    public RankedPlayerPopupItemUI currentPlayer;

    public enum Category {
        General,
        ByCountry
    }
    /// <summary>
    /// Paging state for one tab: offset is the first record of the last requested page, max the
    /// page size, playerIndex the viewer's row within players, and currentPlayer the viewer's
    /// record as sent by the server.
    /// </summary>
    private class DataSet {
        public int offset;
        public int max;
        public int playerIndex;
        public bool hasMore;
        public RankedPlayerList players = new RankedPlayerList();
        public RankedPlayer currentPlayer;

        public DataSet(int max) {
            this.max = max;
        }
    }

    private Category category = Category.General;
    /// <summary>
    /// Null until the first Show, so LateUpdate returns early; the other members assume Show has
    /// already run.
    /// </summary>
    private Dictionary<Category, DataSet> pldata = null;
    private long lastTimeRankUpdated;
    /// <summary>
    /// Set while a ranking request is in flight, so repeated triggers from the loading indicator
    /// send only one request.
    /// </summary>
    private bool requestingPlayers = false;
    public bool HasMore {
        get
        {
            return pldata[category].hasMore;
        }
    }

    void Awake() {
        self = this;
        pop = GetComponent<AEPopup>();

        // The scroll view asks for its length and row contents through these delegates, so both
        // always read the active category.
        scrollView.del_ItemsCount = ItemCount;
        scrollView.del_SetItemAtRow = SetItemAtRow;
    }

    void OnDestroy()
    {
        self = null;
    }

    /// <summary>
    /// Docked position of the current-player card when pos leaves the range that tracks its row.
    /// </summary>
    public static Vector3 ppos = new Vector3(11, -24, -.55f);
    void LateUpdate() {
        if(pldata == null || pldata[category].players.Count == 0) {
            return;
        }
        // Content position clamped to at most the overscroll threshold past either end, so
        // bouncing does not drag the card further.
        float ml = Mathf.Clamp(scrollView.ContentPosition, -AEScrollViewHandler.scrollOutThereshold, scrollView.ContentLength - scrollView.VisibleAreaLength + AEScrollViewHandler.scrollOutThereshold);
        // pos is the y the card needs to cover the viewer's row; for example, itemExtend 2,
        // playerIndex 3 and content position 10 give 10 - 2*2*3.5 = -4. When all content fits, the
        // scroll position counts as 0.
        float pos = (scrollView.ContentLength < scrollView.VisibleAreaLength ? 0 : ml) - scrollView.itemExtend * 2 * (pldata[category].playerIndex + .5f);
        // pos above 0.8: ease back to the dock at a rate of 30/dist clamped to 1..30, so short
        // gaps close quickly and anything within 0.1 snaps.
        if(pos > .8f)
        {
            Vector3 sposition = currentPlayer.transform.localPosition;
            Vector3 eposition = ppos;
            float dist = Vector3.Distance(sposition, eposition);
            currentPlayer.transform.localPosition = dist > .1f ? Vector3.Lerp(sposition, eposition, Time.deltaTime * Mathf.Clamp(30 / dist, 1, 30)) : eposition;
        }
        else if(pos < -24)
        {
            // pos below -24: snap straight to the dock.
            currentPlayer.transform.localPosition = ppos;
        }
        else
        {
            // pos within -24..0.8: track the row on y with a faster rate, 80/dist clamped to
            // 1..50; a gap of 2 gives 40 times deltaTime.
            Vector3 sposition = currentPlayer.transform.localPosition;
            Vector3 eposition = ppos;
            eposition.y = pos;
            float dist = Vector3.Distance(sposition, eposition);
            currentPlayer.transform.localPosition = dist > .1f ? Vector3.Lerp(sposition, eposition, Time.deltaTime * Mathf.Clamp(80 / dist, 1, 50)) : eposition;
        }
    }

    int ItemCount()
    {
        return pldata[category].players.Count;
    }

    /// <summary>
    /// The viewer's own row gets a null item, which hides its panel, because the floating
    /// currentPlayer card stands in for it.
    /// </summary>
    void SetItemAtRow(GameObject obj, int row) {
        obj.transform.GetComponent<RankedPlayerPopupItemUI>().SetItem(
            pldata[category].playerIndex == row ? null : pldata[category].players[row],
            row);
    }

    private void refreshItems ()
    {
        // Card and rows are refreshed together, so the card's number uses the same playerIndex as
        // the gap in the list.
        currentPlayer.SetItem(pldata[category].currentPlayer, pldata[category].playerIndex);
        scrollView.ReloadData();
    }

    public void ButtonClick(RankedPlayerPopupButton.Action action) {
        switch(action) {
            case RankedPlayerPopupButton.Action.Dismiss:
                pop.Hide();
                break;
            case RankedPlayerPopupButton.Action.RankByCountry:
                {
                    // Buttons register themselves in the static bts list, so the tab highlight is
                    // flipped by searching that list for each action.
                    RankedPlayerPopupButton.bts.Find(delegate (RankedPlayerPopupButton obj) {
                        return obj.action == RankedPlayerPopupButton.Action.RankByCountry;
                    }).Highlighted = true;
                    RankedPlayerPopupButton.bts.Find(delegate (RankedPlayerPopupButton obj) {
                        return obj.action == RankedPlayerPopupButton.Action.RankGeneral;
                    }).Highlighted = false;

                    // The category is switched first so the scroll reset and reload read the new
                    // tab; a tab already loaded is shown from cache without a request.
                    category = Category.ByCountry;
                    scrollView.SetScrollToItem(0);
                    refreshItems();
                    if(pldata[category].players.Count == 0) {
                        GetMorePlayers(false);
                    }
                }
                break;
            case RankedPlayerPopupButton.Action.RankGeneral:
                {
                    RankedPlayerPopupButton.bts.Find(delegate (RankedPlayerPopupButton obj) {
                        return obj.action == RankedPlayerPopupButton.Action.RankByCountry;
                    }).Highlighted = false;
                    RankedPlayerPopupButton.bts.Find(delegate (RankedPlayerPopupButton obj) {
                        return obj.action == RankedPlayerPopupButton.Action.RankGeneral;
                    }).Highlighted = true;

                    category = Category.General;
                    scrollView.SetScrollToItem(0);
                    refreshItems();
                    if (pldata[category].players.Count == 0) {
                        GetMorePlayers(false);
                    }
                }
                break;
        }
    }

    public void Show() {
        lastTimeRankUpdated = Utils.Miliseconds;
        // Both tabs start empty on every Show with pages of 30, so each opening loads again from
        // offset 0.
        pldata = new Dictionary<Category, DataSet>() {
            { Category.General, new DataSet(30) },
            { Category.ByCountry, new DataSet(30) }
        };
        category = Category.General;
        RankedPlayerPopupButton.bts.Find(delegate (RankedPlayerPopupButton obj) {
            return obj.action == RankedPlayerPopupButton.Action.RankGeneral;
        }).Highlighted = true;
        RankedPlayerPopupButton rankByCountryBt = RankedPlayerPopupButton.bts.Find(delegate (RankedPlayerPopupButton obj) {
            return obj.action == RankedPlayerPopupButton.Action.RankByCountry;
        });
        // A missing or empty country code, or "XX", disables the by-country tab; otherwise the tab
        // is enabled and starts unhighlighted.
        string countryCode = PlayerPrefs.HasKey("CountryCode") ? PlayerPrefs.GetString("CountryCode") : string.Empty;
        if(countryCode == null || countryCode.Length == 0 || countryCode.Equals("XX")) {
            rankByCountryBt.Active = false;
        }
        else {
            rankByCountryBt.Active = true;
            rankByCountryBt.Highlighted = false;
        }

        scrollView.SetScrollToItem(0);

        if(pldata[category].players.Count == 0) {
            GetMorePlayers(false);
        }
        else {
            pop.Show();
        }
    }

    public void GetMorePlayers(bool incrementOffset = true) {
        if(requestingPlayers) { // hit and run :D
            return;
        }
        requestingPlayers = true;
        Utils.print("GetMorePlayers incrementOffset!");
        // Callers pass false for a tab's first page; each later page advances by one page size, so
        // offset 0 becomes 30, then 60.
        if (incrementOffset) {
            pldata[category].offset += pldata[category].max;
        }
        UnifiedRequest.Instance.AppendRequest(RequestMode.GetRanking);
        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
        UnifiedRequest.Instance.AppendInputField(InputParam.Offset, pldata[category].offset);
        UnifiedRequest.Instance.AppendInputField(InputParam.Max, pldata[category].max);
        if(category == Category.ByCountry) {
            UnifiedRequest.Instance.AppendInputField(InputParam.CountryCode, PlayerPrefs.GetString("CountryCode"));
        }
        // Captured so a reply lands in the tab that asked for it, even if the user switches tabs
        // before it arrives.
        Category requestCategory = category;
        UnifiedRequest.Instance.Send (delegate (DBOutput data) {
            DataSet requestData = pldata[requestCategory];
            requestData.hasMore = data.RankedPlayers.hasMoreRecords;
            requestData.playerIndex = data.RankedPlayers.playerIndex;
            requestData.currentPlayer = data.RankedPlayers.current;
            // Records whose pid is already held are skipped, so overlapping pages do not duplicate
            // rows.
            for (int i=0;i<data.RankedPlayers.list.Count;i++) {
                RankedPlayer rp = data.RankedPlayers.list[i];
                if (requestData.players.Find(delegate (RankedPlayer obj) {
                    return obj.pid.Equals (rp.pid);
                }) == null) {
                    requestData.players.Add (rp);
                }
            }
            // The list ends ordered by the second sort, larger rank first; the createDate sort,
            // newest first, runs before it.
            requestData.players.Sort(delegate (RankedPlayer x, RankedPlayer y) {
                if (x.createDate < y.createDate)
                {
                    return 1;
                }
                else if (x.createDate > y.createDate)
                {
                    return -1;
                }
                return 0;
            });
            requestData.players.Sort(delegate (RankedPlayer x, RankedPlayer y) {
                if (x.rank < y.rank)
                {
                    return 1;
                }
                else if (x.rank > y.rank)
                {
                    return -1;
                }
                return 0;
            });
            refreshItems();
            // Restores full opacity on the card, which the loading indicator fades while the user
            // overscrolls.
            Utils.IterateChildren(currentPlayer.transform, delegate (Transform t) {
                Utils.SetUIElementAlpha(t, 1);
            }, int.MaxValue);

            currentPlayer.bg_name.CommonAlpha = 1;
            if (pop.Visible == false)
            {
                pop.Show();
            }
            // Cleared only inside the reply, so no further page can be requested until this one
            // has been handled.
            requestingPlayers = false;
        });
    }

    public void GetPlayerInfo(string pid, voidSquadInfo callback) {
        // The viewer's own details come from the local inventory and squad. Any other player's
        // details are fetched once and cached on the record, and callback runs either at once or
        // when the reply arrives.
        bool currentPlayer = PlayerInfo.sharedInstance.playerId.ToString().Equals (pid);
        RankedPlayer rp = currentPlayer ?
            pldata[category].currentPlayer :
            pldata[category].players.Find (delegate (RankedPlayer obj) {
                return obj.pid.Equals (pid);
            });
        if(rp.info == null && currentPlayer) {
            rp.info = new SquadInfo (PlayerData.Inventory, PlayerData.Squad);
        }
        if (rp.info == null) {
            UnifiedRequest.Instance.AppendInputField (InputParam.PlayerID, pid);
            UnifiedRequest.Instance.AppendInputField (InputParam.DeviceID, rp.deviceID);
            UnifiedRequest.Instance.AppendRequest (RequestMode.PlayerParty, RequestMode.PlayerInventory);
            UnifiedRequest.Instance.Send (delegate (DBOutput data) {
                rp.info = new SquadInfo (data.Inventory, data.Squad);
                callback(rp.info);
            });
        } else {
            callback(rp.info);
        }
    }
}
