/*
 * Asset mapping grid cells to lists of grid objects, used as the shared per-cell cache by
 * FastUpdatableGridObjectBase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "Vector2IntGridObjectsListDictionaryValue", menuName = "TMagic/Values/Simple/Collections/Generic/Vector2IntGridObjectsListDictionaryValue", order = 0)]
	public class Vector2IntGridObjectsListDictionaryValue : DictionaryValue<Vector2Int, List<IGridObject>>
	{
	}
}
