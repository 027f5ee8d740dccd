/*
 * Asset type storing a Color through ValueBase, under menu ElteDex/Values/Simple/ColorValue.
 */
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "ColorValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "ColorValue", order = 0)]
    public class ColorValue : ValueBase<Color>
    {
    }
}
