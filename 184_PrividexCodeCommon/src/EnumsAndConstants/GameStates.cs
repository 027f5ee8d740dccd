namespace Prividex.Code.Common.EnumsAndConstants {
    /// <summary>
    /// Screen states of the game. Unset means no state yet, and Unrecognized is a state that could
    /// not be mapped.
    /// </summary>
    public enum GameStates {
        Unset,
        Unrecognized,
        Location,
        Battle,
        Graveyard,
        Tavern,
        Shop,
        Trade,
        Junkman,
        Bank,
        TownHall,
        Auction,
        IslandBuilder,
        Smithy,
        CustomDrilling,
        Colosseum,
        Tower,
        DarkVaults,
        SlotsAndDailyBonuses,
        Training,
        LuckyWheel,
        BattleChaos,
        Character,
        MainSquare,
        IncreaseStatsTrade,
        Cemetery,
        AutoTrade,
        Town,
        IslandScene,
        Guild,
        DoubleBattle,
        DespairRoad,
        WorldArena,
        SlotsGame,
        EvolutionTrainingBattle,
        LuckyWheels,
        Chaos,
        Unknown,
        None
    }
}
