/*
 * Plain record of an object's ids, location and loadable graphic.
 */
namespace VelroLix
{
    public class LocationEditorObjectsEditInfo
    {
        public uint Id;
        public uint TypeId;
        public int LocationId;

        public LoadableGraphicObject LoadableGraphicObject;
    }
}
