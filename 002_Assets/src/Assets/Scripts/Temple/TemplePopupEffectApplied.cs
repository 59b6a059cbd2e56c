/*
 * Drives the temple "effect applied" popup. Awake stores the instance in the static self and
 * caches the AEPopup. The Show overloads fill the labels and icon, then open the popup, and Hide
 * closes it.
 */
using UnityEngine;

public class TemplePopupEffectApplied : MonoBehaviour 
{
	public TMPro.TextMeshPro lb_title_top;
	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_desc;
	public SpriteRenderer icon;

	public AEPopup Popup { get; private set; }
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive. Other
	/// code reaches the popup through it.
	/// </summary>
	public static TemplePopupEffectApplied self;

	void Awake()
	{
		self = this;
		Popup = GetComponent<AEPopup>();
	}
	void OnDestroy()
	{
		self = null;
	}

	public void Show()
	{
		Popup.Show();
	}
	public void Show(string titleup, string title, string desc, string icon)
	{
		lb_title_top.text = titleup;
		lb_title.text = title;
		lb_desc.text = desc;
		this.icon.sprite = ResourcesLoader.Load<Sprite>(icon, ResourcesLoaderType.TempleIcons);
		
		Popup.Show();
	}
	/// <summary>
	/// The next two overloads use a localized default top title. This one loads the icon by name
	/// from the temple icons, and the next takes a ready sprite.
	/// </summary>
	public void Show(string title, string desc, string icon)
	{
		lb_title_top.text = LocalLang.findTextWithStringId("tmpl_apply_pop_lb_title");
		lb_title.text = title;
		lb_desc.text = desc;
		this.icon.sprite = ResourcesLoader.Load<Sprite>(icon, ResourcesLoaderType.TempleIcons);
		
		Popup.Show();
	}
	public void Show(string title, string desc, Sprite icon)
	{
		lb_title_top.text = LocalLang.findTextWithStringId("tmpl_apply_pop_lb_title");
		lb_title.text = title;
		lb_desc.text = desc;
		this.icon.sprite = icon;
		
		Popup.Show();
	}
	public void Hide()
	{
		Popup.Hide();
	}
}
