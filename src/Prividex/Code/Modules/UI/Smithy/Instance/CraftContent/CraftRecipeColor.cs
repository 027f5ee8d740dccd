/*
 * Holds a designer-set technical name that CraftRecipeCompound compares with a recipe's color to
 * decide which indicator to show.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent
{
    internal class CraftRecipeColor : MonoBehaviour
    {
        [SerializeField]
        private string technicalName;
        internal string TechnicalName
        {
            get { return technicalName; }
        }
    }
}
