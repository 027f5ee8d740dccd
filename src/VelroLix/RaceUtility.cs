
/*
 * Decides whether a cell's race type lets an actor through. Common cells admit every race, Human
 * and Dwarf cells admit only the matching race, and any other cell type admits none.
 */
namespace VelroLix
{
	public static class RaceUtility
	{
		public static bool IsRaceWiseTraversableBy(this NewLocationGraph.Cell cell, ActorRace actorRace)
		{
			return IsRaceWiseTraversableBy(cell.Race, actorRace);
		}

		public static bool IsRaceWiseTraversableBy(this CellRaceType cellRaceType, ActorRace actorRace)
		{
			return cellRaceType == CellRaceType.Common ||
			       cellRaceType == CellRaceType.Human && actorRace == ActorRace.Human
			       || cellRaceType == CellRaceType.Dwarf && actorRace == ActorRace.Dwarf;
		}
	}
}
