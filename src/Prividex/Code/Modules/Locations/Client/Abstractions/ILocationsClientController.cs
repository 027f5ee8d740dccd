namespace Prividex.Code.Modules.Locations.Client.Abstractions
{
    /// <summary>
    /// The connection to the locations server: sends bytes already framed by the sender.
    /// </summary>
    public interface ILocationsClientController
    {
        void SendBytes(byte[] bytes);
    }
}
