/*
 * Read-only flag reporting whether a battle is running.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IIsBattleRunning
    {
        bool IsRunning { get; }
    }
}
