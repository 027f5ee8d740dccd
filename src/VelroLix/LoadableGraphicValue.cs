/*
 * Editor-creatable asset holding a single LoadableGraphic through ValueBase storage.
 */
namespace VelroLix
{
	using UnityEngine;

	[CreateAssetMenu(fileName = "LoadableGraphicValue", menuName = "ElteDex/Values/Simple/LoadableGraphicValue")]
	public class LoadableGraphicValue : ValueBase<LoadableGraphic>
	{
    }
}
