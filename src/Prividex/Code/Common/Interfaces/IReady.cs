/*
 * Readiness contract made of an IsReady flag, an OnReady event and a ReadyUp call.
 */
using System;

namespace Prividex.Code.Common.Interfaces {
    public interface IReady {
        event Action OnReady;
        Boolean IsReady { get; }
        void ReadyUp();
    }
}
