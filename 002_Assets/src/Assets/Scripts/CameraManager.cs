using UnityEngine;

// The scene's cameras that full-screen animations and popups are put under: overAll (above everything) and popups.
public class CameraManager : MonoBehaviour
{
	public static CameraManager self;

	public Camera overAll;
	public Camera popups;

	void Awake()
	{
		self = this;
	}

	void OnDestroy()
	{
		if (self == this)
			self = null;
	}
}
