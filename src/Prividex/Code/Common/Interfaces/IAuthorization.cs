/*
 * One interface raises an event after reauthorization, and the other receives a call when
 * authorization finishes.
 */
using System;

namespace Prividex.Code.Common.Interfaces
{
    public interface IReauthorizeNotifier
    {
        event Action OnReauthorized;
    }

    public interface IAuthorizationDoneResponder
    {
        void RespondToAuthorizationDone();
    }
}
