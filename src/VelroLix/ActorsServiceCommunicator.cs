/*
 * Reports this actor's death to the actors service, passing its game object.
 */
using UnityEngine;

namespace VelroLix {
    public class ActorsServiceCommunicator : MonoBehaviour {
        private ActorsService _service;

        public void SayWereDead() => _service.ActorsDead(gameObject);
    }
}
