/*
 * Exposes the single parameterless method EjectEject, which returns nothing.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleEmergencyCatapulta
    {
        void EjectEject();
    }
}
