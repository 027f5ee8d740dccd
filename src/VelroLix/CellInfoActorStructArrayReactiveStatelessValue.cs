/*
 * Concrete asset type for a reactive stateless value holding an actor snapshot array, creatable
 * from the editor's asset menu.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "CellInfoActorStructArrayReactiveStatelessValue",
		menuName = "TMagic/Values/Reactive Stateless/CellInfoActorStructArrayReactiveStatelessValue")]
	public class CellInfoActorStructArrayReactiveStatelessValue : ReactiveStatelessValueBase<CellInfoActorStruct[]>
	{
	}
}
