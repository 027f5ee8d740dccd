/*
 * One hexagon of a location grid: it records the location it belongs to, a running id shared by
 * all cells, and the neighbour list that GameGrid fills through addNeighbour.
 */
namespace VelroLix.FlashRewrittenClassStructure.locations
{
    using actors;
    using FlashSubstitutes;

    public class GameGridCell : GridCellInvisibleBase
    {
        /// <summary>
        /// Shared counter: each new cell takes its current value and then increments it, so ids
        /// keep rising across all grids.
        /// </summary>
        private static int _uid;
        public LocationInfo LocationInfo;
        public int LocationId;
        public bool isInBattle
        {
            get;
            internal set;
        }

        public FlashArray Neighbours;
        private int _id;
        private FlashObject _residents;
        public GameGrid Grid;

        public GameGridCell(LocationInfo locationInfo, int x, int y) : base(x, y)
        {
            this._id = _uid++;
            this._residents = new FlashObject();
            this.LocationInfo = locationInfo;
            this.LocationId = locationInfo.Id;
            if (locationInfo == null)
                TMLogger.instance.error("GameGridCell.GameGridCell: no locationInfo");
            Neighbours = new FlashArray() { };
        }

        public void addNeighbour(GameGridCell cell)
        {
            // Appends without checking for duplicates; GameGrid's six distinct offsets add each
            // neighbour only once.
            this.Neighbours.Push(cell);
        }
    }
}
