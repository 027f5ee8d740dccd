/*
 * Contract for overriding the target frame rate and the VSync count separately, each with its own
 * cancel call and a flag for whether it is overridden.
 */
namespace Prividex.Code.Modules.FrameRate.Abstractions
{
    public interface IFrameRateController
    {
        public void OverrideTargetFrameRate(int newTargetFrameRate);
        public void CancelTargetFrameRateOverride();
        public bool IsFrameRateOverridden { get; }

        // VSync
        public void OverrideVSyncCount(int newVSyncCount);
        public void CancelVSyncCountOverride();
        public bool IsVSyncOverridden { get; }
    }
}
