/*
 * Connection states. NotConnected equals Disconnected, both zero, so either name tests the same
 * value.
 */
namespace Prividex.Code.Common.Interfaces {
    public enum ClientConnectionState {
        Disconnected,
        Connecting,
        Connected,
        NotConnected = Disconnected
    }
}
