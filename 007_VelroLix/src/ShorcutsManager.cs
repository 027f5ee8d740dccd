using System;
using UnityEngine;

namespace VelroLix
{
    public class ShorcutsManager : FastUpdatableMonoBehaviour
    {
        [SerializeField]
        private Shortcut[] _shortcuts;

        private int _lastFrameShortcutInvoked = -1;
        /// <summary>
        /// Fires a shortcut once when all of its keys are held. It will not fire again until one of
        /// its keys is released or every key goes up.
        /// </summary>
        protected override void FastUpdate()
        {
            if(!Input.anyKey)
            {
                _lastFrameShortcutInvoked = -1;
                return;
            }

            // Each shortcut is checked in array order. Only the index of the most recently fired
            // one is remembered, so firing another one re-arms the first.
            for(int s = 0; s < _shortcuts.Length; s++)
            {
                Shortcut shortcut = _shortcuts[s];

                for(int k = 0; k < shortcut.Keys.Length; k ++ )
                {
                    KeyCode key = shortcut.Keys[k];

                    if(!Input.GetKey(key))
                    {
                        if(_lastFrameShortcutInvoked == s)
                            _lastFrameShortcutInvoked = -1;
                        
                        break;
                    }

                    // The action runs only after the last key in the list has also been found
                    // held.
                    if(_lastFrameShortcutInvoked != s && k == shortcut.Keys.Length - 1)
                    {
                        _lastFrameShortcutInvoked = s;
                        shortcut.Action.Invoke();
                    }
                }
            }

        }
    }
}
