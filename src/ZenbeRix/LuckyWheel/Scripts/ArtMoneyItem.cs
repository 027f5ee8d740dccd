/*
 * Holds an image and a text label assigned in the Unity inspector and exposes both to other
 * scripts as read-only properties.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class ArtMoneyItem : MonoBehaviour
    {
        [SerializeField]
        private Image _art = null;
        [SerializeField]
        private TextMeshProUGUI _label = null;

        public Image Art => _art;
        public TextMeshProUGUI Label => _label;
    }
}
