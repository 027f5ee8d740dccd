/*
 * Editor-creatable asset holding a dictionary value from actor views to LoadableGraphic entries.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "IActorViewLoadableGraphicDictionaryValue", menuName = "TMagic/Values/Simple/Collections/Generic/IActorViewLoadableGraphicDictionaryValue", order = 0)]
	public class IActorViewLoadableGraphicDictionaryValue : DictionaryValue<IActorView, LoadableGraphic>
	{
	}
}
