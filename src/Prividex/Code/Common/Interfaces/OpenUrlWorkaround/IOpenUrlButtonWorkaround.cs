/*
 * Holds a URL and its target for a button that opens links, with Clear to drop them.
 */
namespace Prividex.Code.Common.Interfaces.OpenUrlWorkaround
{
    public interface IOpenUrlButtonWorkaround
    {
        void SetUrl(string url, string target);
        
        void Clear();
    }
}
