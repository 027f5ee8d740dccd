/*
 * Loads the battle sprites through Addressables once the main host provider is ready. ReadyUp
 * starts a coroutine that first points every "%path%" location at the host's addressables folder.
 * It then downloads the atlas dependencies and loads each sprite reference in list order. When
 * that finishes it sets IsReady and raises OnReady. If the download fails, it throws instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace Prividex.Code.Modules.Battle.Battlefield
{
    internal class BattleAddressablesProvider : ConvergedMonoBehaviour, IMustReadyOnApplicationStart
    {
        public event Action OnReady;
        public bool IsReady { get; private set; }
        
        [SerializeField] private AssetReference atlasAssetReference;
        [SerializeField] private List<AssetReferenceAtlasedSprite> spritesAssetReferences;
        
        /// <summary>
        /// Returns a fresh copy, so callers cannot alter the stored list; read it only after
        /// IsReady, since the backing list stays null until loading succeeds.
        /// </summary>
        internal List<Sprite> ChipsSprites => chipsSprites.ToList();
        
        private List<Sprite> chipsSprites;
        private string path;

        public void ReadyUp()
        {
            StartCoroutine(LoadAddressablesRoutine());
        }

        private IEnumerator LoadAddressablesRoutine()
        {
            var mainHostProvider = Convergence.Ask<IMainHostNameProvider>();

            // Polls once per frame until the host URL is available.
            while (!mainHostProvider.IsReady)
                yield return null;

            // Must be set before any location is resolved, because MyCustomTransform reads this
            // field at call time.
            path = mainHostProvider.GetMainHostUrl() + "files/unity/addressables/client/";

            // Convert all %path% to actual path.
            Addressables.InternalIdTransformFunc = MyCustomTransform;

            // Download cache for Sprites.
            var atlasGroupDownloadOperation = Addressables.DownloadDependenciesAsync(atlasAssetReference.AssetGUID);
            yield return atlasGroupDownloadOperation; 
            if (atlasGroupDownloadOperation.Status == AsyncOperationStatus.Succeeded)
            {
                // Load all important sprites.
                chipsSprites = new List<Sprite>();
                foreach (var reference in spritesAssetReferences)
                {
                    // Invalid or missing references still add a null entry, so each sprite index
                    // matches its reference index.
                    if (reference != null && reference.RuntimeKeyIsValid())
                    {
                        var op = reference.LoadAssetAsync<Sprite>();
                        yield return op;
                        chipsSprites.Add(op.Result);
                    }
                    else
                        chipsSprites.Add(null);
                }
                
                IsReady = true;
                OnReady?.Invoke();
            }
            else
                throw new Exception("Could not preload Battle Addressables, sorry.");
        }
        
        /// <summary>
        /// Example: an InternalId of "%path%chips.bundle" becomes the host URL +
        /// "files/unity/addressables/client/chips.bundle".
        /// </summary>
        private string MyCustomTransform(IResourceLocation location)
        {
            return location.InternalId.Replace("%path%", path);
        }
    }
}
