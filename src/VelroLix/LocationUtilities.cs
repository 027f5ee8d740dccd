namespace VelroLix
{
    /// <summary>Where a location's helper service (cells, objects, neighbours, cell infos) stands.</summary>
    public enum LocationUtilityState
    {
        Disabled,
        WaitingForData,
        Done,
    }

    /// <summary>A location's helper service that MapService starts with the location and waits for.</summary>
    public interface ILocationUtility
    {
        LocationUtilityState State { get; }
    }

    /// <summary>Where a location's view (background, cells) stands.</summary>
    public enum LocationViewState
    {
        Disabled,
        WaitingForData,
        Showed,
    }

    /// <summary>A location's view that MapService shows with the location and waits for.</summary>
    public interface ILocationView
    {
        LocationViewState State { get; }
    }
}
