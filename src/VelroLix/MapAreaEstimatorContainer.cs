/*
 * Serializable container exposing an IMapAreaEstimator through IUnifiedContainer.
 */
using System;

namespace VelroLix
{
    [Serializable]
    public class MapAreaEstimatorContainer : IUnifiedContainer<IMapAreaEstimator> { }
}
