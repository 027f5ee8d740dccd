/*
 * Toggles the referenced hint's IsShowing each time Switch is called.
 */
using UnityEngine;

namespace VelroLix
{
    public class ShowLocationHintShortcut : MonoBehaviour
    {
        [SerializeField]
        private CellInfoHint _hint;

        public void Switch() => _hint.IsShowing = !_hint.IsShowing;
    }
}
