/*
 * Restores a chat or player-list panel's anchored position and size from a JSON entry in
 * PlayerPrefs when the component is enabled, and writes them back when SaveRect is called. On
 * first use the entry is seeded from a default RectTransform, so SaveRect can rely on an entry
 * already being there. Loaded values are pulled back toward the defaults when they would land on
 * the wrong side, below the anchor or larger than the parent.
 */
using UnityEngine;

namespace VelroLix
{
    public class ChatAndListOfPlayersRectController : MonoBehaviour
    {


        /// <summary>
        /// PlayerPrefs key for this panel's JSON; if it is empty, OnEnable logs an error and
        /// applies nothing.
        /// </summary>
        [SerializeField] string _playerPrefsKey;
        [SerializeField] RectTransform _rectTransform;
        [SerializeField] RectTransform _defaultRectTransform;
        /// <summary>
        /// These two flags choose which parts OnEnable applies and SaveRect overwrites; a part that
        /// is not controlled keeps its stored value.
        /// </summary>
        [SerializeField] bool _controlSize;
        [SerializeField] bool _controlPosition;

        /// <summary>
        /// Optional neighbouring panel; when set, the default width is stretched to fill the space
        /// left beside it.
        /// </summary>
        [SerializeField] RectTransform pairToFill;

        void OnEnable()
        {

            // The parent's rect is the bound used both to fit the default width and to clamp the
            // loaded size.
            Rect parentRect = _rectTransform.parent.gameObject.GetComponent<RectTransform>().rect;

            if (string.IsNullOrEmpty(_playerPrefsKey))
            {
                Debug.LogError("ChatAndListOfPlayersRectController: _playerPrefsKey is null or empty!");
                return;
            }
            if (!PlayerPrefs.HasKey(_playerPrefsKey))
            {
                AnchoredPositionAndSize defaultPositionAndSize = new AnchoredPositionAndSize();
                defaultPositionAndSize.AnchoredPosition = _defaultRectTransform.anchoredPosition;



                if (pairToFill != null)
                {
                    // Example: pair width 300 and x -20 give z = 320; with parent width 1000 and
                    // default x 10, b = 1000 - 320 - 10 = 670.
                    float z = pairToFill.sizeDelta.x - pairToFill.anchoredPosition.x;
                    float b = parentRect.width - z - _defaultRectTransform.anchoredPosition.x;
                    // This writes into the default RectTransform itself, so it changes that object
                    // as well as the saved entry.
                    _defaultRectTransform.sizeDelta = new Vector2(b, _defaultRectTransform.sizeDelta.y);
                }
                defaultPositionAndSize.SizeDelta = _defaultRectTransform.sizeDelta;

                string defaultJson = JsonUtility.ToJson(defaultPositionAndSize);
                Debug.Log("json = " + defaultJson);
                PlayerPrefs.SetString(_playerPrefsKey, defaultJson);
                PlayerPrefs.Save();
            }

            string v = PlayerPrefs.GetString(_playerPrefsKey);
            AnchoredPositionAndSize loadedPositionAndSize = JsonUtility.FromJson<AnchoredPositionAndSize>(v);


            // A saved x whose sign is opposite to the default's is replaced by the default x.
            if ((_defaultRectTransform.anchoredPosition.x > 0 && loadedPositionAndSize.AnchoredPosition.x < 0) ||
               (_defaultRectTransform.anchoredPosition.x < 0 && loadedPositionAndSize.AnchoredPosition.x > 0))
            {
                loadedPositionAndSize.AnchoredPosition.x = _defaultRectTransform.anchoredPosition.x;
            }

            if (loadedPositionAndSize.AnchoredPosition.y < 0)
            {
                loadedPositionAndSize.AnchoredPosition.y = _defaultRectTransform.anchoredPosition.y;
            }


            if (loadedPositionAndSize.SizeDelta.x > parentRect.width)
            {
                // Example: parent width 1000 and default x 10 give a width of 1000 - 2 * 10 = 980.
                loadedPositionAndSize.SizeDelta.x = parentRect.width - _defaultRectTransform.anchoredPosition.x * 2;
            }

            if (loadedPositionAndSize.SizeDelta.y > parentRect.height)
            {
                loadedPositionAndSize.SizeDelta.y = parentRect.height - _defaultRectTransform.anchoredPosition.y * 2;
            }

            if (_controlPosition)
                _rectTransform.anchoredPosition = loadedPositionAndSize.AnchoredPosition;
            if (_controlSize)
                _rectTransform.sizeDelta = loadedPositionAndSize.SizeDelta;
        }

        public void SaveRect()
        {
            // Reads the stored entry first so that any part not controlled by this component is
            // written back unchanged.
            string v = PlayerPrefs.GetString(_playerPrefsKey);
            AnchoredPositionAndSize loadedPositionAndSize = JsonUtility.FromJson<AnchoredPositionAndSize>(v);
            if (_controlPosition)
                loadedPositionAndSize.AnchoredPosition = _rectTransform.anchoredPosition;
            if (_controlSize)
                loadedPositionAndSize.SizeDelta = _rectTransform.sizeDelta;
            PlayerPrefs.SetString(_playerPrefsKey, JsonUtility.ToJson(loadedPositionAndSize));
            PlayerPrefs.Save();
        }

    }
}
