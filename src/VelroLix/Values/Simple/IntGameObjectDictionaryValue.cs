/*
 * Asset type for a Dictionary of int to GameObject; its menu path, ValuesPrefix plus
 * Collections/Generic/, equals CollectionsGenericPrefix.
 */
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "IntGameObjectDictionaryValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "Collections/Generic/IntGameObjectDictionaryValue", order = 0)]
    public class IntGameObjectDictionaryValue : DictionaryValue<int, GameObject>
    {
    }
}
