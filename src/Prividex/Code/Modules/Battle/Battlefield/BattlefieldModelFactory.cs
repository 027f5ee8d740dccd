/*
 * Creates battlefield models as fresh ScriptableObject instances and destroys them when returned,
 * with no pooling. The factory registers with the inspector-assigned convergence object in Awake
 * and unregisters on destroy.
 */
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.Battle;

namespace Prividex.Code.Modules.Battle.Battlefield {
    internal class BattlefieldModelFactory : MonoBehaviour, IBattlefieldModelFactory {
        [SerializeField]
        private AbstractConvergence convergence;

        #region Lifecycle Management
        private void Awake() =>
            convergence.Register(this);

        private void OnDestroy() =>
            convergence?.Unregister(this);
        #endregion Lifecycle Management

        #region IBattlefieldModelFactory
        public IBattlefieldModel CreateModel() =>
            ScriptableObject.CreateInstance<BattlefieldModel>();

        /// <summary>
        /// The cast requires a model made by CreateModel; any other IBattlefieldModel
        /// implementation throws.
        /// </summary>
        public void ReturnToFactory(IBattlefieldModel battlefieldModel) =>
            Destroy((BattlefieldModel)battlefieldModel);
        #endregion IBattlefieldModelFactory
    }
}
