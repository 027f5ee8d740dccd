/*
 * Editor-creatable asset holding an array of LoadableGraphic items through ValueBase storage.
 */
namespace VelroLix
{
	using UnityEngine;

	[CreateAssetMenu(fileName = "LoadableGraphicArrayValue", menuName = "ElteDex/Values/Simple/LoadableGraphicArrayValue")]
	public class LoadableGraphicArrayValue : ValueBase<LoadableGraphic[]>
	{
    }
}
