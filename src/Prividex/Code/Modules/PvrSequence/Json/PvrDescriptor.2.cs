/*
 * Root of the descriptor JSON parsed by JsonUtility, holding the list of atlases.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.PvrSequence.Json
{
    [Serializable]
    public struct PvrDescriptor
    {
        public AtlasDescriptor[] Atlases;
    }
}
