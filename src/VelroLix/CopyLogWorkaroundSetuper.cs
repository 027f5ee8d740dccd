/*
 * Gives the clipboard-copy button on this GameObject a way to read the whole battle log.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.Battle.Log;
using Prividex.Code.Common.Interfaces.CopyToClipboardWorkaround;
using UnityEngine;

namespace VelroLix
{
    public class CopyLogWorkaroundSetuper : MonoBehaviour
    {
        [SerializeField]
        private ConvergenceConnectorValue _convergence;

        public void Start()
        {
            // The convergence value must already be connected when Start runs, because the
            // provider is asked for here.
            var battleLogModelProvider = _convergence.Value.Ask<IBattleLogModelProvider>();
            var battleLogModel = battleLogModelProvider.GetBattleLogModel();
            // The getter wraps the model's GetWholeLogText method.
            var textGetter = new TextGetter(battleLogModel.GetWholeLogText);
            // A component implementing the workaround interface must sit on the same GameObject.
            var workaround = gameObject.GetComponent<ICopyToClipboardButtonWorkaround>();
            workaround.Setup(textGetter);

            Debug.Log("CopyLogWorkaroundSetuper work done!");
        }
    }
}
