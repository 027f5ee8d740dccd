// ActorTypes.cs
namespace Prividex.Code.Modules.LocationsActorsEditor {
    /// <summary>
    /// Kinds of actor; default ordinals are PlayerActor 0 and Locobot 1.
    /// </summary>
    public enum ActorTypes
    {
        PlayerActor,
        Locobot
    }
}
