/*
 * Holds Facebook login permissions, a player id, and login success and failure events, all reached
 * through a static Instance.
 */
using UnityEngine;

public class FacebookComponent : MonoBehaviour {
	
	public string[] perms = new string[]{"public_profile", "email", "user_friends"};
	public string faceBookId = string.Empty;
	private static FacebookComponent _instance = null;
	public static FacebookComponent Instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogError("Loading facebook!");
				// The first access loads the FacebookComponent from a Resources asset named
				// _facebook and marks its object to survive scene loads. Later accesses return the
				// cached instance.
				_instance = (FacebookComponent)Resources.Load ("_facebook", typeof(FacebookComponent));
				GameObject.DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	//delegate
	public delegate void LoginSuccessDelegate(string id);
	public delegate void LoginFailedDelegate();

	//Event
	public event LoginSuccessDelegate LoginSuccessEvent;
	public event LoginFailedDelegate LoginFailedEvent;
	
	public static void LinkPlayerWithFacebook() {
	}
		
	public static void Logout()
	{
	}
	
	public void init(LoginSuccessDelegate successCallback, LoginFailedDelegate failedCallback)
	{
	}
	
	private void InitCallback()
	{
	}
}
