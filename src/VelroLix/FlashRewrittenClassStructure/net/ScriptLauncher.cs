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

        /// <summary>
        /// Loads a script: its params go as a form (POST) or in the query (GET); onComplete gets the answer's text. An
        /// XML answer whose root names an error (other than "0") is dispatched as EventScriptReturnError with it
        /// instead, unless the answer is plain text (isText, an HTML page); a failed load calls onError.
        /// </summary>
        public LoaderEnhancer launch(string url, FlashObject @params, FlashFunction onComplete, FlashFunction onError, FlashURLRequest.Method method = FlashURLRequest.Method.Post, bool isText = false)
        {
            var request = new FlashURLRequest(url) { method = method, data = @params };
            if (method == FlashURLRequest.Method.Get && @params != null)
                request.url += (url.Contains("?") ? "&" : "?") + string.Join("&", System.Linq.Enumerable.Select(@params.Keys, key => System.Uri.EscapeDataString(key.ToString()) + "=" + System.Uri.EscapeDataString(System.Convert.ToString(@params[key]))));
            var urlLoader = new FlashURLLoader();
            urlLoader.addEventListener(FlashEvent.Complete, e =>
            {
                var text = (string)urlLoader.data;
                var error = isText ? null : scriptError(text);
                if (error != null) dispatchEvent(new FlashEvent(EventScriptReturnError, true, false, error));
                else onComplete?.Invoke(text);
            });
            urlLoader.IoError += e => onError?.Invoke();
            urlLoader.Load(request);
            return new LoaderEnhancer(urlLoader);
        }

        private static string scriptError(string text)
        {
            try
            {
                var error = System.Xml.Linq.XDocument.Parse(text).Root?.Attribute("error")?.Value;
                return string.IsNullOrEmpty(error) || error == "0" ? null : error;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
    // ENDOF class
}
