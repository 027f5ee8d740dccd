/*
 * Holds the serialized references to the item-info panel's parts and exposes them read-only to
 * TempEffectItemInfoInner, which reads every one of them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectItemInfoInnerBindings : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _itemContents;
        [SerializeField]
        private TextMeshProUGUI _titleTextField;
        /// <summary>
        /// These rows get alternating backgrounds ordered by sibling index, not by list position.
        /// The expiry group must be among them for its background ever to show.
        /// </summary>
        [SerializeField]
        private List<GameObject> _itemEntriesWithAlternatingBackgrounds;
        [SerializeField]
        private GameObject _expiryTextGroup;
        [SerializeField]
        private GameObject _expiryTextBackground;
        [SerializeField]
        private TextMeshProUGUI _expiryTextField;
        [SerializeField]
        private GameObject _bodyTextGroupRoot;
        [SerializeField]
        private ZenbeRix.Common.Scripts.HTMLGameObjectBuilder.AbstractHtmlBuilder _bodyHtmlBuilder;
        [SerializeField]
        private GameObject _actionsButtonHolder;
        [SerializeField]
        private Button _actionsButton;

        /// <summary>
        /// Returns a new list on each call, so callers cannot add or remove entries in the
        /// serialized one. ItemEntriesWithAlternatingBackgrounds, by contrast, returns the live
        /// list.
        /// </summary>
        internal List<GameObject> ItemContents => new List<GameObject>(_itemContents);
        internal TextMeshProUGUI TitleTextField => _titleTextField;
        internal List<GameObject> ItemEntriesWithAlternatingBackgrounds => _itemEntriesWithAlternatingBackgrounds;
        internal GameObject BodyTextGroupRoot => _bodyTextGroupRoot;
        internal ZenbeRix.Common.Scripts.HTMLGameObjectBuilder.AbstractHtmlBuilder BodyHtmlBuilder => _bodyHtmlBuilder;
        internal GameObject ExpiryTextGroup => _expiryTextGroup;
        internal TextMeshProUGUI ExpiryTextField => _expiryTextField;
        internal GameObject ExpiryTextBackground => _expiryTextBackground;
        internal GameObject ActionsButtonHolder => _actionsButtonHolder;
        internal Button ActionsButton => _actionsButton;
    }
}
