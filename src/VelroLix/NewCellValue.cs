using UnityEngine;
using static VelroLix.NewLocationGraph;

namespace VelroLix
{
    /// <summary>
    /// A cell of the location graph (the hero's next step), reset to none; CellValue's twin for NewLocationGraph.
    /// </summary>
    [CreateAssetMenu(fileName = "NewCellValue", menuName = "TMagic/Location/Values/NewCellValue", order = 0)]
    public class NewCellValue : EditorBuildSimulatedScriptableObject, IStatefulPublisherInterface
    {
        [SerializeField] Cell _cell;

        public Cell Cell
        {
            get => _cell;
            set => _cell = value;
        }

        public void ResetState() => _cell = null;
    }
}
