using System;
using UnityEngine;
using Saga.Security;

/// <summary>
/// Who plays on this device: the account (user id, name and password), the id the server knows the player by, and
/// the player's settings. They are kept in PlayerPrefs: Load reads them, Save writes them.
/// </summary>
public class PlayerInfo
{
	public static readonly PlayerInfo sharedInstance = new PlayerInfo();

	const string KEY_USER_ID = "player_info_user_id";
	const string KEY_USER_NAME = "player_info_user_name";
	const string KEY_USER_PASS = "player_info_user_pass";
	const string KEY_PLAYER_ID = "player_info_player_id";
	const string KEY_AUTO_FIGHT = "player_info_auto_fight";
	const string KEY_AUTO_SKIP = "player_info_auto_skip";
	const string KEY_BATTLE_SPEED = "player_info_battle_speed";

	/// <summary>the player's battle settings</summary>
	public class Settings
	{
		public bool autoFight = false;
		public bool autoSkip = false;
		public float battleSpeed = 1f;	// Time.timeScale in battle
	}

	/// <summary>what the client knows of the server it plays on</summary>
	public class ClientInfo
	{
		public ServerInfo serverInfo { get; private set; }

		public void setServerInfo(ServerInfo info)
		{
			serverInfo = info;
		}
	}

	public SafeString userId;
	public SafeString userName;
	public SafeString userPass;

	string _playerId = string.Empty;
	/// <summary>the server's id of the player ("" when there is none yet); requests carry it as it is</summary>
	public string playerId
	{
		get { return _playerId; }
		set { _playerId = value ?? string.Empty; }
	}

	public Settings settings = new Settings();
	public ClientInfo clientInfo = new ClientInfo();

	PlayerInfo()
	{
		Load();
	}

	public string BuildVersion
	{
		get { return Application.version; }
	}

	/// <summary>the name a new user starts with</summary>
	public string deviceName
	{
		get { return SystemInfo.deviceName; }
	}

	/// <summary>the server's clock (the server keeps time in UTC)</summary>
	public static DateTime GetServerTime()
	{
		return DateTime.UtcNow;
	}

	public bool isUserInfoValid()
	{
		return userName.IsValid() && userPass.IsValid();
	}

	public float getTimeScale()
	{
		return settings.battleSpeed;
	}

	public void Load()
	{
		userId = PlayerPrefs.GetString(KEY_USER_ID, string.Empty);
		userName = PlayerPrefs.GetString(KEY_USER_NAME, string.Empty);
		userPass = PlayerPrefs.GetString(KEY_USER_PASS, string.Empty);
		playerId = PlayerPrefs.GetString(KEY_PLAYER_ID, string.Empty);

		settings.autoFight = PlayerPrefs.GetInt(KEY_AUTO_FIGHT, 0) != 0;
		settings.autoSkip = PlayerPrefs.GetInt(KEY_AUTO_SKIP, 0) != 0;
		settings.battleSpeed = PlayerPrefs.GetFloat(KEY_BATTLE_SPEED, 1f);
	}

	public void Save()
	{
		PlayerPrefs.SetString(KEY_USER_ID, userId);
		PlayerPrefs.SetString(KEY_USER_NAME, userName);
		PlayerPrefs.SetString(KEY_USER_PASS, userPass);
		PlayerPrefs.SetString(KEY_PLAYER_ID, playerId);

		PlayerPrefs.SetInt(KEY_AUTO_FIGHT, settings.autoFight ? 1 : 0);
		PlayerPrefs.SetInt(KEY_AUTO_SKIP, settings.autoSkip ? 1 : 0);
		PlayerPrefs.SetFloat(KEY_BATTLE_SPEED, settings.battleSpeed);
		PlayerPrefs.Save();
	}

	/// <summary>forgets the account and the player (logout)</summary>
	public void Clear()
	{
		userId = string.Empty;
		userName = string.Empty;
		userPass = string.Empty;
		playerId = string.Empty;
		Save();
	}

	/// <summary>forgets the account, the player and the settings</summary>
	public void Reset()
	{
		settings = new Settings();
		Clear();
	}
}
