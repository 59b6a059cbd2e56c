/*
 * Singleton wrapper around an AEPopup for the teleport offer. ShowWithPrice stores the price in
 * Price, writes it to the label and shows the popup.
 */
using UnityEngine;
using TMPro;

public class AdventureTeleportPopup : MonoBehaviour {

	public static AdventureTeleportPopup self;
	public TextMeshPro lb_price;
	public int Price{get; private set;}
	AEPopup pop;

	private void Awake()
	{
		self = this;
		pop = GetComponent<AEPopup>();
	}

	private void OnDestroy()
	{
		self = null;
	}

	public void ShowWithPrice(int price)
	{
		this.Price = price;
		lb_price.text = price.ToString(); 
		pop.Show();
	}

	public void Hide()
	{
		pop.Hide();
	}
}
