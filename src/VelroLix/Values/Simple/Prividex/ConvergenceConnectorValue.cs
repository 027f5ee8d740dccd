using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;

namespace VelroLix.Values.Simple.Prividex
{
    /// <summary>
    /// Holds an IConvergence reference, listed under the Prividex values menu folder.
    /// </summary>
    [CreateAssetMenu(fileName = "ConvergenceConnectorValue", menuName = AllScriptableObjectsValues.PrividexValuesPrefix + "ConvergenceConnectorValue", order = 0)]
    public class ConvergenceConnectorValue : ValueBase<IConvergence>
    {
    }
}
