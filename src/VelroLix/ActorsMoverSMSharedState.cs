/*
 * Per-actor data shared by state-machine parts: a command queue, the current cell, recorded
 * dislocations, ids and flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix {
    public class ActorsMoverSMSharedState : MonoBehaviour, IPoolObject {
        public readonly Queue<(ActorMessage Message, object Arg)> MapUpdateCommands = new Queue<(ActorMessage Message, object Arg)>();

        public bool IgnoreMapUpdates;
        public NewLocationGraph.Cell CurrentCell;
        public List<ActorsDislocationStruct> CellList = new List<ActorsDislocationStruct>();
        public int LocationId;
        public int ActorId;

        public bool WereDead;

        internal void Purge() {
            WereDead = false;
        }

        void IPoolObject.OnBeforeExitPool() {
        }

        /// <summary>
        /// Pool return clears the queue, the ignore flag, the cell list and WereDead; LocationId,
        /// ActorId and CurrentCell keep their values.
        /// </summary>
        void IPoolObject.OnBeforeReturnToPool() {
            Purge();
            MapUpdateCommands.Clear();
            IgnoreMapUpdates = false;
            CellList.Clear();
        }
        public void OnAfterCreatedInPool() { }
    }
}
