/*
 * Animated notice shown when a trap hits a squad member. A particle trail flies from the trap to
 * the unit's slot, then a card with the trap skill's name, description and icon pops up, rises and
 * shrinks away. Notifiers are pooled in a static list: GetFreeNotifier reuses a pooled one or
 * clones the sample. A notifier goes back into the pool when its sequence ends or when it is
 * disabled. ShowTrap on the returned notifier positions it and starts coShow, which runs coShoot
 * first. del_OnComplete fires at the end and is then cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using AE;
using Saga;

public class AdventureTrapNotifier : MonoBehaviour
{
	static List<AdventureTrapNotifier> pool = new List<AdventureTrapNotifier>();

	public Transform content;

	public TextMeshPro lb_name;
	
	public TextMeshPro lb_desc;

	public SpriteRenderer icon;

	public Transform ps_root;

	public ParticleSystem ps_trail;

	public ParticleSystem ps_impact;

	public voidEmpty del_OnComplete;

	private AdventureSquadUnit asUnit;

	private bool showingTrapTooltip;

	public static AdventureTrapNotifier GetFreeNotifier(AdventureTrapNotifier sample)
	{
		AdventureTrapNotifier nf;
		pool.RemoveAll(obj => obj == null);	// gone with the map scene that was left (logout)
		if(pool.Count == 0)
		{
			nf = Instantiate<AdventureTrapNotifier>(sample);
		}else
		{
			nf = pool[0];
			pool.RemoveAt(0);
		}
		return nf;
	}

	private void Awake()
	{

	}

	private void OnDisable()
	{
		// Returning to the pool here also covers a sequence cut short by deactivation. The
		// Contains check keeps coShow's own return to the pool from adding a duplicate.
		gameObject.SetActive(false);
		if(!pool.Contains(this))
			pool.Add(this);
	}

	public void ShowTrap(SkillInfo si, Vector3 locW, AdventureSquadUnit asUnit)
	{
		this.asUnit = asUnit;
		// When the tooltip preference is not set, coShow holds the card one extra second.
		this.showingTrapTooltip = !UserPrefs.GetBoolWithKey(UserPrefsKey.key_tooltip_trap);

		locW.z -= 10;

		transform.position = locW;
		// The card sits 2 units above the unit. It is shifted 4 right for slot 0 and 4 left for
		// slot 3, and left centred otherwise. Its z is a random value from -6 to -9, since
		// Random.Range with ints excludes 4.
		content.localPosition = content.parent.InverseTransformPoint(asUnit.transform.position) + new Vector3(asUnit.index == 0 ? 4 : asUnit.index == 3 ? -4 : 0, 2, -6 - UnityEngine.Random.Range(0, 4));
		ps_root.localPosition = Vector3.back * 2;
		ps_trail.transform.localPosition = Vector3.zero;
		ps_impact.transform.localPosition = Vector3.zero;

		lb_name.text = Utils.GetItemTitle (si.Name);
		lb_desc.text = Utils.GetItemTitle (si.Description);
		icon.sprite = SpriteManager.findManagerByNameOrAdd("skills").findSpriteByName(si.Icon);

		// The card starts at scale zero and is grown by coShow.
		content.localScale = Vector3.zero;

		gameObject.SetActive(true);

		StartCoroutine(coShow());
	}

	IEnumerator coShow()
	{
		yield return StartCoroutine(coShoot());
		yield return new WaitForSeconds(0.5f);
		// Timeline after the shot: a 0.5 s pause, then the card rises 3 units over 1.5 s while
		// scaling up in 0.25 s. It holds for 2.5 s, plus 1 s with the tooltip, then shrinks over
		// 0.25 s.
		Tween.Create(content,TweenParam.Position,1.5f).RangeEnd(content.localPosition + Vector3.up * 3).LerpMode(TweenMode.SlowStartEnd).Start();
		Tween.Create(content,TweenParam.Scale,0.25f).RangeEnd(Vector3.one).LerpMode(TweenMode.SlowStartEnd).Start();
		yield return new WaitForSeconds(2.5f);
		if(showingTrapTooltip)
			yield return new WaitForSeconds(1f);
		Tween.Create(content,TweenParam.Scale,0.25f).RangeEnd(Vector3.zero).LerpMode(TweenMode.SlowStartEnd).Start();

		yield return new WaitForSeconds(0.25f);
		if(del_OnComplete != null)
		{
			del_OnComplete();
			del_OnComplete = null;
		}
		gameObject.SetActive(false);
		if(!pool.Contains(this))
			pool.Add(this);
	}

	IEnumerator coShoot()
	{
		Vector3 dest = transform.InverseTransformPoint(asUnit.transform.position);
		dest.z = transform.localPosition.z;
		float step = 0;
		// Flight time is distance divided by 35, so 70 units takes 2 s. The unit's icon darkens
		// and returns once over 1 s, starting at 75% of the flight.
		float time = Vector3.Distance(Vector3.zero, dest) / 35f;
		ps_trail.Clear();
		ps_trail.Play();
		Tween.Create (asUnit.icon.transform, TweenParam.SpriteRendererColor, 1).Delayed(time * 0.75f).Range (Color.white, new Color (0.4f, 0.4f, 0.4f, 1)).WrapMode (TweenWrapMode.PingPongOnce).Start ();
		
		// Clamping step to time lets the loop end exactly at the destination. A zero distance
		// gives a time of 0, so the loop never runs.
		while(step != time)
		{
			step = Mathf.Clamp(step + Time.deltaTime,0f,time);
			
			ps_root.localPosition = Vector3.Lerp(Vector3.zero,dest,step / time);
			yield return new WaitForEndOfFrame();
		}

		// The squad UI is refreshed at the moment of impact, after the trail arrives.
		asUnit.RefreshUI();
		ps_trail.Stop();
		ps_impact.Play();
	}
}
