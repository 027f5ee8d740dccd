using VelroLix.FlashRewrittenClassStructure.io;
using VelroLix.FlashRewrittenClassStructure.loader;
using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.net;
using FlashSubstitutes;

namespace VelroLix.FlashRewrittenClassStructure.net
{
    /**
     * Class to start script
     */
    public class ScriptLauncher : FlashEventDispatcher
	{
		/// <summary>
		/// Name of the event sent when a script reports an error.
		/// </summary>
		public const string EventScriptReturnError = "eventScriptReturnError";

		// static members
		private static ScriptLauncher __instance;
		private static bool __allowInstantiation;

		// constructor
		public ScriptLauncher()
        {
			// Direct construction only logs an error and still creates a second instance; it does
			// not prevent it.
			if (!__allowInstantiation) TMLogger.instance.error("ScriptLauncher is singleton");
        }
        // ENDOF constructor
        public static ScriptLauncher instance
        {
            get
            {
                // Lazy creation has no locking, so it is only single-instance when reached from
                // one thread.
                if(__instance == null) {
                    // The flag is raised only around this constructor call, so the singleton check
                    // passes.
                    __allowInstantiation = true;
                    __instance = new ScriptLauncher();
                    __allowInstantiation = false;
                }
                return __instance;
            }
        }
    }
    // ENDOF class
}
