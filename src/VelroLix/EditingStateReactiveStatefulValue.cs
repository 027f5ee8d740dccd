/*
 * Lets EditingState reactive stateful values be created as assets from the editor menu.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "EditingStateReactiveStatefulValue", menuName = "TMagic/Values/Reactive Stateful/EditingStateReactiveStatefulValue")]
    public class EditingStateReactiveStatefulValue: ReactiveStatefulValueBase<EditingState>
    {
    }
}
