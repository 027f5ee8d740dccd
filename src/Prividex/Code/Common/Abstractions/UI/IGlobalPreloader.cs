/*
 * Marks loading start and end, unblocks and resets, or hides the preloader.
 */
namespace Prividex.Code.Common.Abstractions.UI
{
    public interface IGlobalPreloader
    {
        void LoadBegin();
        void LoadEnd();
        void UnblockAndReset();
        void SetHiddenMode( bool hide );
    }
}
