/*
 * Declares a cache of byte resources keyed by URL and stored with a tag, whose lookups hand
 * results to callbacks instead of returning them.
 */
using System;

namespace Prividex.Code.Abstractions.WebCaching
{
    public interface IWebCache
    {
        void SaveResource(string url, string cacheTag, byte[] data);

        void GetCacheTag(string url, Action<string> cacheTagHandler);

        void LoadResource(string url, Action<byte[]> resourceHandler);

        void DeleteResource(string url);

        void DropCache();
    }
}
