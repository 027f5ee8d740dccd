/*
 * Announces a successful battle handshake through OnHandshakeSuccess.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleHandshakeSuccessNotifier {
        event Action OnHandshakeSuccess;
    }
}
