/*
 * Create-menu asset holding an enumerable of ActorViewWrapper; ActorsViewService publishes its
 * wrapper list into it.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "ActorViewWrapperEnumerableValue", menuName = "TMagic/Values/Simple/ActorViewWrapperEnumerableValue", order = 0)]
    public class ActorViewWrapperEnumerableValue : EnumarableValueBase<ActorViewWrapper>
    {
    }
}
