/*
 * Gives the statics host url and inherits the IReady readiness contract.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface IStaticsHostUrlProvider : IReady {
        string GetStaticsHostUrl();
    }
}
