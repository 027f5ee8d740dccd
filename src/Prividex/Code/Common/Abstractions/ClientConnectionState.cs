/*
 * Three connection states, from Disconnected (0) through Connecting (1) to Connected (2).
 */
namespace Prividex.Code.Common.Abstractions
{
    public enum ClientConnectionState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2
    }
}
