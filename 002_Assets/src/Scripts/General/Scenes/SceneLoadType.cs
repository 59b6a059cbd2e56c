/// <summary>
/// When the loading panel of a scene shows, and when it goes (see IScene).
/// </summary>
public enum SceneLoadType
{
	// shown when the scene is left; goes once the next scene has done its first frame
	ShowOnExit,
	// shown when the scene starts and when it is left; goes when the scene is ready (IScene.setReady)
	ShowOnInitAndExit,
	// shown when the scene is left; the panel of the previous scene stays until the scene is ready (IScene.setReady)
	DontAutoHideOnInit,
}
