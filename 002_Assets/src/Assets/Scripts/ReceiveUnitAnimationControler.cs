using System.Collections.Generic;
using UnityEngine;

/// Keeps the animations that present newly received units (ReceiveCharAnim, ReceiveSquadAnim) while they exist.
/// Chamber calls Destroy when the player leaves the screens that show them (Adventures, mercenaries): the animations
/// and the full size character art they hold go away, and are made again the next time they are needed.
public static class ReceiveUnitAnimationControler
{
	static List<MonoBehaviour> anims = new List<MonoBehaviour>();

	public static void Register(MonoBehaviour anim)
	{
		if (!anims.Contains(anim))
			anims.Add(anim);
	}

	public static void Unregister(MonoBehaviour anim)
	{
		anims.Remove(anim);
	}

	public static void Destroy()
	{
		for (int i = anims.Count - 1; i >= 0; i--)
		{
			if (anims[i] != null)
				Object.Destroy(anims[i].gameObject);
		}
		anims.Clear();
	}
}
