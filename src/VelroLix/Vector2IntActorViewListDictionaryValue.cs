/*
 * Asset mapping grid cells to lists of actor views; FastUpdatableActorViewBase keeps it as its
 * per-cell actor cache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "Vector2IntActorViewListDictionaryValue", menuName = "TMagic/Values/Simple/Collections/Generic/Vector2IntActorViewListDictionaryValue", order = 0)]
	public class Vector2IntActorViewListDictionaryValue : DictionaryValue<Vector2Int, List<IActorView>>
	{
	}
}
