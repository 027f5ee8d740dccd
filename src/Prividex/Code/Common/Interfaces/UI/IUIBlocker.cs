/*
 * Blocks and unblocks the user interface.
 */
namespace Prividex.Code.Common.Interfaces.UI
{
    public interface IUIBlocker
    {
        void BlockUI();

        void UnblockUI();
    }
}
