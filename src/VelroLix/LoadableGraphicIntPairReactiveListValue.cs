/*
 * Editor-creatable asset holding a ReactiveCollection of LoadableGraphic and int pairs, whose
 * element changes are observable through the collection itself.
 */
namespace VelroLix
{
    using UnityEngine;
    using UniRx;

    [CreateAssetMenu(fileName = "LoadableGraphicIntPairReactiveListValue", menuName = "ElteDex/Values/Simple/LoadableGraphicIntPairReactiveListValue")]
    public class LoadableGraphicIntPairReactiveListValue : ValueBase<ReactiveCollection<(LoadableGraphic, int)>>
    {
        
    }
}
