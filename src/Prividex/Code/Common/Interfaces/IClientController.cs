/*
 * Sends a raw byte array through the client.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface IClientController {
        void SendBytes(byte[] bytes);
    }
}
