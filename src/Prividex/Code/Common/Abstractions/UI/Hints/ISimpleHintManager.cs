/*
 * Hint manager contract that shows a hint from a simple hint model or straight from a rich text
 * string, and closes it.
 */
namespace Prividex.Code.Common.Abstractions.UI.Hints
{
    public interface ISimpleHintManager
    {
        void ShowHint(ISimpleHintModel model);
        void ShowHint(string richText);
        void CloseHint();
    }
}
