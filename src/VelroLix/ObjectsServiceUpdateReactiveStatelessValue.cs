/*
 * Gives ObjectsServiceUpdate its own asset type, created from the Unity Create menu and built on
 * the stateless reactive value base.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "ObjectsServiceUpdateReactiveStatelessValue",
		menuName = "TMagic/Values/Reactive Stateless/ObjectsServiceUpdateReactiveStatelessValue", order = 0)]
	public class ObjectsServiceUpdateReactiveStatelessValue : ReactiveStatelessValueBase<ObjectsServiceUpdate>
	{
	}
}
