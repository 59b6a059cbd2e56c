/// <summary>
/// The store the game was installed from (R.GetStoreID): in-app purchases go through it.
/// </summary>
public enum StoreID
{
	None,
	Google,
	Apple,
	Amazon,
	Samsung,
	WindowsPhone,
}
