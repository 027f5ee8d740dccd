/*
 * Asset, creatable from the editor's Create menu, holding a reactive dictionary from actor views
 * to float values.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "IActorViewFloatReactiveDictionaryValue", menuName = "TMagic/Values/Simple/IActorViewFloatReactiveDictionaryValue", order = 0)]
	public class IActorViewFloatReactiveDictionaryValue : ValueBase<UniRx.ReactiveDictionary<IActorView, float>>
	{
	}
}
