// A squad unit on which the potion popup uses a potion.
public interface IUnitUsePotion
{
	void UsePotion(string trail);
	void RefreshUI();
}
