/*
 * Loads main data asynchronously into success or error callbacks, loads top data into one handler,
 * and signals readiness through OnReady and IsReady.
 */
using System;

namespace Prividex.Code.Common.Abstractions.MainData
{
    public interface IMainDataProvider
    {
        void LoadMainDataAsync( Action<IMainData> successHandler, Action<string> errorHandler );
        void LoadTopDataAsync(Action<ITopData> handler);

        event Action OnReady;
        bool IsReady { get; }

    }
}
