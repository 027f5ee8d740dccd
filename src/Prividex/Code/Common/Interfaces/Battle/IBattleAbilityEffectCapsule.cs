using System;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// The ParticleSystem settings are linked, so UpdateParameters always takes the full set
    /// together. OnError reports a failure, and Error holds the message.
    /// </summary>
    public interface IBattleAbilityEffectCapsule {
        event Action OnError;

        String Error { get; }
        
        // Приходиться обновлять параметры спецэффекта по полной, так как они как-то не отвязаны друг от друга в ParticleSystem.
        void UpdateParameters(Vector3 position, Vector3 scale, Vector3 eulerAngles, Single speed);

        void DestroySelf();
    }
}
