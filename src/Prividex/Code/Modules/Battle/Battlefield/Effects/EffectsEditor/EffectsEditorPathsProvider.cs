/*
 * Supplies host URLs from one serialized field: the main-host, statics-host and
 * hardcoded-main-host getters all return mainHostUrl, so one Inspector value sets all three.
 */
using System;
using Prividex.Code.Common.Interfaces;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor
{
    internal class EffectsEditorPathsProvider: com.rensavik.Unity.Converged.ConvergedMonoBehaviour,
        IMustReadyOnApplicationStart, IMainHostNameProvider, IStaticsHostUrlProvider
    {
        [UnityEngine.SerializeField] private string mainHostUrl = "http://test.game-host.example/";

        public bool IsReady { get; private set; }

        public event Action OnReady;

        public void ReadyUp()
        {
            // IsReady is set before OnReady fires, so handlers that check it already see true.
            IsReady = true;
            OnReady?.Invoke();
        }

        public string GetStaticsHostUrl() => GetMainHostUrl();

        public string GetMainHostUrl()
        {
            return mainHostUrl;
        }

        public string GetHardcodedMainHostUrl() => GetMainHostUrl();
    }
}
