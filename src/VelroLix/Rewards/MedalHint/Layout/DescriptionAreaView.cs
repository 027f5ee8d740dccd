/*
 * Builds the description block of a medal hint from the paragraph elements in the medal
 * description. Each non-blank paragraph becomes a text item placed below the previous one. The
 * summed height plus the content padding is set on the block and returned.
 */
using RestSharp.Contrib;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using VelroLix.Markup;
using VelroLix.Rewards.MedalHint.Layout.Interfaces;
using UnityEngine;

namespace VelroLix.Rewards.MedalHint.Layout
{
    public class DescriptionAreaView : MonoBehaviour, IHintLayoutView
    {
        [SerializeField]
        GameObject _descriptionPrefab;
        [SerializeField]
        GameObject _listItemPrefab;
        [SerializeField]
        RectTransform _contentTransform;
        [SerializeField]
        RectTransform _selfRectTransform;

        List<GameObject> _items = new List<GameObject>();
        /// <summary>
        /// Captures the inner text of each &lt;p&gt; or &lt;p attrs&gt; element in the Paragraph
        /// group; lazy matching ends each match at the nearest closing tag, and text outside
        /// paragraphs produces no item.
        /// </summary>
        Regex _paragraphRegex = new Regex(@"[\s\S]*?<\s*?p(?:(?:\s*)|(?<Attributes>\s+[\s\S]+?))>(?<Paragraph>[\s\S]*?)<\s*?\/\s*?p\s*?>", RegexOptions.Compiled);

        public Vector2 SetModel(Medal medal, bool readOnly)
        {
            // Items from the previous call are destroyed so that repeated SetModel calls do not
            // pile up.
            for (int i = 0; i < _items.Count; i++)
                Destroy(_items[i]);
            _items.Clear();

            float offset = 0f;
            var matches = _paragraphRegex.Matches(medal.Description);

            gameObject.SetActive(matches.Count > 0);

            // With no paragraphs the block is hidden and reports zero height.
            if (matches.Count == 0)
            {
                return new Vector2(_selfRectTransform.rect.width, offset);
            }

            for (int i = 0; i < matches.Count; i++)
            {
				var itemString = matches[i].Groups["Paragraph"].Value;

				// A paragraph whose decoded text is only whitespace, such as "<p> </p>", gets no
				// item and adds no height.
				if (HttpUtility.HtmlDecode(itemString).Trim() == string.Empty)
					continue;

                // i is the match index, so when the first paragraph is blank and skipped, no item
                // uses the description prefab.
                var item = (i == 0 ? _descriptionPrefab : _listItemPrefab).InstantiateUnder<RectTransform>(_contentTransform);
                _items.Add(item.gameObject);

                var titleText = item.GetComponentInChildren<TextMeshProUGUI>();

                item.offsetMax = new Vector2(0, offset * -1);
                item.offsetMin = new Vector2(0, offset * -1);
                var parsedText = VelroLix.Markup.MarkupTextParser.ParseMessage(itemString, false);

                // Measured at the text's current width with unlimited height, so the returned y is
                // the full wrapped height.
                var size = titleText.GetPreferredValues(parsedText, titleText.GetComponent<RectTransform>().rect.width, float.MaxValue);
                titleText.text = parsedText;
                item.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
                // Rounded up per item, for example 37.2 becomes 38, so items sit on whole units.
                offset += Mathf.CeilToInt(size.y);
            }

            offset += Mathf.Abs(_contentTransform.offsetMin.y) + Mathf.Abs(_contentTransform.offsetMax.y);

            _selfRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, offset);

            return new Vector2(_selfRectTransform.rect.width, offset);
        }
    }
}
