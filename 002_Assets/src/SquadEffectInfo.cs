/*
 * Shows one persistent effect as an icon with a countdown timer, either as a list entry or as the
 * full-detail panel of SceneSquad. SetIEffectItem subscribes onUpdateTimer to the shared timer
 * handler for that action. The subscription is dropped when the action is replaced, when the timer
 * reaches its end and on destroy. Clicking flips SceneSquad between the effect list and the detail
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using AE;
using TMPro;
using Saga;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Common;

public class SquadEffectInfo : AE.Button {

	public SpriteRenderer icon;

	public TextMeshPro lb_title;
	public TextMeshPro lb_desc;

	public GameObject timer;

	public Image timer_img;
	public TextMeshPro timer_lb_counter;

	public bool fullInfo;

	PersistentAction action;

	protected override void Awake ()
	{
		base.Awake ();
		timer.SetActive (false);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		if( action!=null )
			PATimerHanlder.Instace.DetachCallbackForAction (action, onUpdateTimer);
	}


	protected override void OnClick ()
	{
		base.OnClick ();

		if (fullInfo) {
			SceneSquad.self.sEffectInfo.gameObject.SetActive (false);
			SceneSquad.self.scrollEffects.gameObject.SetActive (true);
		} else {
			SceneSquad.self.sEffectInfo.SetIEffectItem (action);
			SceneSquad.self.sEffectInfo.gameObject.SetActive (true);
			SceneSquad.self.scrollEffects.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// When f reaches 1, the timer is hidden, detached and SceneSquad rebuilds its effects. Below
	/// 1, the image fill shows 1 - f, so f = 0.25 gives 0.75.
	/// </summary>
	void onUpdateTimer( float f, string time )
	{
		if (f == 1) {			
			timer.SetActive (false);
			PATimerHanlder.Instace.DetachCallbackForAction (action, onUpdateTimer);
			SceneSquad.self.RefreshEffects ();
		} else {
			if (!timer.activeSelf)
				timer.SetActive (true);
			
			timer_img.fillAmount = 1 - f;
			if( timer_lb_counter!=null )
				timer_lb_counter.text = time;
		}
	}

	public void SetIEffectItem (PersistentAction pa)
	{
		if (pa == null)
			return;

		// The old callback is detached first so this widget follows only one action at a time.
		if( this.action!=null )
			PATimerHanlder.Instace.DetachCallbackForAction (this.action, onUpdateTimer);

		this.action = pa;
		PATimerHanlder.Instace.AttachCallbackForAction (this.action, onUpdateTimer);
		PATimerHanlder.Instace.Update (this.action);

		Utils.print (" persistent action : " + pa.ToJSON);
		this.icon.sprite = SpriteManager.findManagerByNameOrAdd ("effects").findSpriteByName( pa.getSmallIcon() );

		if (this.fullInfo) {
			lb_title.text = Utils.GetItemTitle (action.getTitleId ());
			lb_desc.text = Utils.GetItemTitle (action.getDescriptionId ());
		}

		this.icon.sprite = SpriteManager.findManagerByNameOrAdd ("skills").findSpriteByName( pa.PersistentIcon );
	}
}
