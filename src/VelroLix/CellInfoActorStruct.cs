
/*
 * Immutable snapshot of one actor's id, level, name and race, all set together by the constructor.
 */
namespace VelroLix
{
	public struct CellInfoActorStruct
	{
		public readonly int Id;
		public readonly int Level;
		public readonly string Name;
		public readonly ActorRace Race;

		public CellInfoActorStruct(int id, int level, string name, ActorRace race)
		{
			Id = id;
			Level = level;
			Name = name;
			Race = race;
		}
	}
}
