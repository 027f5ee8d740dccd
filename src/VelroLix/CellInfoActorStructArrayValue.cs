/*
 * Concrete asset type for a plain value holding an actor snapshot array, creatable from the asset
 * menu.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "CellInfoActorStructArrayValue",
		menuName = "TMagic/Values/Simple/CellInfoActorStructArrayValue")]
	public class CellInfoActorStructArrayValue : ValueBase<CellInfoActorStruct[]>
	{
	}
}
