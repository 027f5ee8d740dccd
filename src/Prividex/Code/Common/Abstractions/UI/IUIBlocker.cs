/*
 * Blocks or unblocks the user interface through a pair of calls.
 */
namespace Prividex.Code.Common.Abstractions.UI
{
    public interface IUIBlocker
    {
        void BlockUI();
        void UnblockUI();
    }
}
