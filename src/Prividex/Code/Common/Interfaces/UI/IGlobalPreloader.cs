/*
 * Global preloader control: marks a load beginning and ending, unblocks and resets, and switches
 * hidden mode.
 */
namespace Prividex.Code.Common.Interfaces.UI
{
    public interface IGlobalPreloader
    {
        void LoadBegin();
        
        void LoadEnd();
        
        void UnblockAndReset();

        void SetHiddenMode(bool hide);
    }
}
