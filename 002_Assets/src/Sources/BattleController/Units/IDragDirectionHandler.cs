// A slot that moves when it is dragged in a direction (BattleSlotUnit names it; nothing calls OnDraggedInDirection through it).
public interface IDragDirectionHandler
{
}
