/*
 * Parameterless delegate that returns a string, producing text on demand.
 */
namespace Prividex.Code.Common.Interfaces.CopyToClipboardWorkaround {
    public delegate string TextGetter();
}
