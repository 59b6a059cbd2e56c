/*
 * Cover tile hiding one quest encounter on the adventure map. Its State drives both its look and
 * what opening it does. Blocked shows a lock and disables clicks. Default dims the tile. Clickable
 * enables and brightens it unless it is Blocked. Discovered reveals the encounter, awards its
 * experience, updates its status and unlocks or blocks neighbours through SceneAdventures. A click
 * asks the scene to open the encounter, checks squad life and stamina, then sets Discovered.
 * OnOpenEncounterFinish hides the cover and plays the battle, door or trap follow-up.
 * InitAfterParent needs encUI set first.
 */
using UnityEngine;
using AE;
using System;

public class QuestEncounterCoverButton : Button 
{
	public GameObject icon_blocked;

	public ParticleSystem ps_door_glow_sample;
	public ParticleSystem ps_trap_explosion_sample;
	public GameObject[] crack_samples;

	[HideInInspector]
	public QuestEncounterUI encUI;

	/// <summary>
	/// The last tile whose click SceneAdventures.OpenEncounter accepted.
	/// </summary>
	public static QuestEncounterCoverButton current;
	public tk2dBaseSprite glow;
	public Status status = Status.Default;

	/// <summary>
	/// True only after this tile was opened by a click. It selects the crack animation and the key
	/// check during discovery.
	/// </summary>
	private bool clicked;

	private static float animTime = 0.15f;

	private ParticleSystem ps_crack;


	private int floorExp;

	public enum Status
	{
		Default = 0,
		Discovered,
		Blocked,
		Clickable,
	}

