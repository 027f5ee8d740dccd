/*
 * Editor-creatable asset holding a reactive collection of LoadableGraphic and actor view pairs.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "LoadableGraphicIActorViewPairReactiveListValue", menuName = "TMagic/Values/Simple/LoadableGraphicIActorViewPairReactiveListValue", order = 0)]
	public class LoadableGraphicIActorViewPairReactiveListValue : ValueBase<UniRx.ReactiveCollection<(LoadableGraphic, IActorView)>>
	{
	}
}
