/*
 * String constants naming client events; each value is the upper-case, underscore-separated form
 * of its member name.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
public class EventName {
	public const string CeMapUpdate = "CE_MAP_UPDATE";
	
	public const string CeStatus = "CE_STATUS";
	
	public const string CeReload = "CE_RELOAD";
	
	public const string CeReconnect = "CE_RECONNECT";
	
	public const string CeOnMove = "CE_ON_MOVE";
}
}
