/*
 * Event dispatcher implementing ITMExternalInterface. Its constructor keeps the app context, a
 * JavaScriptManager held in a private per-object field named instance, and an external id.
 * WinBlank holds the "_blank" window target name.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
    using FlashSubstitutes.flash.events;
    using io;

    public partial class TMExternalInterface : FlashEventDispatcher, ITMExternalInterface
    {
        public const string WinBlank = "_blank";

        private TMAppContext _client;
        private JavaScriptManager instance;
        private string extId;

        public TMExternalInterface(TMAppContext client, JavaScriptManager instance, string extId) {
            this._client = client;
            this.instance = instance;
            this.extId = extId;

        }
    } 
} 
