/*
 * Exposes one call, EjectEject, which takes no arguments and returns nothing.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleEmergencyCatapulta {
        void EjectEject();
    }
}
