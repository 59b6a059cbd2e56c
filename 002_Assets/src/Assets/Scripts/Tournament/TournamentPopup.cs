/*
 * Tournament player list popup. Show stores the list and current player, puts that player in the
 * pinned currentPlayer row and scrolls to the first item. LateUpdate then moves the pinned row to
 * follow that player's slot as the list scrolls.
 */
using UnityEngine;


public class TournamentPopup : MonoBehaviour {
	public AEScrollViewHandler scrollViewPlayers;
	public TournamentPopupPlayerUI currentPlayer;

	public TMPro.TextMeshPro lb_status;

	public TournamentButton bt_join;

	private TournamentPlayer player;
	private TournamentPlayerList players;

	public static Vector3 ppos = new Vector3(11 , -24, -0.55f);
	
	public static TournamentPopup self;

	public AEPopup pop { get; private set; }
	
	void Awake()
	{
		self = this;
		pop = GetComponent<AEPopup>();
		
		scrollViewPlayers.del_ItemsCount = PlayersItemCount;
		scrollViewPlayers.del_SetItemAtRow = PlayersSetItemAtRow;
	}
	void OnDestroy()
	{
		self = null;
		
		scrollViewPlayers.del_ItemsCount = null;
		scrollViewPlayers.del_SetItemAtRow = null;
	}
	
	private void LateUpdate() {
		if (!pop.Visible) return;
		
		// Clamps the scroll position to the content range plus the overscroll margin, using 0 when
		// content fits. f is that minus the player's slot centre at two itemExtend per row; for
		// example, index 3 with itemExtend 1 gives 7.
		float d = Mathf.Clamp(scrollViewPlayers.ContentPosition, -AEScrollViewHandler.scrollOutThereshold, scrollViewPlayers.ContentLength - scrollViewPlayers.VisibleAreaLength + AEScrollViewHandler.scrollOutThereshold);
		float f = (scrollViewPlayers.ContentLength < scrollViewPlayers.VisibleAreaLength ? 0 : d) - (scrollViewPlayers.itemExtend*2) * (player.index + 0.5f);

		// Above 0.8 the row eases back to ppos, and below -24 it snaps there. In between it eases
		// toward ppos with y set to f, moving faster when far away.
		if (f > 0.8f) {
			Vector3 p0 = currentPlayer.transform.localPosition;
			Vector3 p1 = ppos;
			float dist = Vector3.Distance(p0, p1);
			
			currentPlayer.transform.localPosition = dist > 0.1f? Vector3.Lerp(p0, p1, Time.deltaTime * Mathf.Clamp(30 / dist, 1, 30)) : p1;
		} else if (f < -24) {
			currentPlayer.transform.localPosition = ppos;
		} else {
			Vector3 p0 = currentPlayer.transform.localPosition;
			Vector3 p1 = ppos;
			p1.y = f;
			float dist = Vector3.Distance(p0, p1);
			
			currentPlayer.transform.localPosition = dist > 0.1f? Vector3.Lerp(p0, p1, Time.deltaTime * Mathf.Clamp(80 / dist, 1, 50)) : p1;
		}
	}

	private int PlayersItemCount() {
		return players == null ? 0 : players.Count;
	}
	private void PlayersSetItemAtRow(GameObject obj, int row) {
		// The current player's own row gets null and shows empty, leaving only the pinned copy.
		obj.transform.GetComponent<TournamentPopupPlayerUI>().SetItem(player.index == row ? null : players[row], row);
	}

	public void Show(TournamentPlayerList players, TournamentPlayer player) {
		this.player = player;
		this.players = players;

		currentPlayer.SetItem (player, player.index);
		scrollViewPlayers.SetScrollToItem(0);

		pop.Show();
	}
}
