namespace VelroLix
{
    /// <summary>How much of a location's objects the map loads: all, the reloadable ones, or one object.</summary>
    public enum Fullness
    {
        All,
        Reloaded,
        One,
        Objects,
        Refresh,
    }

}

namespace VelroLix.Location.Objects
{
    /// <summary>A request to load a location's objects again: all of them, or one object (ObjectId &gt;= 0).</summary>
    public class LocationObjectsRefreshQuery
    {
        public readonly bool All;
        public readonly int ObjectId;

        public LocationObjectsRefreshQuery(bool all, int objectId = -1)
        {
            All = all;
            ObjectId = objectId;
        }
    }

    public class LocationObjectsRefreshQueryReactiveStatelessValue : ReactiveStatelessValueBase<LocationObjectsRefreshQuery>
    {
    }
}
