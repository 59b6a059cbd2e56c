/*
 * Spins its transform each frame by eulerSpeed degrees per second of scaled time.
 */
using UnityEngine;

namespace AE{
public class TweenRotate:UnityEngine.MonoBehaviour {
	public Vector3 eulerSpeed;

	Transform trans;
	void Awake() {
		trans = transform;
	}

	void Update() {
		trans.Rotate(eulerSpeed * Time.deltaTime);
	}
}

} //ns
