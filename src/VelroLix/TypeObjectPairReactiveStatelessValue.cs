/*
 * Gives TypeObjectPair its own asset type, created from the Unity Create menu and built on the
 * stateless reactive value base.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "TypeObjectPairReactiveStatelessValue",
		menuName = "TMagic/Values/Reactive Stateless/TypeObjectPairReactiveStatelessValue", order = 0)]
	public class TypeObjectPairReactiveStatelessValue : ReactiveStatelessValueBase<TypeObjectPair>
	{
	}
}
