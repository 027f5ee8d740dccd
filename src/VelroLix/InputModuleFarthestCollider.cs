/*
 * A fast-updatable component that exposes a collider field in the inspector.
 */
using System;
using Prividex.Code.Common;
using UnityEngine;

namespace VelroLix
{
    public class InputModuleFarthestCollider : FastUpdatableMonoBehaviour
    {
        [SerializeField] private Collider _collider;
        
        protected override void FastUpdate()
        {
            
        }
    }
}
