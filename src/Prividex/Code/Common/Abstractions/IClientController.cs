/*
 * Takes a raw byte array to send over the client connection.
 */
namespace Prividex.Code.Common.Abstractions
{
    public interface IClientController
    {
		void SendBytes(byte[] bytes);
    }
}
