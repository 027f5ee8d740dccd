/*
 * Exposes a row's Vewport and Content; the items grid fills Content and compares their widths when
 * scrolling horizontally.
 */
using UnityEngine;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsItemsRow : MonoBehaviour
    {
        [SerializeField] private RectTransform _vewport;
        [SerializeField] private RectTransform _content;

        public RectTransform Vewport { get => _vewport;  }
        public RectTransform Content { get => _content; }
    }
}
