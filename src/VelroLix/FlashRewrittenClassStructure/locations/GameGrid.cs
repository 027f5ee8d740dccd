/*
 * Builds the 13-by-10 hexagon grid of one location and links every cell to the cells next to it.
 * The base class creates one GameGridCell per position through createCell, and each cell is tagged
 * with the location's info and with this grid. The createCells override then walks all positions
 * and fills each cell's Neighbours, so the neighbour lists exist once construction finishes.
 */
namespace VelroLix.FlashRewrittenClassStructure.locations
{
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.geom;

public class GameGrid : GridInvisibleBase
    {
        /// <summary>
        /// Owner whose Info is passed to every cell this grid creates.
        /// </summary>
        public Location Location;

        public GameGrid(Location location)
        {
            if (location == null)
                TMLogger.instance.error("GameGrid.GameGrid: ");
            this.Location = location;
        }

        public override void init()
        {
            base.init();
        }

        protected override GridCellInvisibleBase createCell(int x, int y)
        {
            var cell = new GameGridCell(this.Location.Info, x, y);
            cell.Grid = this;
            return cell;
        }

        protected override void createCells()
        {
            // Neighbours are linked only after base.createCells has filled the dictionary, because
            // addNeighbour looks up each neighbour by its coordinates.
            base.createCells();
            this.addNeighbours();
        }

        private void addNeighbours()
        {
            GameGridCell cell;

            // The loops assume a 13×10 field, so GlobalSettings.FieldW and FieldH must cover at
            // least that size or getCell finds no key.
            for (int y = 0; y < 10; y++)
            {
                for (int x = 0; x < 13; x++)
                {
                    cell = (GameGridCell)this.getCell(x, y);

                    this.addNeighbour(cell, x - 1, y);
                    this.addNeighbour(cell, x + 1, y);

                    this.addNeighbour(cell, x, y - 1);
                    this.addNeighbour(cell, x, y + 1);

                    // Odd rows are drawn half a cell to the right (see Hexagon), so their diagonal
                    // neighbours sit at x and x+1, while even rows use x-1 and x. For example,
                    // (5,3) links to (4,3), (6,3), (5,2), (5,4), (6,2) and (6,4).
                    if (y % 2 == 1)
                    {
                        this.addNeighbour(cell, x + 1, y - 1);
                        this.addNeighbour(cell, x + 1, y + 1);
                    }
                    else
                    {
                        this.addNeighbour(cell, x - 1, y - 1);
                        this.addNeighbour(cell, x - 1, y + 1);
                    }
                }
            }
        }

        private void addNeighbour(GameGridCell sourceCell, int nx, int ny)
        {
            
            // Positions off the grid are dropped, so edge cells get fewer than six neighbours:
            // (0,0) ends up with only (1,0) and (0,1).
            if (nx < 0 || ny < 0 || nx >= 13 || ny >= 10)
                return;
            GameGridCell neighbourCell = (GameGridCell)this.getCell(nx, ny);

            sourceCell.addNeighbour(neighbourCell);
        }
    }
}
