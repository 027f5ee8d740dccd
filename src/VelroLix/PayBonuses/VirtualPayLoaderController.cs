/*
 * Keeps the IConvergence and GameObject passed to its constructor in private fields; the class has
 * no other members.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace VelroLix.PayBonuses {
    class VirtualPayLoaderController {
        private IConvergence convergence;
        private GameObject gameObject;

        public VirtualPayLoaderController(IConvergence convergence, GameObject gameObject) {
            this.convergence = convergence;
            this.gameObject = gameObject;
        }
    }
}
