/*
 * Groups everything the factory needs to set up one locations object: the layer mapping, the
 * tweener, the object's data and type data, its cell position, and two extra values passed through
 * as given.
 */
using UnityEngine;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Tweener.Abstractions;

namespace Prividex.Code.Modules.Locations.Objects.Abstractions
{
    public struct LocationsObjectRunData
    {
        public LocationsLayersMapping LayersMapping { get; set; }
        public ITweener Tweener { get; set; }

        public LocationsObjectData LocationsObjectData { get; set; }
        public ILocationsObjectTypeData LocationsObjectDataExtension { get; set; }
        
        public Vector3Int Position { get; set; }
        public int DelayFactor { get; set; }
        public string CacheBreaker { get; set; }
    }
}
