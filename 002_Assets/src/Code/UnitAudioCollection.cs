/*
 * Holds a unit's sound clips and plays them on the SoundManager effects layer. Awake registers
 * each non-null clip there. The play methods pick a clip by role, name or index and pass its name
 * with a volume taken from the battle slot of the parent object.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class UnitAudioCollection : MonoBehaviour {
	public AudioClip onHit;
	public AudioClip onCast;
	public AudioClip onDie;
	public AudioClip[] others;
	public BattleSlotBase battleSlot;
	// Use this for initialization
	void Awake () {
        if (onHit != null)
        {
            SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, onHit);
        }
        if (onCast != null)
        {
            SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, onCast);
        }
        if (onDie != null)
        {
            SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, onDie);
        }
        if (others != null)
        {
            foreach (AudioClip c in others)
            {
                if (c != null)
                {
                    SoundManager.sharedManager.sfx.registerSound(SoundLayers.Effects, c);
                }
            }
        }
	}


	/// <summary>
	/// Gets the Volume Must depend on which solt is they are ocupating solts with higher positions have 
	/// ussually less volume
	/// </summary>
	/// <returns>The volume.</returns>
	public float getVolume(){
		// Volume is 1 for Pos1_2_4, 0.5 for Pos2_5_6 and Pos3_7_8, and 0.25 for Pos4_9_10 and
		// Pos5_11_12. The parent must carry a BattleSlotMonster, and a slot outside these five
		// throws KeyNotFoundException.
		battleSlot = this.transform.parent.gameObject.GetComponent<BattleSlotMonster>() as BattleSlotMonster;
		Dictionary<Saga.Common.Slots,float> vol_dictionary = new Dictionary<Saga.Common.Slots,float>();
		vol_dictionary[Saga.Common.Slots.Pos1_2_4] = 1;
		vol_dictionary[Saga.Common.Slots.Pos2_5_6] = 0.5f;
		vol_dictionary[Saga.Common.Slots.Pos3_7_8] = 0.5f;
		vol_dictionary[Saga.Common.Slots.Pos4_9_10] = 0.25f;
		vol_dictionary[Saga.Common.Slots.Pos5_11_12] = 0.25f;
		return vol_dictionary[this.battleSlot.Slot];
		
		}

	public void playHit(){
		play(onHit);
	}

	public void playDeath(){
		play(onDie);
	}

	public void playAttack(){
		play(onCast);
	}

	/// <summary>
	/// Takes the first clip in others whose name matches. With no match, the null clip reaches
	/// play(AudioClip), which logs an error.
	/// </summary>
	public void play(string other){
		AudioClip clipToPlay = null;
		if(others != null){
			foreach(AudioClip c in others){
				if(c.name == other){
					clipToPlay = c;
					break;
				}
			}
		}
		play(clipToPlay);
	}

	public void play(AudioClip c){
		if (c != null)
        {
            SoundManager.sharedManager.sfx.playSound(SoundLayers.Effects, c.name, this.getVolume());
        }
        else
        {
            Debug.LogError("Clip NULL");
        }
    }

	//single clip play
	public void play(int idx){
		AudioClip clipToPlay = null;
		// An index out of range or a null entry logs a warning instead of playing.
		if (others != null && idx>=0 && idx < others.Length) {
			clipToPlay = others [idx];
		}
		if (clipToPlay != null) {
			SoundManager.sharedManager.sfx.playSound (SoundLayers.Effects, clipToPlay.name,this.getVolume());
		} else {
			GameConsole.LogWarning ("Clip + #" + idx + " NOT FOUND");

		}
	}
}
