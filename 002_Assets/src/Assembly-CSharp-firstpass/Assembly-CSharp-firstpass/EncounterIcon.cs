/// The sprites that cover the tiles of a quest floor before they are explored (QuestEncounterUI).
/// Together the covers draw one frame over the grid: corners, borders and the inner part; the right column
/// shows the left one mirrored, and inner tiles are mirrored every other column so that neighbours differ.
public class EncounterIcon
{
	public class Encounter
	{
		public string icon;
		public bool flipped;

		public Encounter() { }

		public Encounter(string icon, bool flipped)
		{
			this.icon = icon;
			this.flipped = flipped;
		}
	}

	public Encounter Get4x4Icon(int x, int y) { return Get(4, 4, x, y); }
	public Encounter Get4x5Icon(int x, int y) { return Get(4, 5, x, y); }
	public Encounter Get5x4Icon(int x, int y) { return Get(5, 4, x, y); }
	public Encounter Get5x5Icon(int x, int y) { return Get(5, 5, x, y); }
	public Encounter Get5x6Icon(int x, int y) { return Get(5, 6, x, y); }

	Encounter Get(int width, int height, int x, int y)
	{
		string row = y == 0 ? "top" : y == height - 1 ? "bottom" : "middle";

		if (x == 0)
			return new Encounter("cover_" + row + "_side", false);
		if (x == width - 1)
			return new Encounter("cover_" + row + "_side", true);
		return new Encounter("cover_" + row + "_inner", x % 2 == 0);
	}
}
