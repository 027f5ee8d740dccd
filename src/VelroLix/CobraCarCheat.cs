/*
 * Gives the hero the configured cobra actor view and sets the hero's speed from _maxSpeed, both
 * through the actors service using the hero id.
 */
using UnityEngine;

namespace VelroLix
{
    public class CobraCarCheat : MonoBehaviour
    {
        [SerializeField] private IntValue _heroId;
        [SerializeField] private ActorsService _actorsService;
        [SerializeField] private ActorViewContainer _cobraActor;
        [SerializeField] private FloatValue _maxSpeed;

        public void Cheat()
        {
            _actorsService.ApplyView(_heroId.Value, _cobraActor.Interface);
            // The FloatValue holder itself is passed, not its current value.
            _actorsService.SetSpeed(_heroId.Value, _maxSpeed);
        }
    }
}
