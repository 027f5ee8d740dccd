/*
 * Callback contract for reacting to a change in the current player's model; nothing is passed in.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.PlayerData
{
    public interface ICurrentPlayerModelChangeResponder
    {
        void RespondToCurrentPlayerModelChange();
    }
}
