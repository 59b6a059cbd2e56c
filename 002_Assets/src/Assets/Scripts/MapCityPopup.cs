/*
 * Controls the city map popup: it builds the chamber tiles once in Awake, resets the header and
 * tiles each time Show opens it, and reacts to the popup's buttons. It exposes itself through the
 * static self, which MapCityItemUI and MapCityPopupButton use to reach currentRoom, the header
 * labels and ButtonClick. currentRoom holds the chamber chosen by a tile click, and Go loads the
 * scene for that chamber.
 */
using UnityEngine;
using System;
using AE;

public class MapCityPopup : MonoBehaviour
{

	/// <summary>
	/// Layout entry for one tile; Awake copies action and commingSoon onto the tile it places.
	/// </summary>
	private class CityChamber
	{
		public MapCityItemUI.Action action;
		public bool commingSoon;
		public bool devOverride;

		public CityChamber(MapCityItemUI.Action action, bool commingSoon, bool devOverride)
		{
			this.action = action;
			this.commingSoon = commingSoon;
			this.devOverride = devOverride;
		}
	}

	public MapCityItemUI firstItemSample;
	public tk2dSprite chamber_icon;
	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_desc;

	[HideInInspector]
	public MapCityItemUI.Action currentRoom = MapCityItemUI.Action.None;

	public static MapCityPopup self;

	CityChamber[] chambers;
	int row = 0;

	public AEPopup pop { get; private set;}
	
	void Awake()
	{
		self = this;
		pop = GetComponent<AEPopup>();

		// The order here sets grid order: entries fill three columns left to right, then start the
		// next row.
		chambers = new CityChamber[]
		{
			new CityChamber(MapCityItemUI.Action.Shop, false,false), 
			new CityChamber(MapCityItemUI.Action.Blacksmith, false,false),
			new CityChamber(MapCityItemUI.Action.Temple, false,false),
			new CityChamber(MapCityItemUI.Action.Training, false,false),
			new CityChamber(MapCityItemUI.Action.Vault, false,false)
		};

		for(int i=0; i<chambers.Length; ++i)
		{
			CityChamber obj = chambers[i];
			// The scene's sample tile becomes the first chamber and the others are clones of it,
			// placed under the same parent.
			MapCityItemUI inst = (i==0) ? firstItemSample : (MapCityItemUI)GameObject.Instantiate(firstItemSample);

			int ti = i / 3;
			int pi = i % 3;

			inst.transform.name = obj.action.ToString();
			inst.transform.parent = firstItemSample.transform.parent;
			// Column pi gives x of -6.5, 0 or 6.5 and row ti gives y = -3 - 6*ti; the fifth entry
			// (i=4) has ti=1 and pi=1, so it lands at (0, -9).
			inst.transform.localPosition = new Vector3(-6.5f * (1-pi), -3 - 6*ti, 0);
			inst.action = obj.action;
			inst.comingSoon = obj.commingSoon;
		}

		
	}

	void OnDestroy()
	{
		self = null;
	}
	
	public void Show()
	{
		MapCityItemUI.FindByAction(MapCityItemUI.Action.Blacksmith).comingSoon = !AchievementsManager.Instance.IsUnlocked(AchievementIndex.UnlockBlacksmith);

		lb_title.text = LocalLang.findTextWithStringId("city_room_lb_city");
		lb_desc.text = LocalLang.findTextWithStringId("txt_city_desc");
		self.chamber_icon.SetSprite("city");

		// Clearing currentRoom removes the selected glow and makes the next tile click a fresh
		// selection; Reinit then refreshes every tile's label, icon and lock state, and Go stays
		// disabled until a tile is chosen.
		currentRoom = MapCityItemUI.Action.None;

		MapCityItemUI.RefreshSelected();

		pop.Show();
		MapCityItemUI.Reinit();
		
		MapCityPopupButton.bt_go.Active = false;
	}
		
	public void ButtonClick(MapCityPopupButton.Action action)
	{
		switch (action) {
			case MapCityPopupButton.Action.Cancel:
				pop.Hide();
				break;
			case MapCityPopupButton.Action.Next:
				// Next and Previous only spin their own button, two full turns about x over 0.2
				// seconds.
				Tween.Create(MapCityPopupButton.bt_next.transform, TweenParam.Rotation, 0.2f ).Range(Vector3.zero, Vector3.right*720 ).LerpMode(TweenMode.SlowStartEnd).Start();
				break;
			case MapCityPopupButton.Action.Previous:
				Tween.Create(MapCityPopupButton.bt_prev.transform, TweenParam.Rotation, 0.2f ).Range(Vector3.zero, Vector3.right*720 ).LerpMode(TweenMode.SlowStartEnd).Start();
				break;
			case MapCityPopupButton.Action.Go:
				pop.Hide();

				// None and Heroes have no case here, so for them Go only hides the popup.
				switch (currentRoom) {
					case MapCityItemUI.Action.Blacksmith:
					{
						Utils.LoadLevelAsync("Blacksmith", true);
						break;
					}
					case MapCityItemUI.Action.Mercenaries:
					{
						Utils.LoadLevelAsync("ShopUnits", true);				
						break;
					}
					case MapCityItemUI.Action.Shop:
					{
						SceneShop.showConsumablesFirst = true;
						Utils.LoadLevelAsync("Shop", true);
						break;
					}
					case MapCityItemUI.Action.Temple:
					{
						Utils.LoadLevelAsync("Temple", true);
						break;
					}
					case MapCityItemUI.Action.Training:
					{
						Utils.LoadLevelAsync("Training", true);
						break;
					}
					case MapCityItemUI.Action.Vault:
					{
						Utils.LoadLevelAsync("Vault", true);
						break;
					}
					case MapCityItemUI.Action.Lottery:
					{
						Utils.LoadLevelAsync("Lottery", true);
						break;
					}
				}
				break;
			}
	}			
}
