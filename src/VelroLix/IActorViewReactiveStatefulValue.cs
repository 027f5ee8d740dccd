/*
 * Asset holding one actor view reactively; other components read the hero view from it.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "IActorViewReactiveStatefulValue", menuName = "TMagic/Values/Reactive Stateful/IActorViewReactiveStatefulValue", order = 0)]
	public class IActorViewReactiveStatefulValue : ReactiveStatefulValueBase<IActorView>
	{
		
	}
}
