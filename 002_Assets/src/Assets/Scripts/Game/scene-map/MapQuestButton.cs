/*
 * Turns one map quest into a clickable button. Assigning Quest places the button at the quest's
 * scaled map coordinates and stops any rotor tweens from the previous assignment. It then builds
 * one of two looks: the "big" chapter-base panel with crystals for the chapter's other quests, or
 * the "normal" icon with spinning, pulsing rotor sprites. Instances register in the static items
 * list between Awake and OnDestroy. A click writes dungeon-related UserPrefs keys and opens either
 * the quest popup or the dungeon popup, depending on topology.
 */
using System.Collections.Generic;
using UnityEngine;
using AE;
using Saga.Common;

public class MapQuestButton : AE.Button
{
	public GameObject normal;
	public TMPro.TextMeshPro n_title;
	public tk2dSprite n_icon;
	public tk2dSlicedSprite n_panel;
	public tk2dSlicedSprite n_panel_white;
	public Transform n_rotor;

	public GameObject big;
	public TMPro.TextMeshPro b_title;
	public tk2dBaseSprite b_panel;
	public tk2dBaseSprite b_icon;
	public GameObject[] b_crystals;
	
	public Transform icon_teleport;
	public Transform icon_teleport1;

	public Material mat_original;
	public Material mat_grayscale;

	/// <summary>
	/// Converts quest map units to local units, e.g. X=500, Y=300 gives local (10, -6), with Y
	/// flipped.
	/// </summary>
	public static readonly float posAmplifier = 0.02f;

	/// <summary>
	/// Holds every live button; Awake adds it and OnDestroy removes it.
	/// </summary>
	public static List<MapQuestButton> items = new List<MapQuestButton>();

	public bool autoFade = true;
	bool questVisible;
	float bt_alpha = -1f;
	/// <summary>
	/// Tweens started by the Quest setter, kept so the next assignment can stop them and they don't
	/// pile up.
	/// </summary>
	List<Tween> rotorAnims = new List<Tween>();

