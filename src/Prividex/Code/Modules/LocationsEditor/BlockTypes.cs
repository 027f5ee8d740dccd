/*
 * Byte-backed block kinds numbered in order from BuildTime = 1 up to Level = 9.
 */
namespace Prividex.Code.Modules.LocationsEditor
{
    public enum BlockTypes : byte
    {
        BuildTime = 1,
        Surface,
        Objects,
        Transitions,
        Flags,
        Neighbours,
        Animations,
        Behaviour,
        Level
    }
}
