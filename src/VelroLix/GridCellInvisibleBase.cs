/*
 * Plain holder for a grid cell's integer X and Y position.
 */
namespace VelroLix
{
	public class GridCellInvisibleBase
	{
		public int Px;

		public int Py;

		public GridCellInvisibleBase(int x, int y)
		{
			Px = x;
			Py = y;
		}

		public void dispose()
		{
		}
	}
}
