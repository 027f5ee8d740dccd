/*
 * Exposes an inspector-assigned Transform through the read-only FloatsContainer property.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Floats {
    internal class BattleFloatsBindings : MonoBehaviour {
        [SerializeField]
        private Transform floatsContainer;

        internal Transform FloatsContainer => floatsContainer;
    }
}
