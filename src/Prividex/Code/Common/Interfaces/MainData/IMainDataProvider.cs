/*
 * Loads main and top data asynchronously through callbacks and inherits the application-start
 * readiness contracts.
 */
using System;

namespace Prividex.Code.Common.Interfaces.MainData
{
    public interface IMainDataProvider : IMustReadyOnApplicationStart, IReady
    {
        /// <summary>
        /// Main data reports success with IMainData or failure with a string. The top data load
        /// takes only one handler, so it exposes no error path.
        /// </summary>
        void LoadMainDataAsync(Action<IMainData> successHandler, Action<string> errorHandler);

        void LoadTopDataAsync(Action<ITopData> handler);
    }
}
