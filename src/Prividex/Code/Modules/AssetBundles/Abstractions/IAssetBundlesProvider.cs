/*
 * Declares callback-based retrieval of an asset bundle by name, with useGlobalBlocker set to true
 * when callers omit it.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.AssetBundles.Abstractions
{
    public interface IAssetBundlesProvider
    {
        void GetAssetBundle(string assetBundleName, Action<AssetBundle> handler, bool useGlobalBlocker = true);
    }
}
