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
		MobHuman = 5,
		// The other names 007's map client gives the races (the players' two, the neutral mobs and each race's mobs).
		Player = Human,
		Camper = Human,
		Man = Human,
		Big = Human,
		Monster = Dwarf,
		Elf = Dwarf,
		Neutral = Mob,
		Rogue = MobHuman,
		Boss = MobHuman,
		Npc = MobHuman,
		Bandit = MobDwarf,
		NPC = MobDwarf,
		PKillerNpc = MobDwarf,
	}
}
