/*
 * Raises OnClientDisqualified with the id of a disqualified client.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IClientDisqualifiedNotifier {
        event Action<int> OnClientDisqualified;
    }
}
