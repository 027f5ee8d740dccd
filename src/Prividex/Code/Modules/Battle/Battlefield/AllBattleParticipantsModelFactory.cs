/*
 * Creates and disposes battle participant models as ScriptableObject instances and registers
 * itself with a serialized convergence object while its GameObject lives. Callers take a new model
 * from CreateModel and hand it back to ReturnToFactory, which destroys it rather than pooling it.
 */
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Modules.Battle.Battlefield.Participants;

namespace Prividex.Code.Modules.Battle.Battlefield {
    internal class AllBattleParticipantsModelFactory : MonoBehaviour, IAllBattleParticipantsModelFactory {
        [SerializeField]
        private AbstractConvergence convergence;

        #region Lifecycle Management
        /// <summary>
        /// Registration runs in Awake, so the convergence field must be assigned in the inspector
        /// or this throws.
        /// </summary>
        private void Awake() =>
            convergence.Register(this);

        private void OnDestroy() =>
            convergence?.Unregister(this);
        #endregion Lifecycle Management

        #region IAllBattleParticipantsModelFactory
        public IAllBattleParticipantsModel CreateModel() =>
            ScriptableObject.CreateInstance<AllBattleParticipantsModel>();

        /// <summary>
        /// The cast requires a model made by CreateModel; any other implementation throws
        /// InvalidCastException.
        /// </summary>
        public void ReturnToFactory(IAllBattleParticipantsModel participantsModel) =>
            Destroy((AllBattleParticipantsModel)participantsModel);
        #endregion IAllBattleParticipantsModelFactory
    }
}
