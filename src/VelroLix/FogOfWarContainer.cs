/*
 * Serializable container exposing an IFogOfWar through IUnifiedContainer.
 */
using System;

namespace VelroLix
{
    [Serializable]
    public class FogOfWarContainer : IUnifiedContainer<IFogOfWar> { }
}
