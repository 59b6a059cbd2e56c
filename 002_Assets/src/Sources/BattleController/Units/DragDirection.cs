// The direction a unit was dragged in, to find the slot it moves to.
public enum DragDirection
{
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft,
    Left,
    TopLeft
}
