/*
 * A lazily loaded singleton: the first Instance access instantiates the blacksmith_craft_anim
 * resource under the overAll camera object, inactive, and Destroy removes it so the next access
 * loads a fresh copy.
 */
using UnityEngine;

public class BlacksmithCraftAnimation : MonoBehaviour
{
	public SkeletonAnimation spine_anim;
	static BlacksmithCraftAnimation instance;

	public static BlacksmithCraftAnimation Instance { 
		get { 
			if(instance == null) {
				instance = (Instantiate(Resources.Load("blacksmith_craft_anim")) as GameObject).GetComponent<BlacksmithCraftAnimation>();
				instance.transform.parent = CameraManager.self.overAll.transform;
				instance.transform.localPosition = Vector3.zero;
				instance.gameObject.SetActive(false);
			}
			return instance;
		}
	}

	public static void Destroy() {
		if(instance != null) {
			Destroy(instance.gameObject);
			instance = null;
		}
	}
}
