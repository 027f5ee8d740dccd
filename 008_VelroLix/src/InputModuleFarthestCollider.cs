using System;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces.CellsControlSystem;
using Prividex.Code.Common.Interfaces.Location.DirectionsControlSystem;
using Prividex.Code.Common.Scripts.RendererTransform;
using Prividex.Code.Common.Scripts.SmartContainers;
using Prividex.Code.Networking;
using UnityEngine;
using Attribute = Prividex.Code.Models.Common.Attribute;
using CommandQueue = Prividex.Code.Common.CommandQueue;

namespace VelroLix
{
    /// <summary>
    /// Per-frame behaviour whose update does nothing yet; the serialized collider is held but never
    /// read by the shown code.
    /// </summary>
    public class InputModuleFarthestCollider : FastUpdatableMonoBehaviour
    {
        [SerializeField] private Collider _collider;
        
        protected override void FastUpdate()
        {
            
        }
    }
}
