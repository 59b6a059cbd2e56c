// How deep an image of a UIPack lies (background to near) and where it is placed on the screen.
public enum DepthType
{
	Background,
	Far,
	Middle,
	Near
}

public enum PositioningType
{
	None,
	Stretch,
	Bottom,
	Left,
	Right
}

// The texture quality a UIPack was built for.
public enum PackQuality
{
}
