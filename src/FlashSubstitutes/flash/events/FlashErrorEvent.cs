/*
 * A text event with the error type name and an ErrorID that has a private setter and no assignment
 * here, so it reads 0.
 */
namespace FlashSubstitutes.flash.events
{
    public class FlashErrorEvent : FlashTextEvent
    {
        public const string Error = "error";

        public int ErrorID { get; private set; }

        public FlashErrorEvent(string type, bool bubbles = true, bool cancelable = false, string text = "") : base(type, bubbles, cancelable, text)
        {
        }
    }
}
