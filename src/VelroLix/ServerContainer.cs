/*
 * Serializable container types bound to the IServerDataProvider and ISocketServer interfaces
 * through IUnifiedContainer.
 */
using com.rensavik.Unity.Convergence.Abstractions;

namespace VelroLix
{
	[System.Serializable]
	public class ServerDataProviderContainer : IUnifiedContainer<IServerDataProvider>
	{
	}
	
	[System.Serializable]
	public class SocketServerContainer : IUnifiedContainer<ISocketServer>
	{
	}
}
