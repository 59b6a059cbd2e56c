/*
 * Holds a lava prefab reference; Awake and Update do nothing.
 */
using UnityEngine;

public class LavaAnim : MonoBehaviour {

	public GameObject lavaSample;
	
	void Awake () {
	
	}
	
	void Update () {
	
	}
}
