/*
 * Create-menu asset holding a reactive stateless enumerable of ActorViewWrapper through its
 * generic base.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "ActorViewWrapperEnumerableReactiveStatelessValue", menuName = "TMagic/Values/Reactive Stateless/ActorViewWrapperEnumerableReactiveStatelessValue", order = 0)]
    public class ActorViewWrapperEnumerableReactiveStatelessValue : EnumerableReactiveStatelessValueBase<ActorViewWrapper>
    {
    }
}
