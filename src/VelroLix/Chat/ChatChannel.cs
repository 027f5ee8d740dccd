using System;

namespace VelroLix.Chat
{
    /// <summary>
    /// The chat's channels as flags: a settings filter holds several; the poll listens to the first six (63).
    /// </summary>
    [Flags]
    public enum ChatChannel
    {
        Nothing = 0,
        Common = 1,
        Trade = 2,
        Clan = 4,
        Private = 8,
        Race = 16,
        System = 32,
        Logs = 64,
        LocationRace = 128,
    }
}
