/*
 * Asset type for a Dictionary of int to Vector2Int, listed under
 * ElteDex/Values/Simple/Collections/Generic/ in the create menu.
 */
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "IntVector2IntDictionaryValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "Collections/Generic/IntVector2IntDictionaryValue", order = 0)]
    public class IntVector2IntDictionaryValue : DictionaryValue<int, Vector2Int>
    {
    }
}
