/*
 * Serializable unified container specialised to hold an IGridObject reference.
 */
using System;

namespace VelroLix
{
	[Serializable]
	public class GridObjectContainer : IUnifiedContainer<IGridObject>
	{
		
	}
}
