/*
 * Keeps downloaded resources on disk, one data file and one tag file per url, so that callers can
 * check a stored tag, read the data back or remove it. Awake builds the cache folder and registers
 * the component with convergence, and every other method resolves its paths under that folder, so
 * they only work after Awake has run. Each method answers at once through its handler, without
 * waiting on anything.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.WebCaching;
using UnityEngine;

namespace Prividex.Code.Modules.TexturesFactory
{
    /// <summary>
    /// The web cache TexturesProvider asks for: each resource is a file under the temporary cache
    /// path, named by its url's hash, with its tag in a file beside it.
    /// </summary>
    internal class WebCache : MonoBehaviour, IWebCache
    {
        [SerializeField]
        private AbstractConvergence convergence;

        /// <summary>
        /// The WebCache folder under Unity's temporary cache path; it is set in Awake and created
        /// there if missing.
        /// </summary>
        private string folder;

        private void Awake()
        {
            folder = Path.Combine(Application.temporaryCachePath, "WebCache");
            Directory.CreateDirectory(folder);
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        /// <summary>
        /// Builds a file name from the 20-byte SHA-1 hash of the url's UTF-8 bytes. BitConverter
        /// gives dash-separated hex such as "0A-FF-…", and removing the dashes leaves 40 upper-case
        /// hex characters. The same url therefore always maps to the same pair of files, whatever
        /// characters it holds.
        /// </summary>
        private string PathOf(string url, string extension)
        {
            using (var sha1 = SHA1.Create())
                return Path.Combine(folder, BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "") + extension);
        }

        public void SaveResource(string url, string cacheTag, byte[] data)
        {
            // The data is written before the tag, so a new tag file never appears ahead of its
            // data.
            File.WriteAllBytes(PathOf(url, ".bin"), data);
            File.WriteAllText(PathOf(url, ".tag"), cacheTag);
        }

        public void GetCacheTag(string url, Action<string> cacheTagHandler)
        {
            var tag = PathOf(url, ".tag");
            // A tag is reported only when both files exist. A tag whose data file is missing reads
            // as null, just like an uncached url.
            cacheTagHandler(File.Exists(tag) && File.Exists(PathOf(url, ".bin")) ? File.ReadAllText(tag) : null);
        }

        public void LoadResource(string url, Action<byte[]> resourceHandler)
        {
            var bin = PathOf(url, ".bin");
            resourceHandler(File.Exists(bin) ? File.ReadAllBytes(bin) : null);
        }

        public void DeleteResource(string url)
        {
            // File.Delete does not throw when the file is absent, so deleting a url that was never
            // cached does nothing.
            File.Delete(PathOf(url, ".bin"));
            File.Delete(PathOf(url, ".tag"));
        }

        public void DropCache()
        {
            // Clears only the files directly inside the folder. The folder itself stays, so later
            // saves still work.
            foreach (var file in Directory.GetFiles(folder))
                File.Delete(file);
        }
    }
}
