namespace Prividex.Code.Abstractions.GameStates
{
	/// <summary>
	/// Values are explicit, so new screens go at the end; renumbering would change any stored or
	/// compared numeric value.
	/// </summary>
	public enum GameStates
	{
		/// <summary>
		/// This state denotes the initial state when no state was retrieved yet.
		/// </summary>
		Unset = 0,

		/// <summary>
		/// This state denotes that there's some state in the game, but we don't recognize it.
		/// More explicitly, there are two kinds of things we don't recognize:
		/// 1) Stuff we haven't seen before.
		/// 2) Stuff we've NEVER intend to explicitly recognize.
		/// </summary>		
		Unrecognized = 1,

		/// <summary>
		/// Every value from here on names one recognized screen or mode of the client.
		/// </summary>
		Location = 2,
		Battle = 3,
		Graveyard = 4,
		Tavern = 5,
		Shop = 6,
		Trade = 7,
		Junkman = 8,
		Bank = 9,
		TownHall = 10,
		Auction = 11,
		IslandBuilder = 12,
		Smithy = 13,
		CustomDrilling = 14,
		Colosseum = 15,
		Tower = 16,
		DarkVaults = 17,
		SlotsAndDailyBonuses = 18,
		Training = 19,
		LuckyWheel = 20,
		BattleChaos = 21,
	}
}
