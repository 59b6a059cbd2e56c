/*
 * Each frame, sets the fog camera's orthographic size to this camera's size minus orthoDiffSize.
 */
using UnityEngine;

public class MapFOWCameraSizer : MonoBehaviour {

	public Camera cameraFog;
	private Camera cam;

	public float orthoDiffSize = 1f;

	void Start()
	{
		cam = GetComponent<Camera>();
	}

	void Update()
	{
		var size = cam.orthographicSize;

		if (cameraFog.orthographicSize + orthoDiffSize != size)
			cameraFog.orthographicSize = size - orthoDiffSize;
	}
}
