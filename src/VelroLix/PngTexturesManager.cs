/*
 * Loads images from backend paths through the HTTP server and exposes them as observables of
 * Texture2D or Sprite. GetSprite builds on GetTexture, turning each non-null texture into a
 * centered sprite. Failures become Unity's white texture or a white sprite, and the stored
 * exception is logged when a subscriber receives that value.
 */
using UnityEngine;
using UniRx;
using System.IO;
using System;
using System.Collections.Generic;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "PngTexturesManager", menuName = "ElteDex/Common/PngTexturesManager")]
    public class PngTexturesManager : ScriptableObject
    {
        [SerializeField]
        private HttpServer _httpServer;

        private Dictionary<string, IObservable<Texture2D>> _texturesRegistry = new Dictionary<string, IObservable<Texture2D>>();
        /// <summary>
        /// Holds pending sprite requests by path; an entry lives from the call that adds it until a
        /// value reaches a subscriber of the returned stream.
        /// </summary>
        private Dictionary<string, IObservable<Sprite>> _spriteRegistry = new Dictionary<string, IObservable<Sprite>>();

        public IObservable<Sprite> GetSprite(string path)
        {
            // A repeat call while pending gets the bare property, so values read through it
            // neither log the exception nor clear the entry.
            if (_spriteRegistry.ContainsKey(path))
                return _spriteRegistry[path];
            var result = new ReactiveProperty<Sprite>();

            Exception exception = null;
            GetTexture(path, FilterMode.Point)
                .Where(t => t != null)
                .Select(t => createSprite(t))
                .Subscribe(
                    (Sprite s) => result.Value = s,
                    (Exception e) =>
                    {
                        exception = e;
                        // The fallback uses a 1x1 corner of the white texture with its pivot at
                        // bottom-left.
                        result.Value = Sprite.Create(Texture2D.whiteTexture, new Rect(Vector2.zero, Vector2.one), Vector2.zero);
                    });
            _spriteRegistry.Add(path, result);
            // Removal runs on each emitted value of every subscription, so the next call for this
            // path starts a new request.
            return result
                .Select(s =>
                    {
                        if (_spriteRegistry.ContainsKey(path))
                            _spriteRegistry.Remove(path);
                        if (exception != null)
                            Debug.LogError(exception.Message);
                        return s;
                    });
        }

        private Sprite createSprite(Texture2D texture)
        {
            // Covers the whole texture with a centered pivot at 100 pixels per unit; a 256x128
            // texture becomes a 2.56 by 1.28 unit sprite.
            var sprite = Sprite.Create(
                texture,
                new Rect(0, 0, texture.width, texture.height),
                Vector2.one * 0.5f,
                pixelsPerUnit: 100.0f,
                extrude: 0,
                meshType: SpriteMeshType.FullRect,
                border: Vector4.zero,
                generateFallbackPhysicsShape: false);

            return sprite;
        }

        /// <summary>
        /// вход: бекенд-путь
        /// выход: Texture2D
        /// </summary>
        public IObservable<Texture2D> GetTexture(string path, FilterMode filterMode = FilterMode.Point, TextureWrapMode wrapMode = TextureWrapMode.Clamp)
        {
            if (_texturesRegistry.ContainsKey(path))
                return _texturesRegistry[path];
            var result = new ReactiveProperty<Texture2D>();

            Exception networkException = null;
            // A null byte array is filtered out and emits nothing, leaving the result without a
            // texture.
            _httpServer.GetRequestBytesObservable(path, null)
                .Where(b => b != null).Subscribe(
                b =>
                {
                    // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded
                    // image's dimensions.
                    var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false, false);
                    texture.filterMode = filterMode;
                    texture.wrapMode = wrapMode;
                    texture.LoadImage(b);

                    result.Value = texture;
                }, e =>
                {
                    networkException = e;
                    result.Value = Texture2D.whiteTexture;
                });
            return result
                .Select(b =>
                {
                    if (_texturesRegistry.ContainsKey(path))
                        _texturesRegistry.Remove(path);
                    if (networkException != null)
                        Debug.LogError(networkException.Message);
                    return b;
                });
        }
    }
}
