// A slot that moves when it is dragged in a direction.
public interface IDragDirectionHandler
{
    void OnDraggedInDirection(DragDirection direction);
}
