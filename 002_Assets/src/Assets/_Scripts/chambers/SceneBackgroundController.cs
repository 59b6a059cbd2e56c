using UnityEngine;

/// <summary>
/// The background of the map scene: it stands behind the screen (chamber) that is shown, and is hidden while none is.
/// </summary>
public class SceneBackgroundController : MonoBehaviour
{
	public static SceneBackgroundController self = null;

	// how far behind the chamber the background stands
	public float depth = 10f;

	void Awake()
	{
		self = this;
	}

	void OnDestroy()
	{
		if (self == this)
			self = null;
	}

	public void CalibratePosition()
	{
		// The chamber is looked up only when CurrentChamber is set. No current chamber, or no
		// chamber found for it, hides the background.
		Chamber chamber = Chamber.CurrentChamber == null ? null : Chamber.FindByType(Chamber.CurrentChamber);
		if (chamber == null)
		{
			gameObject.SetActive(false);
			return;
		}

		// With depth 10 and the chamber at z 0, the background goes to z 10.
		transform.position = chamber.transform.position + Vector3.forward * depth;
		gameObject.SetActive(true);
	}
}
