/*
 * This is the UI config handed to IUiManager.OpenUiByPrefab. It exposes the MarriageInstance that
 * the launcher calls Setup on.
 */
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Marriage
{
    internal class MarriageUIMark : AbstractUiConfig
    {
        [SerializeField] private MarriageInstance instance;

        public MarriageInstance Instance => instance;
    }
}
