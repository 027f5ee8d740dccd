/*
 * An event carrying a read-only Text string; the constructor passes the type and flags to
 * FlashEvent with no payload.
 */
namespace FlashSubstitutes.flash.events
{
    public class FlashTextEvent : FlashEvent
    {
        public const string Link = "link";
        public const string TextInput = "textInput";

        public readonly string Text;

        public FlashTextEvent(string type, bool bubbles = true, bool cancelable = false, string text = "")
            : base(type, bubbles, cancelable)
        {
            Text = text;
        }
    }
}
