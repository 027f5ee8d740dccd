/*
 * Defines a contract with one parameterless callback that returns nothing.
 */
namespace Prividex.Code.Abstractions.ApplicationPreloader
{
    public interface IApplicationLoadedHandler
    {
        void HandleApplicationLoaded();
    }
}
