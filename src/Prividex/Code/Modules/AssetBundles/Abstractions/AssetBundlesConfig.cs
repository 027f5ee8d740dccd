/*
 * Holds one serialized platform-suffix string for asset bundles in a project asset that can be
 * created from the Unity editor's Create menu.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.AssetBundles.Abstractions
{
    [CreateAssetMenu(fileName = "AssetBundlesConfig", menuName = "AssetBundlesConfig")]
    public class AssetBundlesConfig : ScriptableObject
    {
        [SerializeField]
        private String assetBundlesPlatformSuffix;

        public string AssetBundlesPlatformSuffix { get => assetBundlesPlatformSuffix; set => assetBundlesPlatformSuffix = value; }
    }
}
