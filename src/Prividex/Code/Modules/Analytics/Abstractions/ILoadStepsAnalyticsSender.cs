/*
 * Contract for reporting loading milestones to analytics, one enum value per call.
 */
using Prividex.Code.Common.Interfaces;

namespace Prividex.Code.Modules.Analytics.Abstractions
{
    public interface ILoadStepsAnalyticsSender : IMustReadyOnApplicationStart
    {
        void SendStep(LoadSteps loadStep);
    }

    /// <summary>
    /// The milestones a sender can report.
    /// </summary>
    public enum LoadSteps
    {
        FirstFromUnity,
        LocationLoadedFirstTime
    }
}
