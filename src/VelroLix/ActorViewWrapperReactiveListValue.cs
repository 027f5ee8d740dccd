/*
 * Create-menu asset wrapping a UniRx ReactiveCollection of ActorViewWrapper, which
 * ActorsViewService updates as actors are taken and returned.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "ActorViewWrapperReactiveListValue", menuName = "TMagic/Values/Simple/ActorViewWrapperReactiveListValue", order = 0)]
    public class ActorViewWrapperReactiveListValue : ValueBase<ReactiveCollection<ActorViewWrapper>>
    {
    }
}
