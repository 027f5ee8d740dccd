using System;
using UnityEngine;
using UnityEngine.Events;

namespace VelroLix
{
    /// <summary>A key combination (every key held) and what it does, as ShorcutsManager checks them.</summary>
    [Serializable]
    public class Shortcut
    {
        public KeyCode[] Keys = new KeyCode[0];
        public UnityEvent Action = new UnityEvent();
    }
}
