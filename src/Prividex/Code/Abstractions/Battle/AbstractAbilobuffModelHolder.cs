/*
 * Unity component base whose subclasses expose an IBattleAbilobuffModel through the read-only
 * Model property.
 */
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public abstract class AbstractAbilobuffModelHolder : MonoBehaviour
    {
        public abstract IBattleAbilobuffModel Model { get; }
    }
}
