/*
 * Serializable unified container holding an IGridObject2D, read by the animators through
 * Interface.
 */
using System;

namespace VelroLix
{
	[Serializable]
	public class GridObject2DContainer : IUnifiedContainer<IGridObject2D>
	{
	}
}
