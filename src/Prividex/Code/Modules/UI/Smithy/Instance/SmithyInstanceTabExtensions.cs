/*
 * Stores a tab's technical name, which is set in the inspector and matched against the visible-tab
 * list.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance
{
    internal class SmithyInstanceTabExtensions : MonoBehaviour
    {
        [SerializeField] private string technicalName;


        internal string TechnicalName => string.Copy(technicalName);
    }
}
