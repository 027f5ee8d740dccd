using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Graveyard
{
    /// <summary>
    /// Bindings for Art to View layer in part of Play With Death
    /// </summary>
    internal class PlayWithDeathItemBindings: MonoBehaviour
    {
        /// <summary>
        /// Assigned in the Inspector; the View reads it through Image.
        /// </summary>
        [SerializeField] private Image image;
        internal Image Image => image;
    }
}
