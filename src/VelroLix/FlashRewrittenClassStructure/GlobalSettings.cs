/*
 * Global switches and sizes shared by the client: test credentials, log-playback settings, field
 * and map dimensions, and a double-click delay. Values marked const are fixed at compile time,
 * while FieldHPixels, LogStart and the string fields are static and can be changed at runtime.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
public static class GlobalSettings {
	public static string TestUserEmail;
	
	public static string TestUserPassword;
	
	public const bool EmulateServer = false;
	
	public static string OuterPlaceForLocal;
	
	public const int FieldW = 13;
	
	public const int FieldH = 10;
	
	public const int FieldS = 130;
	
	public const int FieldWPixels = 1920;
	
	public static int FieldHPixels = 640;
	
	public const int MapAreaX = 0;
	
	public const int MapAreaY = 0;
	
	public static string LogNameForPlay;
	/// <summary>
	/// Play-log mode is on whenever LogNameForPlay is non-null.
	/// </summary>
	public static bool IsPlayLogMode
    {
		get { return LogNameForPlay != null; }
    }
	
	/// <summary>
	/// LogPlayer reads this as the default for its _startNumber.
	/// </summary>
	public static float LogStart;
	
	public const bool ZoomMode = false;
	
	public static string IsTestBuild;
	
	public const float DoubleClickDelay = 200f;
}
}
