/*
 * Keeps a grid's cells in a dictionary keyed by "x_y" strings. The constructor fills it row by row
 * through the overridable createCell, and getCell reads cells back using the same key format.
 */
using FlashSubstitutes;
using System.Collections.Generic;

namespace VelroLix.FlashRewrittenClassStructure.locations
{
    public class GridInvisibleBase
    {
        protected Dictionary<string, GridCellInvisibleBase> _cellList;

        public GridInvisibleBase()
        {
            this._cellList = new Dictionary<string, GridCellInvisibleBase>();
            // createCells is virtual and runs from this constructor, so an override executes
            // before the derived constructor body and sees none of the fields that body sets.
            createCells();
        }

        public virtual void init()
        {
        }

        protected virtual void createCells()
        {
            GridCellInvisibleBase cell;

            for (int i = 0; i < GlobalSettings.FieldH; i++)
            {
                for (int k = 0; k < GlobalSettings.FieldW; k++)
                {
                    cell = this.createCell(k, i);
                    // Keys must stay unique: Dictionary.Add throws ArgumentException if the same
                    // position is added twice.
                    this._cellList.Add(string.Format("{0}_{1}", k,i), cell);
                }
            }
        }

        protected virtual GridCellInvisibleBase createCell(int x, int y)
        {
            // Subclasses must override this; the base logs an error and returns null, which is
            // then stored as the cell.
            TMLogger.instance.error("GridInvisibleBase.createCell: ABSTRACT");

            return null;
        }

        public GridCellInvisibleBase getCell(int x, int y)
        {
            // Coordinates outside the created range throw KeyNotFoundException, and any call after
            // dispose throws NullReferenceException.
            return this._cellList[string.Format("{0}_{1}", x, y)];
        }

        public void dispose()
        {
            foreach (var cell in this._cellList)
            {
                cell.Value.dispose();
            }
            this._cellList = null;
        }
    }
}
