/*
 * Lists a medal's stat bonuses as rows of name and plus-value, with alternating backgrounds and
 * rows stacked top-down. Each row uses the prefab's own height. The block is resized to the total
 * plus the content padding, and that total is returned.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VelroLix.Rewards.MedalHint.Layout.Interfaces;

namespace VelroLix.Rewards.MedalHint.Layout
{
    public class StatsAreaView : MonoBehaviour, IHintLayoutView
    {
        [SerializeField]
        RectTransform _contentTransform;
        [SerializeField]
        RectTransform _selfTransform;
        [SerializeField]
        GameObject _itemPrefab;
        [SerializeField]
        Sprite _oddBg;
        [SerializeField]
        Sprite _evenBg;
        List<GameObject> _items = new List<GameObject>();

        public Vector2 SetModel(Medal medal, bool readOnly)
        {
            for (int i = 0; i < _items.Count; i++)
                Destroy(_items[i]);
            _items.Clear();

            float currentHeight = 0f;
            // Without stats, old rows are still cleared and zero is returned, but the block is not
            // hidden or resized here.
            if (medal.Stats == null || medal.Stats.Count == 0)
                return new Vector2(_selfTransform.rect.width, currentHeight);

            for (int i = 0; i < medal.Stats.Count; i++)
            {
                var item = _itemPrefab.InstantiateUnder<RectTransform>(_contentTransform);
                _items.Add(item.gameObject);

                var prevHeight = item.sizeDelta.y;
                // Setting both offsets moves the row but changes its size, so the prefab height
                // read above is restored next.
                item.offsetMax = new Vector2(0, currentHeight * -1);
                item.offsetMin = new Vector2(0, currentHeight * -1);
                item.sizeDelta = new Vector2(item.sizeDelta.x, prevHeight);

                var imageView = item.GetComponent<Image>();
                // Rows 0, 2, 4 and so on get the even sprite at full color. Odd rows are tinted
                // clear, so their sprite does not show.
                imageView.sprite = i % 2 == 0 ? _evenBg : _oddBg;
                imageView.color = i % 2 == 0 ? Color.white : Color.clear;

                var texts = item.GetComponentsInChildren<TextMeshProUGUI>();
                // For example Text "Strength" and Value 5 give "Strength:" and "+5".
                texts[0].text = medal.Stats[i].Text + ":";
                texts[1].text = string.Format("+{0}", medal.Stats[i].Value);
                // Row height comes from the prefab, not from the text, so long names are not
                // measured.
                currentHeight += Mathf.CeilToInt(prevHeight);
            }

            currentHeight += Mathf.Abs(_contentTransform.offsetMax.y) + Mathf.Abs(_contentTransform.offsetMin.y);
            _selfTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentHeight);
            return new Vector2(_selfTransform.rect.width, currentHeight);
        }
    }
}
