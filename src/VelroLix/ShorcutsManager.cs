/*
 * Each frame, detects key chords from a configured list and invokes each shortcut's action once
 * per press. When no key is held, all flags are cleared.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    public class ShorcutsManager : FastUpdatableMonoBehaviour
    {
        [SerializeField]
        private Shortcut[] _shortcuts;

        private bool[] _invokedShortcuts;
        protected override void FastUpdate()
        {
            // Rebuilding the flag array, for example after the shortcuts list changes size, also
            // re-arms every shortcut.
            if(_invokedShortcuts == null || _invokedShortcuts.Length != _shortcuts.Length)
                _invokedShortcuts = new bool[_shortcuts.Length];

            if(!Input.anyKey)
            {
                Array.Clear(_invokedShortcuts, 0, _invokedShortcuts.Length);
                return;
            }

            // Each shortcut is checked in array order. Each shortcut remembers whether it has
            // fired, so firing another one does not re-arm it.
            for(int s = 0; s < _shortcuts.Length; s++)
            {
                Shortcut shortcut = _shortcuts[s];

                // The action fires only when the loop reaches the last key with all keys held; for
                // Ctrl+H, holding both fires once, and releasing either key re-arms it.
                for(int k = 0; k < shortcut.Keys.Length; k ++ )
                {
                    KeyCode key = shortcut.Keys[k];

                    if(!Input.GetKey(key))
                    {
                        _invokedShortcuts[s] = false;
                        
                        break;
                    }

                    if(!_invokedShortcuts[s] && k == shortcut.Keys.Length - 1)
                    {
                        _invokedShortcuts[s] = true;
                        shortcut.Action.Invoke();
                    }
                }
            }

        }
    }
}
