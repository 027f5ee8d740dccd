/*
 * Registers as a close-call responder, and answers a close call through the manager's CloseWindow,
 * which also clears the stored window item.
 */
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI;
using UnityEngine;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectItemInfoUICloseCallResponder : MonoBehaviour, ICloseCallUiResponder
    {
        void Awake()
        {
            Shortcuts.Register(this);
        }

        void OnDestroy()
        {
            Shortcuts.UnRegister(this);
        }
        public void RespondToCloseCall()
        {
            Shortcuts.TempEffectItemInfoManager.CloseWindow();
        }
    }
}
