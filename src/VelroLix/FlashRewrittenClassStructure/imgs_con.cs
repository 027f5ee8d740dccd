namespace VelroLix.FlashRewrittenClassStructure
{
    using FlashSubstitutes;
    using FlashSubstitutes.flash.display;
    using FlashSubstitutes.flash.utils;
    
    // Converted from Flash ActionScript
public sealed class imgs_con {
	
	/// <summary>
	/// Fixed numeric ids exposed as constants.
	/// </summary>
	public const int Act1SpellRr = 504;
	public const int Act3Crop = 506;
	
	private Iapp_conf Cfg;
	private FlashObject img_cache;
	private FlashObject IMGS;
	
	/// <summary>
	/// Both caches start empty on construction. Cfg is stored as given.
	/// </summary>
	public imgs_con(Iapp_conf _Cfg) {
		
		// aplication configuration
		Cfg = _Cfg;
		
		// display cache
		img_cache = new FlashObject();
		
		// cache
		IMGS = new FlashObject();
	}

	/// <summary>
	/// Drops both caches and the configuration.
	/// </summary>
	public void destroy() {
		img_cache = null;
		IMGS = null;
		Cfg = null;
	}
}
}
