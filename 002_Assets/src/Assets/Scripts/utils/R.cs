/*
 * Shared static access point for lookup helpers (rarity, class, race, level-up state, encounter
 * icons), unit conversion constants and app-wide settings. Sound, music and login mode are not
 * held in fields here; they read and write UserPrefs keys on every access. InputEnabled keeps a
 * local flag in step with tk2dUIManager's input switch. Other properties report network
 * reachability and choose a store id from the running platform.
 */
using AE;

public static class R
{
	public static readonly ItemRarity RarityString = new ItemRarity();
	/// <summary>
	/// The two coefficients are reciprocals: 25 pixels make one unit, and 0.04 × 25 = 1.
	/// </summary>
	public static readonly float pixelToUnitCoef = 0.04f;
	public static readonly float unitToPixelCoef = 25f;
	public static readonly EncounterIcon encIcons = new EncounterIcon();
	public static readonly UnitClass UnitClassLocString = new UnitClass();
	public static readonly UnitRace UnitRaceLocString = new UnitRace();
	public static readonly UnitLevelUpStateString unitLevelUpStateString = new UnitLevelUpStateString();
	
	public static BattleResult lastBattleResult = null;
	
	public static readonly string defaultLangDate = "1970-01-01T03:00:00.000Z";
	public static long timeMilisSinceEnterLoginScene = 0;
	
	/// <summary>
	/// Backing flag for InputEnabled; it is written only through that setter, so it matches what
	/// was last sent to tk2dUIManager.
	/// </summary>
	private static bool input = true;
	public static string[] essence_ids = {
		"itm_ess_01_fire",
		"itm_ess_02_wind",
		"itm_ess_03_ice" ,
		"itm_ess_04_stone",
		"itm_ess_05_spirit",
	};
	
	public static bool InputEnabled
	{
		get{return input;}
		set
		{
			input = value;
			tk2dUIManager.Instance.InputEnabled = value;
		}
	}
	
	public static bool Sfx
	{
		get{return UserPrefs.GetBoolWithKey(UserPrefsKey.key_sfx);}
		set{UserPrefs.SetBoolWithKey(UserPrefsKey.key_sfx, value);}
	}
	
	public static bool Music
	{
		get{return UserPrefs.GetBoolWithKey(UserPrefsKey.key_music);}
		set{UserPrefs.SetBoolWithKey(UserPrefsKey.key_music, value);}
	}
	
	/// <summary>
	/// True only for the NetVerified status; every other verifier state counts as offline.
	/// </summary>
	public static bool HasInternet
	{
		get
		{
			return InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
		}
	}
	
	/// <summary>
	/// Platforms other than the three listed, including the editor, return StoreID.None.
	/// </summary>
	public static StoreID GetStoreID
	{
		get
		{
			switch (UnityEngine.Application.platform) {
				case UnityEngine.RuntimePlatform.Android:
					return StoreID.Google;
				case UnityEngine.RuntimePlatform.IPhonePlayer:
					return StoreID.Apple;
				case UnityEngine.RuntimePlatform.WindowsPlayer:
					return StoreID.WindowsPhone;
				default:
					return StoreID.None;
			}
		}
	}
	
	/// <summary>
	/// Always sends the player to the "Map" scene with no data.
	/// </summary>
	public static void ExitLoginScene(out string sceneID, out object data)
	{
		data = null;
		sceneID = "Map";
	}
	
	/// <summary>
	/// Stored as an integer in UserPrefs, so the value survives restarts until it is written again.
	/// </summary>
	public static LoginMode LoggedIn
	{
		get{return (LoginMode)UserPrefs.GetIntByKey( UserPrefsKey.key_login_mode);}
		set{UserPrefs.SetIntWithKey(UserPrefsKey.key_login_mode, (int)value);}
	}
	
	
}
