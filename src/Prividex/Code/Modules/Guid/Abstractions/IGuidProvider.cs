/*
 * Declares a contract for any provider that returns a System.Guid value.
 */
namespace Prividex.Code.Modules.Guid.Abstractions
{
    public interface IGuidProvider
    {
        System.Guid GetRuntimeWideGuid();
    }
}