	EncounterInfo quest;
	public EncounterInfo Quest {
		get {
			return quest;
		}

		set {
			quest = value;
			trans.localPosition = new Vector3(quest.X * posAmplifier, -quest.Y * posAmplifier, trans.localPosition.z);

				//Rotor
			Tween t;
			// Stop and drop the old loops before building new ones, or a reassigned button would
			// keep running both sets.
			if (rotorAnims.Count != 0) {
				for (int i = 0; i < rotorAnims.Count; i++)
					rotorAnims[i].Stop();
				rotorAnims.Clear();
			}

			Active = quest.Status != QuestStatus.Completed;

			bool chapterBase = false;
			// A chapter base must be Open and Main and have "main" in its lowercased ID; any other
			// quest falls through to the normal look below.
			if (quest.Topology == QuestTopology.Open && quest.Type == QuestType.Main) {	//is a chapter base
				if (quest.QuestID.ToString().ToLower().Contains("main")) {
					chapterBase = true;
					normal.SetActive(false);
					big.SetActive(true);

					b_icon.SetSprite(SceneMap.self.dataChapters.chapters.Find(
							(ChapterInfo obj) => {return  obj.chapterID.Equals(SceneMap.self.chaptersControl.CurrentChapterID);}).icon);


					List<EncounterInfo> others = SceneMap.self.chaptersControl.CurrentQuests.FindAll(
						(EncounterInfo obj) => {return !object.ReferenceEquals(obj, quest);});

					// The base panel keeps mat_original only once no other chapter quest is left
					// incomplete; one unfinished quest turns it grayscale.
					Material mat = others.Find((EncounterInfo obj) => {return obj.Status != QuestStatus.Completed;}) == null ? mat_original : mat_grayscale;

					b_panel.GetComponent<MeshRenderer>().sharedMaterial = mat;

					b_crystals[0].transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = mat;
					b_crystals[1].transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = mat;
					b_crystals[2].transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = mat;

					// Crystals show which of the other quests are done, with their inner child on
					// for a completed one: one other uses the middle crystal, two use the outer
					// pair, three use all. Any other count leaves the crystals as they were.
					switch (others.Count) {
					case 1:
						b_crystals[0].SetActive(false);
						b_crystals[1].SetActive(true);
						b_crystals[2].SetActive(false);
						b_crystals[1].transform.GetChild(0).GetChild(0).gameObject.SetActive(others[0].Status == QuestStatus.Completed);
						break;

					case 2:
						b_crystals[0].SetActive(true);
						b_crystals[1].SetActive(false);
						b_crystals[2].SetActive(true);
						b_crystals[0].transform.GetChild(0).GetChild(0).gameObject.SetActive(others[0].Status == QuestStatus.Completed);
						b_crystals[2].transform.GetChild(0).GetChild(0).gameObject.SetActive(others[1].Status == QuestStatus.Completed);
						break;

					case 3:
						b_crystals[0].SetActive(true);
						b_crystals[1].SetActive(true);
						b_crystals[2].SetActive(true);
						b_crystals[0].transform.GetChild(0).GetChild(0).gameObject.SetActive(others[0].Status == QuestStatus.Completed);
						b_crystals[1].transform.GetChild(0).GetChild(0).gameObject.SetActive(others[1].Status == QuestStatus.Completed);
						b_crystals[2].transform.GetChild(0).GetChild(0).gameObject.SetActive(others[2].Status == QuestStatus.Completed);
						break;
					}
				}
			}

			if (!chapterBase) {
				normal.SetActive(true);
				big.SetActive(false);

				if (quest.Topology == QuestTopology.Open) {
					if (quest.Type == QuestType.Main)
						n_icon.SetSprite("a161");
					else if (quest.Difficulty == QuestDifficulty.Easy)
						n_icon.SetSprite("a158");
					else if (quest.Difficulty == QuestDifficulty.Medium)
						n_icon.SetSprite("a160");
					else if (quest.Difficulty == QuestDifficulty.Hard)
						n_icon.SetSprite("a159");
				} else if (quest.Topology == QuestTopology.Close)
					n_icon.SetSprite("a162");

				// Each button gets its own random period of 6 to 9 seconds per full turn, looping
				// clockwise.
				t = Tween.Create(n_rotor, TweenParam.Rotation, Random.Range(6f, 9f)).Range(Vector3.zero, Vector3.forward * -360).WrapMode(TweenWrapMode.Loop);
				rotorAnims.Add(t);
				t.Start();
					
				string rotorSprite = RotorIcon();
				
				// Needs n_rotor to have at least four children, each with a child sprite. Each
				// sprite is reset to x=1.5 and ping-pongs out to 1.65 over 4 seconds.
				for (int i = 0; i < 4; i++) {
					Transform ch = n_rotor.GetChild(i);
					ch.GetChild(0).GetComponent<tk2dBaseSprite>().SetSprite(rotorSprite);
					ch.GetChild(0).localPosition = Vector3.right * 1.5f;
					t = Tween.Create(ch.GetChild(0), TweenParam.Position, 4).RangeEnd(Vector3.right * 1.65f).WrapMode(TweenWrapMode.PingPong);
					rotorAnims.Add(t);
					t.Start();
				}

				ToogleGrayscale(quest.Status == QuestStatus.Completed);
			}

				//Appear - disappear dungeon teleported animation
			bool _active = quest.Topology == QuestTopology.Close && UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_id).Equals((string)quest.QuestID);
			icon_teleport.gameObject.SetActive(_active);
			icon_teleport1.gameObject.SetActive(_active);
		}
	}

	public Vector3 CenterPosition {
		get {
			// World position of the collider's offset; MapQuestButtonArrow scrolls the camera to
			// it.
			return trans.TransformPoint(GetComponent<BoxCollider2D>().offset);
		}
	}
	
	protected override void Awake() {
		base.Awake();
		items.Add(this);
	}

	protected override void Start() {
		base.Start();
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		items.Remove(this);
	}
	
	protected override void OnEnable() {
		base.OnEnable();
	}
	
	protected override void Update() {
		base.Update();

		// Both teleport icons are switched together, so checking one is enough; they turn at 60
		// and 45 degrees per second.
		if (icon_teleport.gameObject.activeSelf) {
			icon_teleport.Rotate(0, 0, -60 * Time.deltaTime);
			icon_teleport1.Rotate(0, 0, -45 * Time.deltaTime);
		}
	}

	protected override void OnToogleActive(bool active) {
		base.OnToogleActive (active);
	}
	
	protected override void OnClick() {
		base.OnClick();

		if (quest.Topology == QuestTopology.Open) {
			UserPrefs.SetBoolWithKey(UserPrefsKey.key_started_quest_is_dungeon, false);
			MapQuestInfoPopUp.self.ShowQuestDesc(quest, quest.popupInfo);
		} else if (quest.Topology == QuestTopology.Close) {
			UserPrefs.SetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended, false);
			UserPrefs.SetBoolWithKey(UserPrefsKey.key_started_quest_is_dungeon, true);

			// The dungeon timer start is kept only when reopening the same dungeon that was
			// teleported to; any other dungeon clears it.
			if (!UserPrefs.HasKey(UserPrefsKey.key_dungeon_teleported_id) || !UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_id).Equals(quest.QuestID.ToString()))
				UserPrefs.RemoveKey(UserPrefsKey.key_dungeon_timer_start_time);

			MapDungeonInfoPopUp.self.ShowQuestDesc(quest, quest.popupInfo);
		}
	}

	void ToogleGrayscale(bool grayscale) {
		// Swaps every child mesh to one material, skipping b_icon so the chapter icon keeps its
		// own material.
		Utils.IterateChildren(trans, (Transform t) => {
			MeshRenderer r = t.GetComponent<MeshRenderer>();
			if (r == null || t == b_icon.transform)
				return;

			r.sharedMaterial = grayscale ? mat_grayscale : mat_original;
		});
	}

	string RotorIcon() {
		if (quest.Topology == QuestTopology.Open) {
			if (quest.Type == QuestType.Main) {
				// Main quests pick a rotor sprite by their index in the current chapter list. With
				// 4 quests, index 0 gives "a186", index 2 (Count-2) gives "a192", and indices 1
				// and 3 give "a191".
				int posInList = SceneMap.self.chaptersControl.CurrentQuests.FindIndex((EncounterInfo obj) => {return obj.QuestID.ToString().Equals(quest.QuestID.ToString());});

				if (posInList == 0)
					return "a186";
				if (posInList  == SceneMap.self.chaptersControl.CurrentQuests.Count - 2)
					return "a192";
				return "a191";
			}
			if (quest.Difficulty == QuestDifficulty.Easy)
				return "a186";
			if (quest.Difficulty == QuestDifficulty.Medium)
				return "a191";
			if (quest.Difficulty == QuestDifficulty.Hard)
				return "a192";
		}

		// Close quests and Open quests with any other difficulty fall through to here.
		return "a192";
	}

	/// <summary>
	/// Scales from zero to one when shown. When hidden it shrinks to zero and is deactivated after
	/// the same time, so it turns off once the shrink ends.
	/// </summary>
	public void Fade(bool visible, float time) {
		if (visible) {
			gameObject.SetActive(true);
			trans.localScale = Vector3.zero;
		} else 
			TweenEngine.Instance.InvokeDelayed(delegate() {
				gameObject.SetActive(false);
				return false;
			}, time);

		Tween.Create(trans, TweenParam.Scale, time).RangeEnd(visible ? Vector3.one : Vector3.zero).LerpMode(TweenMode.Smooth).Start();
	}
}
