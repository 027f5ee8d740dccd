/*
 * Configures a copy button with a delegate that supplies the text to copy.
 */
namespace Prividex.Code.Common.Interfaces.CopyToClipboardWorkaround {
    public interface ICopyToClipboardButtonWorkaround {
        void Setup(TextGetter textGetter);
    }
}
