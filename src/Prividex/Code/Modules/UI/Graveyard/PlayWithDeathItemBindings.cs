/*
 * Exposes an Image assigned in the Unity inspector as a read-only property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Graveyard
{
    internal class PlayWithDeathItemBindings: MonoBehaviour
    {
        internal Image Image => image;


        [SerializeField]
        Image image = default;
    }
}
