/*
 * Exposes the window's serialized UI references (title text, buy button and its label, and the
 * parent transform for item views) as read-only properties so other components can fill the window
 * without reaching into its hierarchy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ZenbeRix.NewbiePack.Scripts
{
    public class NewbiePackWindowBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private Button _buyButton;
        [SerializeField] private TextMeshProUGUI _buyButtonLabel;
        [SerializeField] private Transform _itemsGroup;
        
        public TextMeshProUGUI TitleLabel => _titleLabel;
        public Button BuyButton => _buyButton;

        public TextMeshProUGUI BuyButtonLabel => _buyButtonLabel;

        public Transform ItemsGroup => _itemsGroup;
    }
}
