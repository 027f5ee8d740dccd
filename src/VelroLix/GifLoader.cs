/*
 * Remembers a URL and starts the GIF image's URL-loading coroutine with it. The coroutine starts
 * at once if the component is active, or on its next enable otherwise.
 */
using UnityEngine;

namespace VelroLix
{
    [RequireComponent(typeof(UniGifImage))]
    public class GifLoader : MonoBehaviour
    {
        [SerializeField] private UniGifImage _gif;

        string _url;

        public void Show(string url)
        {
            _url = url;
            if (isActiveAndEnabled)
                OnEnable();
        }

        /// <summary>
        /// Runs on every enable, so each re-enable starts the load again with the last stored URL.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(_gif.SetGifFromUrlCoroutine(_url, true, false));
        }
    }
}
