/*
 * Sends battle requests to the server: handshake, field, moves, ability use, no-op messages, and
 * status, client, bot-type, spell-list and turns-left queries.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleCommandsSender {
        void SendGetField();

        void SendHandshake(int gameId, int userId, uint authId);

        /// <summary>
        /// Cells are given as byte coordinates, so each coordinate can only range from 0 to 255.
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

        void SendAbilityUsage(int battleId, byte abilityType, int abilityId, short targetFlag, int targetData);

        void SendTurnsLeftRequest(int userId);
    }
}
