using System.Linq;
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System;
using System.Collections;
using System.IO;
using static UniGif;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "GifTexturesManager", menuName = "ElteDex/Common/GifTexturesManager")]
    public class GifTexturesManager : ScriptableObject
    {
        private Dictionary<string, IObservable<GifInfo>> _registry = new Dictionary<string, IObservable<GifInfo>>();

        public IObservable<GifInfo> GetGif(string path,
            FilterMode filterMode = FilterMode.Bilinear,
            TextureWrapMode wrapMode = TextureWrapMode.Clamp,
            bool debugLog = false,
            bool grayScale = false)
        {
            if (_registry.ContainsKey(path))
                return _registry[path];
            var result = new ReactiveProperty<GifInfo>();
            _registry.Add(path, result);
            Observable.FromCoroutine(() => loadGif(path, (GifInfo gifInfo) => { if (gifInfo == null) _registry.Remove(path); result.Value = gifInfo; }, filterMode, wrapMode, debugLog, grayScale)).Subscribe();
            return result;
        }

        private IEnumerator loadGif(
            string url,
            Action<GifInfo> callback,
            FilterMode filterMode = FilterMode.Bilinear,
            TextureWrapMode wrapMode = TextureWrapMode.Clamp,
            bool debugLog = false,
            bool grayScale = false)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("URL is nothing.");
                callback(null);
                yield break;
            }

            var fileName = url;
            // URLがhttp://から始まっていたらネットから取得、そうでないならStreamingAssets以下から取得
            if (!url.StartsWith("http"))
            {
#if UNITY_EDITOR || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX
                fileName = Path.Combine("file:///" + Application.streamingAssetsPath, url);
#elif UNITY_IOS || UNITY_ANDROID
                fileName = Path.Combine("file://" + Application.streamingAssetsPath, url);
#else
                fileName = Path.Combine("file://" + Application.streamingAssetsPath, url);
#endif
            }

            // 指定された場所からWWWで取得
            using (var www = new WWW(fileName))
            {
                yield return www;

                // エラーが発生したら抜ける
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("File load error.\n" + www.error + "\n" + "url=" + fileName);
                    callback(null);
                    yield break;
                }

                // Gifをデコードして取得する
                var ret = www.bytes;
                Action<List<GifTexture>, int, int, int> onGifDecoded =
                    (gifTexList, loopCount, width, height) =>
                    {
                        if (gifTexList != null)
                        {
                            var gifInfo = new GifInfo(gifTexList
                                .Select(g => g.m_texture2d)
                                .ToArray(),
                                gifTexList.Select(g => Sprite.Create(g.m_texture2d, new Rect(0, 0, width, height), Vector2.one * 0.5f))
                                .ToArray(),
                                gifTexList.Select(g => g.m_delaySec)
                                .ToArray(),
                                loopCount,
                                width,
                                height);

                            callback?.Invoke(gifInfo);
                        }
                        else
                        {
                            Debug.LogError("Gif texture get error.");
                            callback?.Invoke(null);
                        }
                    };

                Observable.FromCoroutine(() => UniGif.GetTextureListCoroutine(ret, onGifDecoded, filterMode, wrapMode, debugLog, grayScale)).Subscribe();
            }
        }
    }
}
