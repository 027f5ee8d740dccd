/*
 * Plain value holders for decoded map data: a MapCellInfo has coordinates, a status and its
 * clients, and each MapClientInfo holds the fields CommandDataParser reads per client, in the same
 * order as its constructor parameters.
 */
namespace VelroLix.FlashRewrittenClassStructure.net
{
	public class MapCellInfo
	{
		public byte X;

		public byte Y;

		public FlashSubstitutes.FlashVector<MapClientInfo> Clients;

		public MapCellStatus Status = MapCellStatus.Empty;
	}

	public class MapClientInfo
	{
		public const int StOverwrite = 0;

		public const int StAdd = 1;

		public const int StDelete = 2;

		public byte Status;

		public int Id;

		public string Name;

		public int Art;

		public byte Race;

		public byte Level;

		public byte Gender;

		public MapClientInfo(byte status, int id, string name, int art, byte race, byte level, byte gender)
		{
			Status = status;
			Id = id;
			Name = name;
			Art = art;
			Race = race;
			Level = level;
			Gender = gender;
		}
	}
}
