/*
 * Shows a simple hint from a model or from a rich text string, and closes the current hint.
 */
namespace Prividex.Code.Common.Interfaces.UI.Hints
{
    public interface ISimpleHintManager
    {
        void ShowHint(ISimpleHintModel model);
        
        void ShowHint(string richText);

        void CloseHint();
    }
}
