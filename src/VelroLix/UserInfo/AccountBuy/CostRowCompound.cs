/*
 * Holds serialized references to two text labels, their rect transforms and an image rect for a
 * cost row, with no behaviour of its own.
 */
using TMPro;
using UnityEngine;

namespace VelroLix.UserInfo.AccountBuy
{
    public class CostRowCompound : MonoBehaviour
    {
        [SerializeField] private RectTransform _text1Rect;
        [SerializeField] private TextMeshProUGUI _text1;
        [SerializeField] private RectTransform _imageRect;
        [SerializeField] private RectTransform _text2Rect;
        [SerializeField] private TextMeshProUGUI _text2;
    }
}
