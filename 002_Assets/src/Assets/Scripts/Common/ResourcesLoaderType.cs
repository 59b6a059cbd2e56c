/// <summary>
/// The kinds of assets the game loads by name; each kind comes in its own asset bundle (see AssetBundleHolder).
/// </summary>
public enum ResourcesLoaderType
{
	Audio,
	CharactersFullIcon,
	TempleIcons,
	ThumbCharacters,
	ThumbMonsters,
	Monsters,
	BattleGrounds,
	SpriteManagers,
	LoadablePrefabs,
}
