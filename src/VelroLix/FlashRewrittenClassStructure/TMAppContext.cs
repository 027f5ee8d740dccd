/*
 * Bundles the language, popup layer, logger and resource manager into one event-dispatching
 * context object. The constructor takes them in that order and stores them in readonly fields that
 * have no setters. Each property therefore returns the same object for the whole life of the
 * context.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
    using FlashSubstitutes.flash.events;
    using VelroLix.FlashRewrittenClassStructure.popup;
    using VelroLix.FlashRewrittenClassStructure.utils;

    // Converted from Flash ActionScript
    public class TMAppContext : FlashEventDispatcher 
    {
        private readonly Language _language;
        private readonly ITMPopupLayer _popupLayer;
        private readonly ILogger _logger;
        private readonly ITMResourceManager _resourceManager;

        public Language language
        {
            get { return _language; }
        }
        public ITMPopupLayer popupLayer
        {
            get { return _popupLayer; }
        }

        public ILogger logger
        {
            get { return _logger; }
        }

        public ITMResourceManager resourceManager
        {
            get { return _resourceManager; }
        }

        /// <summary>
        /// Arguments are stored as given without null checks, so a null passed here only shows up
        /// later as a null from the matching property.
        /// </summary>
        public TMAppContext(Language language, ITMPopupLayer pm, ILogger logger, ITMResourceManager resourceManager) {
            _language = language;
            _popupLayer = pm;
            _logger = logger;
            _resourceManager = resourceManager;
        }
    } 
} 
