// A slot that is charged by holding a touch on it (BattleSlotUnit names it; nothing calls its charge methods through it).
public interface IChargeHandler
{
}
