/*
 * Sets a URL with its target string, or clears them with Clear.
 */
namespace Prividex.Code.Common.Abstractions.OpenUrlWorkaround
{
    public interface IOpenUrlButtonWorkaround
    {
        void SetUrl( string url, string target );
        void Clear();
    }
}
