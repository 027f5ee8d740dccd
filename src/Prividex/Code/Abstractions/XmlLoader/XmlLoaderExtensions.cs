using System;
using System.Xml.Linq;

namespace Prividex.Code.Abstractions.XmlLoader
{
    /// <summary>
    /// The GET in the form the mail's providers call it (named <c>handler</c>; no caching).
    /// </summary>
    public static class XmlLoaderExtensions
    {
        public static void FetchAsync(this IXmlLoader loader, string url, Action<XDocument> handler, Action<string> errorHandler)
        {
            loader.FetchAsync(url, handler, errorHandler, false);
        }
    }
}
