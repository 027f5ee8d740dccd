/*
 * Turns configured sorting layer names into Unity SortingLayer values and maps each protocol
 * rendering layer to one of them. OnEnable looks up all six names among the project's sorting
 * layers and throws if any is missing. It then builds the lookup that the indexer reads. The debug
 * layer is kept apart from that lookup and is returned by GetDebugLayer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons
{

    public class LocationsLayersMapping : ScriptableObject
    {
        [SerializeField]
        string bottomLayerName;
        [SerializeField]
        string belowActorsLayerName;
        [SerializeField]
        string actorsLayerName;
        [SerializeField]
        string aboveActorsLayerName;
        [SerializeField]
        string topLayerName;
        [SerializeField]
        string debugLayerName;

        SortingLayer bottomLayer;
        SortingLayer belowActorsLayer;
        SortingLayer actorsLayer;
        SortingLayer aboveActorsLayer;
        SortingLayer topLayer;

        SortingLayer debugLayer;

        /// <summary>
        /// Keyed by System.Enum, so a RenderingLayers value is boxed on lookup. Boxed enums compare
        /// by type and value, so those lookups still match.
        /// </summary>
        Dictionary<System.Enum, SortingLayer> protocolLayerToSortingLayer;

        void OnEnable()
        {
            var layers = SortingLayer.layers.ToList();

            // All six names must be present before any is resolved, so a partial set cannot leave
            // some layers assigned and others at their default.
            if(
                layers.Exists(layer => layer.name == bottomLayerName) &&
                layers.Exists(layer => layer.name == belowActorsLayerName) &&
                layers.Exists(layer => layer.name == actorsLayerName) &&
                layers.Exists(layer => layer.name == aboveActorsLayerName) &&
                layers.Exists(layer => layer.name == topLayerName) &&
                layers.Exists(layer => layer.name == debugLayerName)
            )
            {
                bottomLayer      = layers.Find(layer => layer.name == bottomLayerName     );
                belowActorsLayer = layers.Find(layer => layer.name == belowActorsLayerName);
                actorsLayer      = layers.Find(layer => layer.name == actorsLayerName     );
                aboveActorsLayer = layers.Find(layer => layer.name == aboveActorsLayerName);
                topLayer         = layers.Find(layer => layer.name == topLayerName        );
                debugLayer       = layers.Find(layer => layer.name == debugLayerName      );
            }
            else
            {
                throw new System.Exception("Layers are not OK, sorry.");
            }

            protocolLayerToSortingLayer = new Dictionary<System.Enum, SortingLayer>
            {
                { LocationsProtocol.RenderingLayers.Bottom     , bottomLayer      },
                { LocationsProtocol.RenderingLayers.BelowActors, belowActorsLayer },
                { LocationsProtocol.RenderingLayers.Actors     , actorsLayer      },
                { LocationsProtocol.RenderingLayers.AboveActors, aboveActorsLayer },
                { LocationsProtocol.RenderingLayers.Top        , topLayer         }
            };
        }

        /// <summary>
        /// A RenderingLayers value outside the five mapped members throws KeyNotFoundException.
        /// </summary>
        public SortingLayer this[LocationsProtocol.RenderingLayers protocolLayer] => protocolLayerToSortingLayer[protocolLayer];

        public SortingLayer GetDebugLayer() => debugLayer;
    }

}
