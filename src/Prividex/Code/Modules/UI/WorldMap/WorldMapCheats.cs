/*
 * Watches pressed keys for a typed sequence and toggles a cheat flag that other world-map code
 * reads through the convergence registry. Awake registers the component, and Start builds a
 * rolling buffer sized to the code and hooks the per-frame check into the update registry.
 * OnDestroy undoes both.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.MyUpdate.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.WorldMap
{
    internal class WorldMapCheats : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence convergence;
        private const string cheatCode = "iddqd";
        /// <summary>
        /// Rolling window of the most recent key names, oldest first. Unfilled slots stay null and
        /// join as nothing.
        /// </summary>
        private string[] keyPresses;
        private IMyUpdateRegistry myUpdate;
        private System.Array possibleKeys;

        internal bool IsCheatMode { get; private set; }

        private void Awake()
        {
            convergence.Register(this);
        }

        private void Start()
        {
            keyPresses = new string[cheatCode.Length];
            possibleKeys = System.Enum.GetValues(typeof(KeyCode));
            myUpdate = convergence.Ask<IMyUpdateRegistry>();
            myUpdate.RegisterUpdateFunction(MyUpdate);
        }

        private void MyUpdate()
        {
            if (Input.anyKeyDown)
            {
                // Every KeyCode pressed this frame, mouse buttons included, shifts the window left
                // by one. After "I","D","D","Q","D" the joined lowercase text equals the code and
                // the flag flips.
                foreach (KeyCode kCode in possibleKeys)
                {
                    if (Input.GetKeyDown(kCode))
                    {
                        for (int i = 0; i < keyPresses.Length - 1; i++)
                        {
                            keyPresses[i] = keyPresses[i + 1];
                        }
                        keyPresses[keyPresses.Length - 1] = kCode.ToString();
                    }
                }

                if (string.Join("", keyPresses).ToLowerInvariant() == cheatCode)
                {
                    IsCheatMode = !IsCheatMode;
                }
            }
        }

        private void OnDestroy()
        {
            convergence.Unregister(this);
            // Null-conditional because Start may not have run before destruction.
            myUpdate?.UnregisterUpdateFunction(MyUpdate);
        }
    }
}
