using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Stands in the Main scene for the battle module's IBattleCheck, which GameController asks for without a null
    /// check, until the battle parts come in: it never reports a battle.
    /// </summary>
    internal class NoBattleCheck : MonoBehaviour, IBattleCheck
    {
        [SerializeField] private AbstractConvergence convergence;

        public event Action<bool> OnBattleStateCheck { add { } remove { } }

        private void Awake() => convergence.Register(this);

        private void OnDestroy() => convergence?.Unregister(this);
    }
}
