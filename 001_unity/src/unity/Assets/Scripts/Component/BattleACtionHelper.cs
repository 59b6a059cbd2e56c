/*
 * Shows floating feedback for one resolved battle action. initWithActionAndFlag picks an icon and
 * a number text, and FixedUpdate then fades both in and out over time seconds before deactivating
 * the object. The critical flag sets the text colour and scale. Afterwards only the alpha is
 * animated, so the colour chosen at init stays for the whole fade.
 */
using UnityEngine;
using Saga.Database.Entities;
using TMPro;

public class BattleActionHelper : MonoBehaviour 
{
	public TextMeshPro textMesh;
	public SpriteRenderer spriteRenderer;

	private Color actualColor0;
	private Color actualColor1;

	private float elapsed;
	/// <summary>
	/// Full length of the fade in seconds; FixedUpdate divides elapsed by it.
	/// </summary>
	public float time = 1.0f;

	/// <summary>
	/// Ratio powers show power.fixedValue as a signed percentage and ignore value. Increase or
	/// Restore gets '+' and every other effect gets '-'. Flat powers show the rounded absolute
	/// value with no sign. For example, fixedValue 0.25 with Decrease gives "-25%", and value -12.3
	/// gives "12". A result that rounds to zero becomes an empty string, so no number is drawn.
	/// </summary>
	private string powerToString(SkillPower power, float value, Saga.Common.SkillEffects effect)
	{
		if(power.isRatio)
		{
			int intValue = Mathf.RoundToInt(power.fixedValue * 100.0f);

			if(effect == Saga.Common.SkillEffects.Increase || effect == Saga.Common.SkillEffects.Restore)
			{
				return intValue == 0 ? string.Empty : "+" + intValue.ToString() + "%";
			}
			else
			{
				return intValue == 0 ? string.Empty : "-" + intValue.ToString() + "%";
			}
		}
		else
		{
			int intValue = Mathf.RoundToInt(Mathf.Abs(value));
			return intValue == 0 ? string.Empty : intValue.ToString();
		}
	}
	/// <summary>
	/// The flag checks run in priority order, so a hit flagged both blocked and missed shows the
	/// block icon. The stat-based icons apply only when no blocked, resisted or missed flag is set.
	/// Critical styling is decided separately and combines with any branch.
	/// </summary>
	public void initWithActionAndFlag(Action action, float value, SkillPerformFlag flag, SpriteManager manager)
	{
		if((flag & SkillPerformFlag.Critical) != 0)
		{
			textMesh.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
			textMesh.color = new Color32(255, 128, 0, 255);
		}
		else
		{
			textMesh.transform.localScale = Vector3.one;
			textMesh.color = new Color32(255, 255, 255, 255);
		}

		if((flag & SkillPerformFlag.Blocked) != 0)
		{
			spriteRenderer.sprite = manager.findSpriteByName("block.png");
			textMesh.text = powerToString(action.Power, value, action.Effect);
			SoundManager.sharedManager.sfx.playSound(SoundLayers.BattleSfx , "battle_blocked" , 1.0f);
		}
		else if((flag & SkillPerformFlag.ResistedDamage) != 0)
		{
			if(action.SubType == Saga.Common.SkillSubTypes.Physical)
			{
				spriteRenderer.sprite = manager.findSpriteByName("resist-physical.png");
			}
			else
			{
				spriteRenderer.sprite = manager.findSpriteByName("resist-elemental.png");
			}
			textMesh.text = string.Empty;
		}
		else if((flag & SkillPerformFlag.ResistedEffect) != 0)
		{
			spriteRenderer.sprite = manager.findSpriteByName("no-proc.png");
			textMesh.text = string.Empty;

		}
		else if((flag & SkillPerformFlag.Missed) != 0)
		{
			spriteRenderer.sprite = manager.findSpriteByName("evade.png");
			textMesh.text = string.Empty;
		}
		else if(action.Stats == Saga.Common.SkillStats.EndHealth 
			&& (action.Effect == Saga.Common.SkillEffects.Increase || action.Effect == Saga.Common.SkillEffects.Restore))
		{
			spriteRenderer.sprite = manager.findSpriteByName("heal.png");
			textMesh.text = powerToString(action.Power, value, action.Effect);
		}
		else if(action.Stats == Saga.Common.SkillStats.Power
			&& (action.Effect == Saga.Common.SkillEffects.Increase || action.Effect == Saga.Common.SkillEffects.Restore))
		{
			spriteRenderer.sprite = manager.findSpriteByName("power-up.png");
			textMesh.text = powerToString(action.Power, value, action.Effect);
		}
		else if(action.Stats == Saga.Common.SkillStats.Power
			&& (action.Effect == Saga.Common.SkillEffects.Decrease || action.Effect == Saga.Common.SkillEffects.Instant))
		{
			spriteRenderer.sprite = manager.findSpriteByName("power-down.png");
			textMesh.text = powerToString(action.Power, value, action.Effect);
		}
		else if(action.Stats == Saga.Common.SkillStats.Cool
			&& (action.Effect == Saga.Common.SkillEffects.Increase || action.Effect == Saga.Common.SkillEffects.Restore))
		{
			spriteRenderer.sprite = manager.findSpriteByName("extra-cooldown.png");
			textMesh.text = powerToString(action.Power, value, action.Effect);
		}
		else if(action.Duration == Saga.Common.Duration.Dead)
		{
			// Actions with Duration.Dead that reach this point show neither icon nor number.
			spriteRenderer.sprite = null;
			textMesh.text = string.Empty;
		}
		else
		{
			spriteRenderer.sprite = null;
			textMesh.text = powerToString(action.Power, value, action.Effect);
		}
		// Restarts the fade and starts the object at zero scale; FixedUpdate never changes the
		// scale.
		elapsed = 0.0f;
		transform.localScale = Vector3.zero;
	}

	void FixedUpdate()
	{
		// ratio runs from 0 to 1, and sin(ratio*pi) rises to 1 at the midpoint and falls back to
		// 0. With time 1.0 the alpha peaks at 255 after 0.5 seconds.
		float ratio = Mathf.Clamp01(elapsed / time);
		float deg = Mathf.Sin(ratio * Mathf.PI);
		Color32 c = (Color32)textMesh.color;
		c.a = (byte)Mathf.RoundToInt(255.0f * deg);
		textMesh.color = c;
		// The sprite tint is forced to white with the fading alpha, and is left alone when no icon
		// was chosen.
		if(spriteRenderer.sprite != null)
		{
			spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, deg);
		}

		elapsed += Time.fixedDeltaTime; 
		// Once past time the object deactivates itself, and elapsed resets so a later activation
		// starts a fresh fade.
		if(elapsed > time)
		{
			elapsed = 0.0f;
			gameObject.SetActive(false);
		}
	}
}
