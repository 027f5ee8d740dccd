/*
 * Editor-creatable asset that holds a reactive collection of ints through the shared value base.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "IntReactiveCollectionValue",
                     menuName = "TMagic/Values/Simple/IntReactiveCollectionValue")]
    public class IntReactiveCollectionValue : ValueBase<ReactiveCollection<int>> { }
}
