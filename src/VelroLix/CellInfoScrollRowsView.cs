/*
 * Spawns one row per index up to the size of the largest group, stacks the rows downward by the
 * row height, and passes each row the full group array to pick its own entries.
 */
using System.Linq;
using UnityEngine;

namespace VelroLix
{
    public class CellInfoScrollRowsView : MonoBehaviour
    {
        [SerializeField] private CellInfoScrollRowView _rowPrefab;
        [SerializeField] private RectTransform _rowsContainer;

        public void Initialize(bool isBattle, IGrouping<bool, CellInfoActorStruct>[] groups)
        {
            var count = groups.Select(g => g.Count()).Max();
            for (var i = 0; i < count; i++)
            {
                var rowObject = _rowPrefab.InstantiateUnder<CellInfoScrollRowView>(_rowsContainer, true);
                // Shifts each row down by its height times its index. With a height of 16, row 3
                // gets a top offset of -48.
                rowObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -rowObject.GetComponent<RectTransform>().sizeDelta.y * i);
                rowObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, rowObject.GetComponent<RectTransform>().offsetMin.y);
                // Resets the height to the prefab's height after the offset changes, so every row
                // keeps the prefab's height.
                rowObject.GetComponent<RectTransform>().sizeDelta = new Vector2(rowObject.GetComponent<RectTransform>().sizeDelta.x, _rowPrefab.GetComponent<RectTransform>().sizeDelta.y);
                rowObject.Initialize(i, isBattle, groups);
            }
        }
    }
}
