/*
 * Asset type for a Dictionary of int to string; its menu path, ValuesPrefix plus
 * Collections/Generic/, equals CollectionsGenericPrefix.
 */
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "IntStringDictionaryValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "Collections/Generic/IntStringDictionaryValue", order = 0)]
    public class IntStringDictionaryValue : DictionaryValue<int, string>
    {
    }
}
