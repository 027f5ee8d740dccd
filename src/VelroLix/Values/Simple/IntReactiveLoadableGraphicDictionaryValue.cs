/*
 * Asset type for a Dictionary of int to ReactiveProperty of LoadableGraphic, so each entry can be
 * observed separately; its menu path starts with ElteDex/Values/Simple/Collections/Generic/.
 */
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "IntReactiveLoadableGraphicDictionaryValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "Collections/Generic/IntReactiveLoadableGraphicDictionaryValue", order = 0)]
    public class IntReactiveLoadableGraphicDictionaryValue : DictionaryValue<int, ReactiveProperty<LoadableGraphic>>
    {
    }
}
