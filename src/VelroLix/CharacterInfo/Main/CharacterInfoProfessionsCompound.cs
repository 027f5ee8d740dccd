/*
 * Writes each profession's name and level into paired text fields and activates the row objects
 * that hold them. It then refreshes the row backgrounds and sets the block height from the caption
 * plus the number of rows used.
 */
using TMPro;
using VelroLix.Common;
using UnityEngine;

namespace VelroLix.CharacterInfo.Main
{
    class CharacterInfoProfessionsCompound : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI[] _allTexts;
        [SerializeField] private GameObject[] _allGos;
        [SerializeField] private TextMeshProUGUI _alchemyText;
        [SerializeField] private TextMeshProUGUI _alchemyLevelText;
        [SerializeField] private TextMeshProUGUI _smithText;
        [SerializeField] private TextMeshProUGUI _smithLevelText;
        [SerializeField] private TextMeshProUGUI _sacredSpellerText;
        [SerializeField] private TextMeshProUGUI _sacredSpellerLevelText;
        [SerializeField] private TextMeshProUGUI _jewelleryText;
        [SerializeField] private TextMeshProUGUI _jewelleryLevelText;
        [SerializeField] private TextMeshProUGUI _weaverText;
        [SerializeField] private TextMeshProUGUI _weaverLevelText;
        [SerializeField] private TextMeshProUGUI _constructorText;
        [SerializeField] private TextMeshProUGUI _constructorLevelText;
        [SerializeField] private RectTransform _captionRect;
        [SerializeField] private RectTransform _row1Rect;
        [SerializeField] private RectTransform _row2Rect;
        [SerializeField] private RectTransform _row3Rect;
        [SerializeField] private Color _activeColor;
        [SerializeField] private Color _inactiveColor;
        [SerializeField] private CharacterInfoLayoutElement _element;
        [SerializeField] private RowsBackgroundManager _bgManager;

        /// <summary>
        /// Requires _allTexts to hold two entries per profession and _allGos to hold one per two
        /// professions, with at least one entry for the height calculation.
        /// </summary>
        internal void SetModel(Profession[] profs)
        {
            for (int i = 0; i < profs.Length; i++)
            {
                // Profession i uses text slots 2i and 2i+1, and each row object holds two
                // professions, selected by i / 2. For example, profession 3 uses texts 6 and 7 in
                // row 1.
                _allTexts[i * 2].text = profs[i].Name;
                _allTexts[i * 2 + 1].text = profs[i].Value.ToString();
                _allGos[i / 2].SetActive(true);
            }
            _bgManager.Manage();
            // The row count rounds up: five professions need ceil(2.5) = 3 rows, each as high as
            // the first row's RectTransform, and the caption height is added.
            _element.SetHeight(_captionRect.sizeDelta.y + Mathf.CeilToInt(profs.Length / 2f) * _allGos[0].GetComponent<RectTransform>().sizeDelta.y);
        }
    }
}
