/*
 * An error event with the I/O error type name; the constructor's text goes to the inherited Text,
 * not to the separate lowercase text field.
 */
namespace FlashSubstitutes.flash.events
{
    public class FlashIOErrorEvent : FlashErrorEvent
    {
        public const string IoError = "ioError";

        public string text;
        public object currentTarget;

        public FlashIOErrorEvent(string type, bool bubbles = true, bool cancelable = false, string text = "") : base(type, bubbles, cancelable, text)
        {
        }
    }
}
