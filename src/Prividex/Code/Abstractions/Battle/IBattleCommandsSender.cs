/*
 * Outgoing battle requests to the server, with one method per message kind.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleCommandsSender
    {
        void SendGetFieldRequest();

        void SendHandshake(int gameId, int userId, uint authId);

        /// <summary>
        /// A move is sent as a battle id plus byte x and y coordinates of the source and target
        /// cells.
        /// </summary>
        void SendMove(int battleId, byte fromX, byte fromY, byte toX, byte toY);

        void SendNoop();

        void SendNoop2();

        void SendStatusRequest();

        void SendClientListRequest();

        void SendInit();

        void SendClientInfoRequest(int userId);

        void SendGetBotTypeRequest(int userId);

        void SendSpellsListRequest(int userId);

        /// <summary>
        /// Sends a byte ability type, an int ability id, a short target flag and int target data,
        /// the same values IBattleUseAbilityUserInputResponder receives.
        /// </summary>
        void SendAbilityUsage(int battleId, byte abilityType, int abilityId, short targetFlag, int targetData);

        void SendTurnsLeftRequest(int userId);
    }
}
