/*
 * Asset holding an ordered list of grid cells as a path. ResetState empties that list in place.
 */
using System.Collections.Generic;
using UnityEngine;
using static VelroLix.NewLocationGraph;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "PathValue", menuName = "TMagic/Location/Values/PathValue")]
    public class PathValue : ScriptableObject, IStatefulPublisherInterface
    {
        public List<Cell> Steps
        {
            get => _steps;
            set => _steps = value;
        }

        [SerializeField]
        private List<Cell> _steps = new List<Cell>();

        public void ResetState()
        {
            // Clears the current list object, so holders of a reference obtained through Steps see
            // it empty; a list assigned through the setter is the one cleared.
            _steps.Clear();
        }
    }
}
