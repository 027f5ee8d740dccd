/*
 * Lists a medal's requirements in a hint, one row per requirement, with the requirement text and
 * its progress colored as passed or failed. Rows are stacked top-down. The block's height is the
 * sum of the row heights plus the content padding, or zero with the block hidden when there are no
 * requirements.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VelroLix.Rewards.MedalHint.Layout.Interfaces;

namespace VelroLix.Rewards.MedalHint.Layout
{
    public class RequirementsAreaView : MonoBehaviour, IHintLayoutView
    {
        [SerializeField]
        RectTransform _contentTransform;
        [SerializeField]
        RectTransform _selfTransform;
        [SerializeField]
        Color _passedColor;
        [SerializeField]
        Color _failedColor;
        [SerializeField]
        GameObject _caption;

        [SerializeField]
        GameObject _itemPrefab;

        List<GameObject> _items = new List<GameObject>();

        public Vector2 SetModel(Medal medal, bool readOnly)
        {
            for (int i = 0; i < _items.Count; i++)
                Destroy(_items[i]);
            _items.Clear();

            // The caption and the block are both hidden when the list is null or empty.
            _caption.SetActive(medal.Requirements != null && medal.Requirements.Count > 0);
            gameObject.SetActive(medal.Requirements != null && medal.Requirements.Count > 0);
            if (medal.Requirements == null || medal.Requirements.Count == 0)
            {
                gameObject.SetActive(false);
                return new Vector2(_selfTransform.rect.width, 0);
            }

            float currentHeight = 0f;
            for (int i = 0; i < medal.Requirements.Count; i++)
            {
                var item = _itemPrefab.InstantiateUnder<RectTransform>(_contentTransform);
                _items.Add(item.gameObject);

                // Expects the row prefab to hold at least two texts: the first for the requirement
                // and the second for the count.
                var texts = item.GetComponentsInChildren<TextMeshProUGUI>();
                var reqText = texts[0];
                var hText = texts[1];

                var reqTransform = reqText.GetComponent<RectTransform>();

                // Setting both offsets moves the row down by currentHeight but also changes its
                // size, so the height read here is put back afterwards.
                var prevHeight = item.sizeDelta.y;

                item.offsetMax = new Vector2(0, currentHeight * -1);
                item.offsetMin = new Vector2(0, currentHeight * -1);
                item.sizeDelta = new Vector2(item.sizeDelta.x, prevHeight);

                // Row height is the text's wrapped height at its current width plus the absolute
                // top and bottom insets of the text rect.
                var exitingHeight = reqText.GetPreferredValues(medal.Requirements[i].Text, reqTransform.rect.width, float.MaxValue).y + Mathf.Abs(reqTransform.offsetMin.y) + Mathf.Abs(reqTransform.offsetMax.y);
                item.sizeDelta = new Vector2(item.sizeDelta.x, exitingHeight);

                reqText.text = medal.Requirements[i].Text;
                // A negative Have shows only Need, for example Have -1 and Need 5 give "5", while
                // Have 3 and Need 5 give "3/5".
                hText.text = medal.Requirements[i].Have < 0 ? medal.Requirements[i].Need.ToString() : string.Format("{0}/{1}", medal.Requirements[i].Have, medal.Requirements[i].Need);

                Color targetColor = _passedColor;
                // Failed only when progress is shown and falls short; a negative Have is always
                // colored as passed.
                if (medal.Requirements[i].Have >= 0 && medal.Requirements[i].Have < medal.Requirements[i].Need)
                    targetColor = _failedColor;
                reqText.color = targetColor;
                hText.color = targetColor;
                // Rounded up per row so rows sit on whole units.
                currentHeight += Mathf.CeilToInt(exitingHeight);
            }

            currentHeight += Mathf.Abs(_contentTransform.offsetMax.y) + Mathf.Abs(_contentTransform.offsetMin.y);
            _selfTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentHeight);

            return new Vector2(_selfTransform.rect.width, currentHeight);
        }
    }
}
