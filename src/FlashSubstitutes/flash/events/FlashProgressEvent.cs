/*
 * An event with progress-related type names and byte counts; it declares no constructor, so the
 * type stays null and both counts stay 0.
 */
namespace FlashSubstitutes.flash.events
{
    public class FlashProgressEvent : FlashEvent
    {
        public const string Progress = "progress";
        public const string SocketData = "socketData";
        public const string StandardErrorData = "standardErrorData";
        public const string StandardInputProgress = "standardInputProgress";
        public const string StandardOutputData = "standardOutputData";

        public int BytesLoaded { get; private set; }
        public int BytesTotal { get; private set; }
    }
}
