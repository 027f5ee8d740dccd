namespace VelroLix
{
	/// <summary>
	/// Stored as sbyte; None is 0 so it is the default.
	/// </summary>
	[System.Serializable]
	public enum ActorRace : sbyte
	{
		None = 0,
		Dwarf = 1,
		Human = 2,
		Mob = 3,
		MobDwarf = 4,
		MobHuman = 5
	}
}
