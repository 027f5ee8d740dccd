/*
 * Declares the data a location background needs to run, bundling scene objects with per-location
 * settings, and the two calls that start it after a delay and stop it.
 */
#region

using System;
using int32 = System.Int32;
using UnityEngine;
using UnityEngine.Tilemaps;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions
    ;

#endregion // usings

namespace Prividex.Code.Modules.Locations.Backgrounds.Abstractions
{
    /// <summary>
    /// As a struct it is copied when passed, so changing the caller's copy after handing it over
    /// does not change the values the receiver holds.
    /// </summary>
    public struct LocationsBackgroundRunData
    {
        public IConvergence       MainConvergence         { get; set; }
        public MonoBehaviour      CoroutineMonoBehaviour  { get; set; }
        public Tilemap            BackgroundsTilemap      { get; set; }
        public TileBase           Clouds                  { get; set; }
        public Tilemap            CloudsTilemap           { get; set; }
        public ITweener           Tweener                 { get; set; }
        
        public int32              Id                      { get; set; }
        public string             CacheBreaker            { get; set; }
        public string             StaticsHostUrl          { get; set; }
        public Vector3Int         GlobalCellOfLocation    { get; set; }
        /// <summary>
        /// Nullable, so a caller may leave the colour unset instead of supplying a value.
        /// </summary>
        public Color?             TileColor               { get; set; }
        public bool               IsTextureLossless       { get; set; }
    }

    public interface ILocationsBackground
    {
        void Activate(int32 delay);
        void Deactivate();
    }
}
