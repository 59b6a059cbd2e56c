/*
 * Spawns floating combat messages and picks each one's background type from the hit flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelMessages : MonoBehaviour
{
		public UISpawner spawner;

		/// <summary>
		/// Flags are checked in priority order: missed, evaded, critical, reflected, then a
		/// positive value as heal, else RAW. blocked is passed separately. Example: critical and
		/// reflected both true gives CRITICAL.
		/// </summary>
		public void addMessage(bool missed , bool evaded , bool critical , bool reflected , bool blocked, float value)
		{
				var item = spawner.spawn<UIPanelMessageItem> ();

				// Resets local position and scale so each spawned item starts centered at unit
				// size.
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;

				var type = UIPanelMessageItem.ImageBackType.RAW;

				if (missed) {
						type = UIPanelMessageItem.ImageBackType.MISS;
				} else if (evaded) {
						type = UIPanelMessageItem.ImageBackType.EVADE;
				} else if (critical) {
						type = UIPanelMessageItem.ImageBackType.CRITICAL;			
				} else if (reflected) {
						type = UIPanelMessageItem.ImageBackType.REFLECT;
				} else if (value > 0) { // Heal always greater than 0
						type = UIPanelMessageItem.ImageBackType.HEAL;
				} 

				item.show (type, blocked, value);
		}

		public void addMessageImmunity()
		{
				var item = spawner.spawn<UIPanelMessageItem> ();
			
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;

				var type = UIPanelMessageItem.ImageBackType.IMMUNE;
				                                                
				item.show (type, false, 0);

		}
}
