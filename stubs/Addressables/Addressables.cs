// Stand-in for Unity Addressables and its ResourceManagement. There is no catalog: an asset's location is
// "%path%" + its key, which Addressables.InternalIdTransformFunc turns into a URL. Dependencies are downloaded
// from "<url>.bundle"; an atlased sprite is loaded from "<url>/<sub-object>.png" (UnityWebRequest, so in frames).
using System;
using System.Collections;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
    }

    internal sealed class ResourceLocation : IResourceLocation
    {
        public ResourceLocation(string internalId) => InternalId = internalId;
        public string InternalId { get; }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>One web request; yielded in a coroutine, it waits until the request is done.</summary>
    internal sealed class Operation
    {
        private readonly UnityWebRequest request;
        private readonly Func<UnityWebRequest, object> result;

        internal Operation(UnityWebRequest request, Func<UnityWebRequest, object> result)
        {
            this.request = request;
            this.result = result;
            request.SendWebRequest();
        }

        internal bool IsDone => request.isDone;
        internal AsyncOperationStatus Status => !IsDone ? AsyncOperationStatus.None
            : request.result == UnityWebRequest.Result.Success ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        /// <summary>
        /// Result runs the conversion again on every read, so a sprite load gives a new Sprite each
        /// time in this stub, unlike Addressables, which returns the one loaded asset.
        /// </summary>
        internal object Result => Status == AsyncOperationStatus.Succeeded ? result?.Invoke(request) : null;
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        private readonly Operation operation;
        internal AsyncOperationHandle(Operation operation) => this.operation = operation;
        public bool IsDone => operation.IsDone;
        public AsyncOperationStatus Status => operation.Status;
        public object Result => operation.Result;
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !operation.IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly Operation operation;
        internal AsyncOperationHandle(Operation operation) => this.operation = operation;
        public bool IsDone => operation.IsDone;
        public AsyncOperationStatus Status => operation.Status;
        public TObject Result => (TObject)operation.Result;
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !operation.IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static Func<IResourceLocation, string> InternalIdTransformFunc { get; set; }

        internal static string Url(string key)
        {
            var location = new ResourceLocation("%path%" + key);
            return InternalIdTransformFunc != null ? InternalIdTransformFunc(location) : location.InternalId;
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
            => new AsyncOperationHandle(new Operation(UnityWebRequest.Get(Url(key + ".bundle")), null));
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID;
        [SerializeField] private string m_SubObjectName;

        public AssetReference() { }
        public AssetReference(string guid) => m_AssetGUID = guid;

        public virtual string AssetGUID => m_AssetGUID;
        public virtual string SubObjectName { get => m_SubObjectName; set => m_SubObjectName = value; }
        /// <summary>
        /// Any non-empty string counts as valid in this stub, while Addressables requires the key
        /// to parse as a GUID.
        /// </summary>
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        /// <summary>A sprite (from the sub-object's PNG), or the asset's bytes.</summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            // Any TObject other than Sprite gets the downloaded bytes, so asking for a GameObject
            // or a Texture2D fails the cast in Result; Addressables loads an asset of the asked
            // type.
            if (typeof(TObject) != typeof(Sprite))
                return new AsyncOperationHandle<TObject>(new Operation(UnityWebRequest.Get(Addressables.Url(AssetGUID + ".bundle")), r => r.downloadHandler.data));
            var name = SubObjectName;
            return new AsyncOperationHandle<TObject>(new Operation(UnityWebRequestTexture.GetTexture(Addressables.Url(AssetGUID + "/" + name + ".png")), r =>
            {
                var texture = DownloadHandlerTexture.GetContent(r);
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
                sprite.name = name;
                return sprite;
            }));
        }
    }

    [Serializable]
    public class AssetReferenceAtlasedSprite : AssetReference
    {
        public AssetReferenceAtlasedSprite() { }
        public AssetReferenceAtlasedSprite(string guid) : base(guid) { }
    }
}
