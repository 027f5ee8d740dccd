/*
 * Caches HTTP responses on disk, keyed by URL, so that a later request can revalidate them with an
 * ETag. Every MyUnityWebRequest constructor installs a MyDownloadHandler. If FileCache holds both
 * an ETag file and a data file for the URL, the request loads the cached bytes and sends
 * If-None-Match. When the handler signals completion, a 200 response with an ETag header is
 * written back through FileCache. A 304 response puts the cached bytes into the handler, so
 * callers read them as if they had been downloaded. On WebGL no ETag is read and nothing is saved,
 * so every request goes to the network.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace com.rensavik.Unity.Networking.MyUnityWebRequest
{
    /// <summary>
    /// Each URL maps to two sibling files, the base path plus "_etag" and the base path plus
    /// "_data".
    /// </summary>
    internal static class FileCache
    {
        private const string EtagSuffix = "_etag";
        private const string DataSuffix = "_data";

        // If an output path is specified that's longer than 256 characters,
        // we need to add the special UNC prefix, which means all of our string
        // manipulation won't be normalized properly. See:
        // https://docs.microsoft.com/en-us/windows/desktop/fileio/naming-a-file#naming-conventions
        private const string WindowsNonNormalizedPathPrefix = @"\\?\";

        private static readonly string LongPathPrefix;

        private static readonly char[] Padding = { '=' };

        private static readonly string WebCacheDirectoryPath;

        static FileCache()
        {
            // Handle file paths longer than 256 characters on Windows, since otherwise we won't be able to write to them.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    LongPathPrefix = WindowsNonNormalizedPathPrefix;
                    break;
                default:
                    LongPathPrefix = "";
                    break;
            }

            // Resolved once, when the type is initialized, so every cache file lives in this one
            // folder.
            WebCacheDirectoryPath = Path.Combine(Application.temporaryCachePath, "WebCache");
        }

        /// <summary>
        /// Returns the stored ETag only when the data file can also be opened. Any failure,
        /// including a missing etag file, yields null, which callers treat as a cache miss.
        /// </summary>
        internal static string GetEtag(string url)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return null;
            }

            var path = GetPathForUrl(url);
            var etagPath = path + EtagSuffix;
            var dataPath = path + DataSuffix;

            string etag = null;

            try
            {
                // Opening and closing the data file at once confirms it exists and is readable
                // before the ETag is trusted.
                var open = File.OpenRead(dataPath);
                open.Close();
                etag = File.ReadAllText(etagPath);
            }
            catch (Exception)
            {
                // ignored, we good
            }

            return etag;
        }

        internal static void SaveResource(string url, string etag, byte[] data)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return;
            }

            // The folder is created on the first save; if that fails, the resource is not cached
            // and only a warning is logged.
            if (!Directory.Exists(WebCacheDirectoryPath))
            {
                try
                {
                    Directory.CreateDirectory(WebCacheDirectoryPath);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Failed to create directory '" + WebCacheDirectoryPath + "' for URL '" + url +
                                     "'. Exception message: " + e.Message);
                    return;
                }
            }

            var path = GetPathForUrl(url);

            Debug.Log("Caching URL '" + url + "' to file '" + path + EtagSuffix + "'");
            try
            {
                // A repeated URL overwrites both files in place.
                File.WriteAllText(path + EtagSuffix, etag);
                File.WriteAllBytes(path + DataSuffix, data);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Failed to cache URL '" + url + "' to '" + path + "'. Exception message: " +
                                 e.Message);
            }
        }

        /// <summary>
        /// Returns null on any read failure, and OkGo then sends no conditional header.
        /// </summary>
        internal static byte[] LoadResource(string url)
        {
            try
            {
                var path = GetPathForUrl(url);

                return File.ReadAllBytes(path + DataSuffix);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Failed to load resource for URL '" + url + "'. Exception message: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The file name is the Base64 of the URL's bytes, with trailing '=' trimmed and '/'
        /// replaced by '_' so it is not read as a path separator. For example, "ab" encodes to
        /// "YWI=" and becomes "YWI".
        /// </summary>
        private static string GetPathForUrl(string url)
        {
            return LongPathPrefix + Path.Combine(WebCacheDirectoryPath,
                       Convert.ToBase64String(Encoding.Default.GetBytes(url)).TrimEnd(Padding)
                           .Replace('/', '_'));
        }
    }

    public class MyUnityWebRequest : UnityWebRequest
    {
        /// <summary>
        /// Filled in OkGo and held until a 304 response hands it to the handler.
        /// </summary>
        private byte[] dataFromCache;

        /// <summary>
        /// Hides the base Get so that the factory returns this subclass, with caching wired up.
        /// </summary>
        public new static MyUnityWebRequest Get(string uri) => new MyUnityWebRequest(uri, kHttpVerbGET);
        public new static MyUnityWebRequest Get(Uri uri) => new MyUnityWebRequest(uri, kHttpVerbGET);

        public MyUnityWebRequest(string url) : base(url)
        {
            OkGo();
        }

        public MyUnityWebRequest(Uri uri) : base(uri)
        {
            OkGo();
        }

        public MyUnityWebRequest(string url, string method)
            : base(url, method)
        {
            OkGo();
        }

        public MyUnityWebRequest(System.Uri uri, string method)
            : base(uri, method)
        {
            OkGo();
        }

        /// <summary>
        /// Shared setup run by every constructor after the base constructor has set url. The
        /// disposal flags make Dispose free the handlers too.
        /// </summary>
        private void OkGo()
        {
            downloadHandler = new MyDownloadHandler();
            ((MyDownloadHandler) downloadHandler).OnComplete += HandleComplete;
            disposeDownloadHandlerOnDispose = true;
            disposeUploadHandlerOnDispose = true;
            disposeCertificateHandlerOnDispose = true;

            var etag = FileCache.GetEtag(url);

            // Without a stored ETag, the request goes out as a plain unconditional request.
            if (etag == null)
            {
                return;
            }

            dataFromCache = FileCache.LoadResource(url);

            if (dataFromCache == null)
            {
                return;
            }

            try
            {
                // This will fail when running in Unity in the editor (but not in webgl).
                // Catch and ignore the resulting exception, so that our tests can pass the same in webgl and un-webgl'ed Unity.
                SetRequestHeader("If-None-Match", etag);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs from the handler's OnComplete event. Status codes other than 200 and 304 leave both
        /// the handler and the cache untouched.
        /// </summary>
        private void HandleComplete()
        {
            switch (responseCode)
            {
                case 200:
                    string etag = GetResponseHeader("ETag");

                    // A response without an ETag is not cached, since it could never be
                    // revalidated.
                    if (etag != null)
                    {
                        FileCache.SaveResource(url, etag, downloadHandler.data);
                    }

                    break;

                case 304:
                    // Was not modified, we should just return the data from cache
                    ((MyDownloadHandler) downloadHandler).SetData(dataFromCache);
                    // Cleared after the hand-off, so the request no longer holds the array.
                    dataFromCache = null;

                    break;
            }
        }

        /// <summary>
        /// Hides the base Dispose, so it runs only when called through a MyUnityWebRequest
        /// reference; it disposes the custom handler before the base cleanup.
        /// </summary>
        new public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose)
            {
                ((MyDownloadHandler) downloadHandler).Dispose();
            }

            base.Dispose();
        }
    }
}