	public Status State
	{
		get
		{
			return status;
		}


		set
		{
			switch(value)
			{
			case Status.Blocked:
			{
				this.Active = false;
				// The intro animation plays only if the lock is not already showing. It scales
				// from 0.5 to 1.2 in 0.2 s, settles to 1.0 in 0.1 s and fades in over 0.3 s.
				if(!icon_blocked.activeSelf)
				{
					icon_blocked.SetActive(true);
					icon_blocked.GetComponent<tk2dBaseSprite>().color = Color.clear;
					icon_blocked.transform.localScale = Vector3.one * 0.5f;
					Tween.Create(icon_blocked.transform, TweenParam.Scale, 0.2f).RangeEnd(Vector3.one * 1.2f).Start();
					Tween.Create(icon_blocked.transform, TweenParam.Scale, 0.1f).Range(Vector3.one * 1.2f, Vector3.one * 1f).Delayed(0.2f).Start();
					Tween.Create(icon_blocked.transform, TweenParam.tk2dSpriteColor, 0.3f).RangeEnd(Color.white).Start();
					Tween.Create(trans, TweenParam.tk2dSpriteColor, animTime).RangeEnd(Color.white).LerpMode(TweenMode.Smooth).Start();
				}
			}
			status = value;
			break;
			case Status.Default:
			{
				// The lock is hidden and the tile dimmed to grey 0.4 only when no adjacent
				// discovered monster encounter exists. Otherwise the tile keeps its look but still
				// becomes inactive.
				bool displayingStuff = SceneAdventures.self.HasTangentDiscoveredMonsterEncounter(encUI.Encounter);

				if(!displayingStuff)
				{
					icon_blocked.SetActive(false);
					Tween.Create(trans, TweenParam.tk2dSpriteColor, animTime).RangeEnd(new Color(0.4f,0.4f,0.4f)).LerpMode(TweenMode.Smooth).Start();
				}
			}
			this.Active = false;
			status = value;
			break;
			case Status.Discovered:
			{
				status = value;
				this.Active = false;
				icon_blocked.SetActive(false);
				encUI.Active = true;

				// An unfinished battle leaves the encounter UI non-interactive.
				// OnOpenEncounterFinish re-enables it once the opening animation stops.
				if(encUI.Encounter.EncounterType == Saga.Common.EncounterType.battle && encUI.Encounter.status != Saga.Common.QuestStatus.completed)
					encUI.Active = false;


				// Experience is awarded only while the status is available, before the status is
				// changed below.
				if(encUI.Encounter.status == Saga.Common.QuestStatus.available)
					SceneAdventures.self.AddExperience((int)encUI.Encounter.experience, (string)encUI.Encounter.Id);

				// Empty encounters complete at once. After a click, the scene also checks the key
				// and claim.
				if(encUI.Encounter.EncounterType == Saga.Common.EncounterType.empty)
				{
					encUI.Encounter.status = Saga.Common.QuestStatus.completed;
					if(clicked)
						SceneAdventures.self.CheckKeyAndClaim();
				}
				else if(encUI.Encounter.status != Saga.Common.QuestStatus.completed)
					encUI.Encounter.status = Saga.Common.QuestStatus.available;

				// An unfinished battle blocks the neighbouring encounters, and any other result
				// makes them clickable.
				if(encUI.Encounter.EncounterType == Saga.Common.EncounterType.battle && encUI.Encounter.status != Saga.Common.QuestStatus.completed)
				{
					SceneAdventures.self.BlockTangentEncounters(encUI.Encounter);
				}
				else
				{
					SceneAdventures.self.MakeClickableTangentEncounters(encUI.Encounter);
				}

				// After a click the crack plays, the cover fades out after 0.2 s, and the finish
				// runs at animTime + 0.2 = 0.35 s. Without a click it finishes at once.
				if(clicked)
				{
					ps_crack.Play();
					Tween.Create(trans, TweenParam.tk2dSpriteColor, animTime).RangeEnd(Color.clear).LerpMode(TweenMode.Smooth).Delayed(0.2f).Start();
					Invoke("OnOpenEncounterFinish", animTime + 0.2f);
					AE.Utils.ShakeTransform(trans,(Vector3)(UnityEngine.Random.insideUnitCircle.normalized * 0.3f),0.1f, 3, 0);
				}
				else
				{
					OnOpenEncounterFinish();
				}
			}
			break;
			case Status.Clickable:
			{
				// A Blocked tile ignores Clickable, so only Default or Discovered can change its
				// status.
				if(status != Status.Blocked)
				{
					this.Active = true;
					icon_blocked.SetActive(false);
					Tween.Create(trans, TweenParam.tk2dSpriteColor, 0.5f).RangeEnd(Color.white).LerpMode(TweenMode.Smooth).Start();
					status = value;
				}
			}
			break;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		icon_blocked.SetActive(false);
		glow.gameObject.SetActive(false);
	}

	protected override void OnToogleActive(bool active)
	{
		base.OnToogleActive(active);

	}

	protected override void OnClick ()
	{
		base.OnClick ();
		// A refused open only plays the blocked sound.
		if(SceneAdventures.self.OpenEncounter(encUI.Encounter, State))
		{
			clicked = true;
			current = this;
			AESoundManager.Instance.PlaySFX ("tile_tap");
			if (!SceneAdventures.self.IsSquadAlive)
			{
				AEPopup.GetPopUpByID("defeat").Show();
			}else
			{
				// This reduces to infinite stamina, or stamina at least StaminaCost. For example,
				// stamina 3 against a cost of 5 without infinite stamina leads to the refill
				// request.
				if ((!PlayerData.StatusBarInfo.HasInfiniteStamina && (StaminaManager.Instance.Stamina >= SceneAdventures.self.StaminaCost || PlayerData.StatusBarInfo.HasInfiniteStamina)) || (PlayerData.StatusBarInfo.HasInfiniteStamina))
				{
					// current was just set to this tile. A Blocked tile also falls through to the
					// refill request.
					if (current.State != Status.Blocked)
					{
						Active = false;
						if(!PlayerData.StatusBarInfo.HasInfiniteStamina)
						{
							// Stamina is deducted before Discovered is set.
							StaminaManager.Instance.Stamina -= SceneAdventures.self.StaminaCost;
						}
						State = Status.Discovered;
						return;
					}
				}
				AETopMenuStamina.RefillStaminaRequest();
			}
		}else
		{
			AESoundManager.Instance.PlaySFX("tile_blocked");
		}
	}

	private void OnOpenEncounterFinish()
	{
		// Empty encounters keep their icon renderer off.
		encUI.icon.GetComponent<Renderer>().enabled = encUI.Encounter.EncounterType != Saga.Common.EncounterType.empty;
		gameObject.SetActive(false);
		// Treasure icons sit at z -1.3, and every other type at -1.
		encUI.icon.transform.localPosition = new Vector3(0, 0, encUI.Encounter.EncounterType == Saga.Common.EncounterType.treasure ? -1.3f : -1);
		switch(encUI.Encounter.EncounterType)
		{
		case Saga.Common.EncounterType.battle:
		{
			if(encUI.Encounter.status == Saga.Common.QuestStatus.completed)
			{
				// On a dungeon floor other than the last, a completed mandatory battle moves the
				// floor's experience into floorExp and zeroes it in infoDungeon. It then plays the
				// door animation, polled every 0.05 s after 0.1 s.
				if(SceneAdventures.self.isDungeon && !SceneAdventures.self.LastFloor && encUI.Encounter.isMandatory)
				{
					floorExp = SceneAdventures.self.infoDungeon.floorExperience;
					SceneAdventures.self.infoDungeon.floorExperience = 0;

					encUI.icon.GetComponent<Renderer>().enabled = true;
					
					encUI.icon.Play("enc_open_door");
					InvokeRepeating("on_open_door_anim",0.1f,0.05f);
				}
				else
				{
					encUI.RefreshIconSprite();
				}
			}
			else
			{
				AESoundManager.Instance.PlaySFX(encUI.Encounter.isMandatory ? "tile_skull_boss" : "tile_skull");
				encUI.icon.Play(encUI.Encounter.isMandatory ? "enc_open_boss" : "enc_open_monster");
				// Polls every 0.04 s. The callback returns true while the icon animation plays.
				// Once it stops, the callback activates the encounter UI and returns false.
				AE.TweenEngine.Instance.InvokeDelayed(()=>
				                                      {
					if(encUI.icon.Playing)
					{
						return true;
					}
					else
					{
						encUI.Active = true;
					}
					return false;
				}
				,0.04f,0.04f);
			}

		}
			break;
		case Saga.Common.EncounterType.trap:
		{

			if(encUI.Encounter.status == Saga.Common.QuestStatus.completed)
			{
				encUI.RefreshIconSprite();
			}
			else
			{

				if(SceneAdventures.self.IsSquadTrapImmune)
				{
					// The immunity animation is extra. The camera shake and Autoclick happen
					// whether or not the squad is immune.
					SceneAdventures.self.AnimateTrapImmunity(encUI.transform);
				}

				AE.Utils.ShakeTransform(SceneAdventures.self.camMain.transform,(Vector3)(UnityEngine.Random.insideUnitCircle.normalized * 0.65f),0.3f, 5, 0.65f);

				encUI.Autoclick();
			}
		}
			break;
		}
	}

	private void on_open_door_anim()
	{
		if(!encUI.icon.Playing)
		{
			CancelInvoke("on_open_door_anim");

			if(floorExp != 0)
			{
				// cur starts as the experience still needed for the next level. If floorExp
				// exceeds it below max level, cur becomes the next level's exp_max minus the
				// overflow. For example, needing 40 with a floor total of 100 and a next maximum
				// of 500 gives 500 - 60 = 440.
				int cur = AETopMenu.self.Info.GetCurrentLevelData().exp_max - AETopMenu.self.Info.experienceCurrent;
				if(AETopMenu.self.Info.level != AETopMenu.self.Info.level_max)
				{
					if(cur < floorExp)
					{
						cur = AETopMenu.self.Info.playerLvlData.GetItemByLevel(AETopMenu.self.Info.level + 1).exp_max - (floorExp - cur);
					}
				}
				SceneAdventures.self.lb_floor_clear_exp_earned.text = floorExp.ToString(); 
				SceneAdventures.self.lb_floor_clear_exp_to_next_lvl.text = cur.ToString(); 



				// The handler subscribes before showing, and floor_cleared_on_did_hide removes
				// itself when the popup hides.
				AEPopup.GetPopUpByID("floor_cleared").OnDidHide+=floor_cleared_on_did_hide;
				AEPopup.GetPopUpByID("floor_cleared").Show();
			}
			// The door glow is spawned even when floorExp was zero.
			ParticleSystem ps = Instantiate(ps_door_glow_sample) as ParticleSystem;
			ps.transform.parent = trans.parent;
			ps.transform.localPosition = trans.localPosition + new Vector3(0,3.11f,-1);
			ps.Play();
		}
	}

	private void floor_cleared_on_did_hide()
	{
		// When AddExperience returns false, the scene checks the key and claim.
		if(!SceneAdventures.self.AddExperience(floorExp))
		{
			SceneAdventures.self.CheckKeyAndClaim();
		}
		AEPopup.GetPopUpByID("floor_cleared").OnDidHide-=floor_cleared_on_did_hide;
	}

	public void InitAfterParent()
	{
		if(encUI.Encounter.status != Saga.Common.QuestStatus.completed && ps_crack == null)
		{
			// The crack prefab is picked by (X + Y) modulo the sample count, so X 2 and Y 3 with 4
			// samples gives sample 1. A crack is created only for unfinished encounters and only
			// once per tile.
			GameObject go = crack_samples[(encUI.Encounter.X + encUI.Encounter.Y) % crack_samples.Length];

			if(go != null)
			{
				Transform t = (Instantiate(go,trans.position + new Vector3(0,0.4f,-3),Quaternion.identity) as GameObject).transform;
				t.parent = trans.parent;
				ps_crack = t.GetChild(0).GetComponent<ParticleSystem>();
			}
		}
	}
}
