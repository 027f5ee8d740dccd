/*
 * Editor-creatable asset holding a UniRx reactive dictionary that maps actor views to
 * LoadableGraphic entries.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "IActorViewLoadableGraphicReactiveDictionaryValue", menuName = "TMagic/Values/Simple/IActorViewLoadableGraphicReactiveDictionaryValue", order = 0)]
	public class IActorViewLoadableGraphicReactiveDictionaryValue : ValueBase<UniRx.ReactiveDictionary<IActorView, LoadableGraphic>>
	{
	}
}
