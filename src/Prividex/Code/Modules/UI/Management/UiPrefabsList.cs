using System.Collections.Generic;
using UnityEngine;
using System.Linq;


namespace Prividex.Code.Modules.UI.Management
{
    public class UiPrefabsList : ScriptableObject
    {
        [SerializeField] private List<GameObject> list;

        /// <summary>
        /// Each read builds a new list, so callers cannot change the serialized asset, and every
        /// lookup allocates memory.
        /// </summary>
        public List<GameObject> List => list.ToList(); // Provides a copy of the list.
    }
}
