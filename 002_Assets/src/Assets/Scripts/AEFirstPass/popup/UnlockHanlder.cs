/*
 * Shows unlocked achievements one at a time in a popup, with a scale-and-fade entrance, icon,
 * localized texts, an NPC sprite and a sound. Show queues each achievement and starts display only
 * if no coroutine is running. The dismiss button shows the next queued entry or closes the popup.
 * Each display runs coCheckNext, which advances on its own after 60 seconds, or fades out and
 * hides 2 seconds later if the queue is empty. The coroutine handle in routine doubles as the
 * "currently displaying" flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AE;
using UnityEngine;

public class UnlockHanlder : MonoBehaviour
{
	public tk2dUIItem bt_dismiss;
	
	public GameObject panel;
	public tk2dSprite icon;
	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_desc;
	public SpriteRenderer npc;
	
	public static UnlockHanlder self;
	
	public AEPopup pop {get; private set;}
	private Coroutine routine;
	private static readonly float fadeTime = 0.3f;
	/// <summary>
	/// Pending achievements in arrival order; showNext always takes the front entry.
	/// </summary>
	private List<Achievement> newItems = new List<Achievement>();
	
	public delegate void delOnShow(AchievementIndex aindex);
	public delegate void delOnHide(AchievementIndex aindex);
	
	/// <summary>
	/// True while an entry's timer coroutine is running, meaning an achievement is on screen.
	/// </summary>
	public bool Performing {get {return (routine != null);}}
	
	void Awake()
	{
		self = this;
		pop = GetComponent<AEPopup>();
		bt_dismiss.OnClick += OnClick;
		panel.SetActive(false);
	}
	
	void OnDestroy()
	{
		bt_dismiss.OnClick -= OnClick;
		self = null;
	}
	
	/// <summary>
	/// Disabling the button first also ends the wait loops in a running coCheckNext, since they
	/// poll bt_dismiss.enabled.
	/// </summary>
	void OnClick()
	{
		bt_dismiss.enabled = false;
		
		if (newItems.Count>0) {
			showNext();
		} else {
			if (routine != null) {
				StopCoroutine(routine);
			}
			routine = null;
			pop.Hide();
		}
	}
	
	/// <summary>
	/// If an entry is already on screen, the new achievement just waits in the queue. The popup is
	/// shown only when not already visible, so repeated calls don't restart its animation.
	/// </summary>
	public void Show(Achievement achiv)
	{
		newItems.Add(achiv);
		
		Utils.printFormat("UnlockHanlder.Count : {0}", newItems.Count);
		if (!Performing) {
			showNext();
		}
		if (!pop.Visible) {
			pop.Show();
		}
	}
	
	/// <summary>
	/// Re-enables the dismiss button and stops any earlier timer before dequeuing, so only one
	/// coCheckNext runs at a time. With an empty queue it leaves routine null and shows nothing.
	/// </summary>
	void showNext()
	{
		Utils.print("UnlockHanlder.showNext : "+newItems.Count);
		
		bt_dismiss.enabled = true;
		if (routine != null) {
			StopCoroutine(routine);
		}
		routine = null;
		
		if (newItems.Count>0) {
			Achievement item = newItems[0];
			newItems.RemoveAt(0);
			
			panel.SetActive(true);
			Tween.Create(panel.transform, TweenParam.Scale, fadeTime).Range(Vector3.one*0.75f, Vector3.one).LerpMode(TweenMode.Bounce).Start();
			// The panel is first set fully transparent at once, then faded in over fadeTime, so
			// each entry starts from invisible even if the last was mid-fade.
			Utils.FadeRecursive(panel.transform, false, 0, 0);
			Utils.FadeRecursive(panel.transform, true, fadeTime, 0);
			
			icon.SetSprite(item.icon);
			lb_title.text = LocalLang.findTextWithStringId(item.titleID);
			lb_desc.text = LocalLang.findTextWithStringId(item.descID);
			
			SpriteSplit spr = new SpriteSplit();
			SpriteManager.findManagerByNameOrAdd("npcs").findSpriteAndMaskByName(item.npcID, out spr.rgb, out spr.a);
			Utils.SetSplitSprite(npc, spr);
			npc.transform.localPosition = Mathg.Multiply(Vector3.right+Vector3.up, npc.bounds.extents);
			
			AESoundManager.Instance.PlaySFX("level_up", false, 0.1f);
			// Stored so Performing reports true and later calls can stop this timer.
			routine = StartCoroutine(coCheckNext((AchievementIndex)item.index));
		}
	}
	
	/// <summary>
	/// Time uses unscaledDeltaTime, so the countdown runs even when the game's time scale is zero.
	/// The first loop waits up to 60 seconds; the clamp keeps wait from going below 0.
	/// </summary>
	IEnumerator coCheckNext(AchievementIndex index)
	{
		float wait = 60;
		while (wait>0 && bt_dismiss.enabled) {
			wait = Mathf.Clamp(wait-Time.unscaledDeltaTime, 0, 100);
			yield return new WaitForEndOfFrame();
		}
		// With nothing queued, waits 2 more seconds, fades the panel out, deactivates it and hides
		// the popup. Otherwise it moves straight to the next entry.
		if (newItems.Count<=0) {
			wait = 2;
			while (wait>0 && bt_dismiss.enabled) {
				wait = Mathf.Clamp(wait-Time.unscaledDeltaTime, 0, 100);
				yield return new WaitForEndOfFrame();
			}
			
			Utils.FadeRecursive(panel.transform, false, fadeTime, 0);
			yield return new WaitForSeconds(fadeTime);
			panel.SetActive(false);
			
			routine = null;
			pop.Hide();
		} else {
			showNext();
		}
	}
}
