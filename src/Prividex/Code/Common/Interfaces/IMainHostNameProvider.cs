/*
 * Must be ready at application start, and then gives the main host url.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface IMainHostNameProvider : IMustReadyOnApplicationStart {
        string GetMainHostUrl();
    }
}
