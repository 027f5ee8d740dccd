using System;
using UnityEngine;

namespace Prividex.Code.Modules.Authentication.StandaloneTarget
{
    /// <summary>
    /// Would tell the server the language the screen shows; the client names no script for it, so it only calls
    /// back.
    /// </summary>
    internal class LanguageSender : MonoBehaviour
    {
        internal void SendLanguage(string mainHostUrl, Action onDone)
        {
            onDone?.Invoke();
        }
    }
}
