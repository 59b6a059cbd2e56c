using System;

/// <summary>
/// What the loading panel (UILoadPanel) shows; the parts combine.
/// </summary>
[Flags]
public enum SceneLoadShowType
{
	// nothing asked (IScene.overrideShowType: no override)
	Undefined = 0,
	// no dark overlay behind the panel
	Transparent = 1,
	// no fade in: the panel is there at once, and the change of scene does not wait for the fade
	ShowImmediate = 2,
	// a hint of the lore (UILoadPanelItemInfo)
	Lore = 4,
	FiniteProgressBar = 8,
	ContinuousProgressBar = 16,
	Logo = 32,
	Version = 64,
}
