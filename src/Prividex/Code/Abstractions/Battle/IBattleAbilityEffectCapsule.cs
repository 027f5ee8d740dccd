/*
 * Handle to one playing ability effect; callers can update its placement and speed, read Error
 * once OnError fires, and destroy it.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilityEffectCapsule
    {
        event Action OnError;

        string Error { get; }

        void UpdateParameters(Vector3 position, Vector3 scale, Vector3 eulerAngles, float speed);

        void DestroySelf();
    }
}
