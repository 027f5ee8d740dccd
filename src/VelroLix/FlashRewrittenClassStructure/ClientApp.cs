/*
 * Holds the client-wide event names, a location config, a logger and a facade, plus a static
 * instance field that this class itself does not assign.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
public class ClientApp {
	public const string EventLock = "eventLock";
	
	public const string EventUnlock = "eventUnlock";
	
	public const string EventDisconnect = "eventDisconnect";
	
	public const string EventReconnectDialogShow = "eventReconnectDialogShow";
	
	public VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig conf;
	
	public VelroLix.FlashRewrittenClassStructure.utils.ILogger cLog;
	
	public static ClientApp instance;
	
	public VelroLix.FlashRewrittenClassStructure.config.LocationClientFacade facade;
	
	// Functions
	public void Lock()
	{
	}
	
	internal void Clear()
	{
	}
}
}
