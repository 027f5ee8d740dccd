/*
 * Rebuilds the statistics list on each SetModel by removing the active old rows and creating one
 * row per stat under the parent. The new rows are stacked downward with alternating backgrounds,
 * and the parent and layout element are resized to fit.
 */
using ZenbeRix.Common.Scripts;
using TMPro;
using VelroLix.Common;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    class CharacterInfoStatisticsCompound : MonoBehaviour
    {
        [SerializeField] private GameObject _statisticsRowPrefab;
        [SerializeField] private RectTransform _rowsParent;
        [SerializeField] private RectTransform _captionRect;
        [SerializeField] private CharacterInfoLayoutElement _element;
        [SerializeField] private CopyButtonController copyButton;
        internal void SetModel(Stat[] stats)
        {
            // Only active children are destroyed, so inactive ones stay under the parent. Destroy
            // takes effect at the end of the frame, so childCount does not change during this
            // loop.
            for (int i = 0; i < _rowsParent.childCount; i++)
                if(_rowsParent.GetChild(i).gameObject.activeSelf) Destroy(_rowsParent.GetChild(i).gameObject);

            for (int i = 0; i < stats.Length; i++)
            {
                var row = TransformExtensions.InstantiateUnder<StatisticsRowCompound>(_statisticsRowPrefab, _rowsParent, true);
                // Only even rows get a background image, which produces a stripe pattern.
                row.GetComponent<UnityEngine.UI.Image>().enabled = i%2 == 0;
                var rect = row.GetComponent<RectTransform>();
                var rectSize = rect.sizeDelta;
                // Row i is placed i row heights below the top, so with a height of 20, row 2 sits
                // at -40. Setting both offsets equal and then the size restores the row's height.
                rect.offsetMin = new Vector2(0, -i*rectSize.y);
                rect.offsetMax = rect.offsetMin;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectSize.y);
                row.SetModel(stats[i]);
                if (copyButton != null) copyButton.AddTextFields(new[] {row.NameText, row.ValueText});
            }
            
            var bottom = _captionRect.sizeDelta.y;
         
            // Parent height is the prefab height times the count, so 5 stats of 20 plus a caption
            // of 30 give an element height of 130.
            _rowsParent.sizeDelta = new Vector2(_rowsParent.sizeDelta.x, _statisticsRowPrefab.GetComponent<RectTransform>().rect.height*stats.Length);
            bottom += _rowsParent.sizeDelta.y;
            _element.SetHeight(bottom);
        }
    }
}
