/// <summary>
/// How the player is signed in (R.LoggedIn keeps it in UserPrefs): with a device account only, or logged in to an account.
/// </summary>
public enum LoginMode
{
	None = 0,
	Login = 1,
}
