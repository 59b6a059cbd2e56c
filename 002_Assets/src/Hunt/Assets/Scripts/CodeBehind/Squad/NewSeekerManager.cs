using System.Collections.Generic;

/// <summary>
/// The units (seekers) the player received (hired, rewarded, bought) and has not seen in the tavern yet:
/// the fast menu shows their count. Leaving the tavern clears them.
/// </summary>
public class NewSeekerManager {
	static NewSeekerManager instance;
	public static NewSeekerManager Instance {
		get {
			if (instance == null)
				instance = new NewSeekerManager();
			return instance;
		}
	}

	readonly List<string> ids = new List<string>();

	public int ItemsCount { get { return ids.Count; } }

	public void AddSeekerIDs(params string[] newIds) {
		foreach (string id in newIds) {
			if (!string.IsNullOrEmpty(id) && !ids.Contains(id))
				ids.Add(id);
		}
	}

	public void Clear() {
		ids.Clear();
	}
}
