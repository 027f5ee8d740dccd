/*
 * Contract for registering and unregistering parameterless callbacks, in two separate groups:
 * update functions and late-update functions.
 */
using System;

namespace com.rensavik.Unity.MyUpdate.Abstractions
{
    public interface IMyUpdateRegistry
    {
        void RegisterUpdateFunction(Action updateFunction);
        void UnregisterUpdateFunction(Action updateFunction);
        void RegisterLateUpdateFunction(Action lateUpdateFunction);
        void UnregisterLateUpdateFunction(Action lateUpdateFunction);
    }
}
