namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// The battle server's socket client, which the commands sender writes to.
    /// </summary>
    public interface IBattleClientController : IClientController {
    }
}
