/*
 * Asset type storing a bool through ValueBase, under menu ElteDex/Values/Simple/BoolValue.
 */
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "BoolValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "BoolValue", order = 0)]
    public class BoolValue : ValueBase<bool>
    {
    }
}
