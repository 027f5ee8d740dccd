/*
 * Base event: a type string, bubbles and cancelable flags and an optional payload object, which
 * FlashEventDispatcher routes by matching EventType against registered type strings. The constants
 * are the type strings callers pass in, and subclasses add their own. The two flags are static, so
 * all events share them rather than each holding its own.
 */
namespace FlashSubstitutes.flash.events
{
    public class FlashEvent
    {
        public const string Activate = "activate";
        public const string Added = "added";
        public const string AddedToStage = "addedToStage";
        public const string BrowserZoomChange = "browserZoomChange";
        public const string Cancel = "cancel";
        public const string Change = "change";
        public const string ChannelMessage = "channelMessage";
        public const string ChannelState = "channelState";
        public const string Clear = "clear";
        public const string Close = "close";
        public const string Closing = "closing";
        /// <summary>
        /// Matching in FlashEventDispatcher is an exact, case-sensitive string comparison, so this
        /// capitalised value reaches only listeners registered with this constant or the identical
        /// spelling, not with "complete".
        /// </summary>
        public const string Complete = "Complete";
        public const string Connect = "connect";
        public const string Context3DCreate = "context3DCreate";
        public const string Copy = "copy";
        public const string Cut = "cut";
        public const string Deactivate = "deactivate";
        public const string Displaying = "displaying";
        public const string EnterFrame = "enterFrame";
        public const string ExitFrame = "exitFrame";
        public const string Exiting = "exiting";
        public const string FrameConstructed = "frameConstructed";
        public const string FrameLabel = "frameLabel";
        public const string FullScreen = "fullScreen";
        public const string HtmlBoundsChange = "htmlBoundsChange";
        public const string HtmlDOMInitialize = "htmlDOMInitialize";
        public const string HtmlRender = "htmlRender";
        public const string Id3 = "id3";
        public const string Init = "init";
        public const string LocationChange = "locationChange";
        public const string MouseLeave = "mouseLeave";
        public const string NetworkChange = "networkChange";
        public const string Open = "open";
        public const string Paste = "paste";
        public const string Preparing = "preparing";
        public const string Removed = "removed";
        public const string RemovedFromStage = "removedFromStage";
        public const string Render = "render";
        public const string Resize = "resize";
        public const string Scroll = "scroll";
        public const string Select = "select";
        public const string SelectAll = "selectAll";
        public const string SoundComplete = "soundComplete";
        public const string StandardErrorClose = "standardErrorClose";
        public const string StandardInputClose = "standardInputClose";
        public const string StandardOutputClose = "standardOutputClose";
        public const string Suspend = "suspend";
        public const string TabChildrenChange = "tabChildrenChange";
        public const string TabEnabledChange = "tabEnabledChange";
        public const string TabIndexChange = "tabIndexChange";
        public const string TextInteractionModeChange = "textInteractionModeChange";
        public const string TextureReady = "textureReady";
        public const string Unload = "unload";
        public const string UserIdle = "userIdle";
        public const string UserPresent = "userPresent";
        public const string VideoFrame = "videoFrame";
        public const string WorkerState = "workerState";

        /// <summary>
        /// Set only by the four-argument constructor; the parameterless one leaves it null.
        /// </summary>
        protected string _eventType;

        public string EventType
        {
            get
            {
                return _eventType;
            }
        }

        /// <summary>
        /// Static: each call of the four-argument constructor, from any event or subclass,
        /// overwrites both flags for all events, so reading them gives the values of the most
        /// recently constructed event.
        /// </summary>
        protected  static bool _bubbles { get; private set; }
        protected  static bool _cancelable { get; private set; }

        /// <summary>
        /// Any payload object; only the four-argument constructor sets it.
        /// </summary>
        public object Parameter { get; private set; }

        /// <summary>
        /// Leaves the type null; passing such an event to FlashEventDispatcher.dispatchEvent makes
        /// its dictionary lookup throw ArgumentNullException.
        /// </summary>
        public FlashEvent()
        {
        }

        public FlashEvent(string type, bool bubbles = true, bool cancelable = false, object parameter = null)
        {
            _eventType = type;
            _bubbles = bubbles;
            _cancelable = cancelable;
            Parameter = parameter;
        }

        /// <summary>
        /// Copies the type and the payload reference, so both events share one payload object, and
        /// passes the current static flags back through the constructor, which writes them again.
        /// The result is always a plain FlashEvent, because no subclass shown here overrides this,
        /// so Text and other subclass data are dropped.
        /// </summary>
        public virtual FlashEvent clone()
        {
            return new FlashEvent(_eventType, _bubbles, _cancelable, Parameter);
        }
    }
}
