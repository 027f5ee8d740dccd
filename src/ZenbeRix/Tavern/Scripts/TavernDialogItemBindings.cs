/*
 * Keeps one dialog entry's icon and title references, assigned in the Inspector, and exposes them
 * read-only to other scripts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Tavern.Scripts
{
    public class TavernDialogItemBindings : MonoBehaviour
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI titleLabel;

        public Image IconImage => iconImage;
        public TextMeshProUGUI TitleLabel => titleLabel;
    }
}
