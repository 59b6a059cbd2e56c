using UnityEngine;
using UnityEngine.EventSystems;

// Gives the scene's uGUI event system to code that switches UI input off and on (battle start, unit info).
[RequireComponent(typeof(EventSystem))]
public class EventSystemHelper : MonoBehaviour {

	public static EventSystemHelper Instance { get; private set; }

	public EventSystem eventSystem { get; private set; }

	void Awake() {
		Instance = this;
		eventSystem = GetComponent<EventSystem>();
	}

	void OnDestroy() {
		if (Instance == this)
			Instance = null;
	}
}
