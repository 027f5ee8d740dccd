namespace VelroLix
{
    /// <summary>A map cell's state in the locations server's map answers (CA_MAP_GET, CE_MAP_UPDATE).</summary>
    public enum MapCellStatus : byte
    {
        Empty,
        Fight,
    }

    /// <summary>
    /// What a map answer does with a client on a cell: the server's overwrite, add and delete (0, 1, 2), and the
    /// client's own states of an actor it keeps.
    /// </summary>
    public enum MapClientStatus : byte
    {
        Overwrite,
        Add,
        Delete,
        Normal,
        Status,
    }

    /// <summary>Who may use a map object: from any cell, or from its access zone's cells.</summary>
    public enum MapObjectAccessType : byte
    {
        All,
        Area,
    }

    /// <summary>A socket answer that can tell it failed.</summary>
    public interface IFailable
    {
        bool Failed { get; }
    }

    /// <summary>A socket answer that carries the id of the query it answers.</summary>
    public interface IDistinguishableSocketServerAnswer
    {
        int QueryId { get; }
    }

    /// <summary>The state of one of the map's loaders.</summary>
    public enum LoaderState
    {
        Disabled,
        WaitingForRequiredData,
        Requesting,
        Loaded,
    }

    /// <summary>One of the map's loaders (location data, background, object types...).</summary>
    public interface ILoader
    {
        LoaderState State { get; }
    }

    /// <summary>A location's name (its digits) and build time, which its loaders read off the same object.</summary>
    public interface IMapInfoProvider
    {
        UniRx.StringReactiveProperty Name { get; }
        UniRx.IntReactiveProperty BuildTime { get; }
    }
}
